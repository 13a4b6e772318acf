/*
 * Renameable node: a write-only name plus an editing flag used by menus and views.
 */
namespace QuickBuild.Workspace.Explorer
{
    public interface IRenameExplorerNode
    {
        string Name { set; }

        bool IsEditing { get; set; }
    }
}
