/*
 * Context menu entry that switches a renameable node into in-place editing. It is always visible
 * for such nodes and disabled while the node is already editing.
 */
using QuickBuild.Services;
using QuickBuild.Workspace.Properties;

namespace QuickBuild.Workspace.Explorer.MenuItems
{
    public class RenameNodeMenuItem : LocalizedMultiContextMenuItemBase<IRenameExplorerNode>
    {
        public RenameNodeMenuItem(IApplicationUI appUI) : base(appUI)
        {
        }

        protected override void ExecuteDefault(IRenameExplorerNode selected)
        {
            // Setting the flag is the only effect here. The node view clears it on Enter or when
            // the name box loses focus.
            selected.IsEditing = true;
        }

        protected override bool IsEnabled(IRenameExplorerNode selected)
        {
            return !selected.IsEditing;
        }

        protected override bool IsVisible(IRenameExplorerNode selected)
        {
            return true;
        }

        protected override void SetLocalizedTexts()
        {
            Text = Resources.RenameMenuItemName;
        }
    }
}
