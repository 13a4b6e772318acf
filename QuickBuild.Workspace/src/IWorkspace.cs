/*
 * Workspace service contract: the current folder path, a list of recent workspaces, and new, save,
 * load and remove-recent operations.
 */
using QuickBuild.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuickBuild.Workspace
{
    public interface IWorkspace : IService
    {
        ReadOnlyObservableCollection<RecentWorkspaceInfo> RecentWorkspaces { get; }

        string WorkspacePath { get; }

        void New();

        /// <summary>
        /// The menu actions pass true for deleteFiles whenever the target folder came from a folder
        /// picker.
        /// </summary>
        void Save(string workspacePath, bool deleteFiles = false);

        Task Load(string workspacePath);

        void RemoveRecent(string workspacePath);
    }
}
