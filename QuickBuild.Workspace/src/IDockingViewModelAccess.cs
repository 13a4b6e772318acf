/*
 * Gives access to the shared docking view model through a read-only property.
 */
using Cognex.Desktop.Tools.Docking;

namespace QuickBuild.Workspace
{
    public interface IDockingViewModelAccess
    {
        DockingViewModel DockingViewModel { get; }
    }

}
