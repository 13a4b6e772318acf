/*
 * Context menu item base that sets its texts during construction and again on each localization
 * change.
 */
using Cognex.Desktop.Tools.Context.MenuItems;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;

namespace QuickBuild.Workspace.Explorer.MenuItems
{
    public abstract class LocalizedMultiContextMenuItemBase<T> : MultiContextMenuItemBase<T>
    {
        public LocalizedMultiContextMenuItemBase(IApplicationUI appUI)
        {
            // SetLocalizedTexts first runs from this base constructor, before the subclass
            // constructor body, so overrides should read only resources.
            appUI.LocalizationService.LocalizationChanged += (sender, e) =>
            {
                SetLocalizedTexts();
            };
            SetLocalizedTexts();
        }

        protected abstract void SetLocalizedTexts();
    }
}
