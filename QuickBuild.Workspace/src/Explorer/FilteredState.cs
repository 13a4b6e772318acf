/*
 * Three filter states for explorer nodes; Unset, being zero, is the default.
 */
namespace QuickBuild.Workspace.Explorer
{
    public enum FilteredState
    {
        Unset,
        In,
        Out
    }
}
