/*
 * Context menu entry that runs a selected node's Remove command. It is shown only for nodes that
 * have one, and enabled only when that command can execute.
 */
using Cognex.Desktop.Tools.Context.MenuItems;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Workspace.Properties;

namespace QuickBuild.Workspace.Explorer.MenuItems
{
    public class RemoveNodeMenuItem : LocalizedMultiContextMenuItemBase<IExplorerNode>
    {
        public RemoveNodeMenuItem(IApplicationUI appUI) : base(appUI)
        {
        }

        protected override void ExecuteDefault(IExplorerNode selected)
        {
            // There is no null check here; IsVisible hides the entry for nodes whose Remove is
            // null.
            selected.Remove.Execute(null);
        }

        protected override bool IsEnabled(IExplorerNode selected)
        {
            // A null command counts as disabled instead of throwing.
            return selected.Remove?.CanExecute(null) ?? false;
        }

        protected override bool IsVisible(IExplorerNode selected)
        {
            return selected.Remove != null;
        }

        protected override void SetLocalizedTexts()
        {
            Text = Resources.Remove;
        }
    }
}
