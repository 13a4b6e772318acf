/*
 * Menu action base that sets its display texts once during construction and again on every
 * localization change.
 */
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;

namespace QuickBuild.Workspace.AppMenu
{
    public abstract class LocalizedMenuActionBase : MenuActionBase
    {
        private IApplicationUI _appUI;

        protected LocalizedMenuActionBase(IApplicationUI appUI)
        {
            _appUI = appUI;
            // SetLocalizedTexts first runs from this constructor, before any subclass constructor
            // body, so overrides should read only resources and not subclass fields.
            _appUI.LocalizationService.LocalizationChanged += (object sender, LocalizationChangedEventArgs e) =>
            {
                SetLocalizedTexts();
            };
            SetLocalizedTexts();
        }

        protected abstract void SetLocalizedTexts();
    }
}
