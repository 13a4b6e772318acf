/*
 * Tools menu entry that starts an external GigE configuration program through the execution
 * service. It is always visible and marked as a Program action.
 */
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Services;
using QuickBuild.Workspace.Properties;
using ReactiveUI;

namespace QuickBuild.Workspace.AppMenu.Tools
{
    internal class GigEConfiguratorMenu : LocalizedMenuActionBase
    {
        public GigEConfiguratorMenu(IExternalProcessExecutionService applicationExecutor, IApplicationUI appUI) : base(appUI)
        {
            Path = "Tools|GigEConfig";
            ActionType = ActionType.Program;
            IsVisible = true;
            Order = 1;

            Execute = ReactiveCommand.Create(() =>
            {
                try
                {
                    // Any exception from starting the process is caught and replaced by a fixed
                    // error message. The exception's own details are not shown.
                    applicationExecutor.StartGigEProcess();
                }
                catch
                {
                    appUI.Dialogs.ShowErrorMessage(Resources.FailedToStartGigEConfigurator);
                }
            });
        }

        protected override void SetLocalizedTexts()
        {
            // Only the display name is localized; no tooltip is set.
            DisplayName = Resources.GigEConfiguratorMenuItem;
        }
    }
}
