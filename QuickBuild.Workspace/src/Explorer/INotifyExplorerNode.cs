/*
 * Explorer node with four parameterless hooks, named for adding and removing.
 */
namespace QuickBuild.Workspace.Explorer
{
    public interface INotifyExplorerNode : IExplorerNode
    {
        void OnAdding();

        void OnAdded();

        void OnRemoving();

        void OnRemoved();
    }
}
