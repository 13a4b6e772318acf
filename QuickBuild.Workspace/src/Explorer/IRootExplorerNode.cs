/*
 * Top-level explorer node; the explorer view model sorts roots by ascending Order.
 */
namespace QuickBuild.Workspace.Explorer
{
    public interface IRootExplorerNode : IExplorerNode
    {
        int Order { get; }
    }
}
