/*
 * Menu entry under File that loads a workspace from a folder the user picks, after the user
 * confirms a warning. The command first asks a Yes/No question, then opens a folder picker with an
 * empty start path. Only when both succeed does it show the busy indicator and await the load.
 * Texts come from resources and are refreshed by the base class on each localization change.
 */
using System;
using System.Windows;
using QuickBuild.Services;
using QuickBuild.Services.Utils;
using QuickBuild.Workspace.Properties;
using ReactiveUI;

namespace QuickBuild.Workspace.AppMenu.File
{
    public class OpenWorkspaceAction : LocalizedMenuActionBase
    {
        public OpenWorkspaceAction(IWorkspace workspace, IApplicationUI appUI) : base(appUI)
        {
            Path = "File|OpenWorkspace";
            Order = 1;
            Image = ImageLoader.LoadImage($"OpenFolder_24x.png");
            // The null second argument gives the command no can-execute condition, so it is always
            // enabled.
            Execute = ReactiveCommand.Create(async () => 
            {
                var result = appUI.Dialogs.ShowMessageBox(Resources.WorkspaceWarningMessage,
                            Resources.WorkspaceWarningMessageCaption,
                            MessageBoxButton.YesNo);

                // Any answer other than Yes ends the command before the folder picker appears.
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }

                // A false dialog result means the user cancelled, and nothing is loaded.
                var (workspacePath, dialogResult) = appUI.Dialogs.SelectDirectory(string.Empty);
                if (dialogResult)
                {
                    // A failed load is shown as an error, and the busy state is cleared either way.
                    appUI.BusyIndicator.SetBusyState(Resources.OpenWorkspaceWaitingMessage);
                    try
                    {
                        await workspace.Load(workspacePath);
                    }
                    catch (Exception e)
                    {
                        // The error text is the resource message, a newline, then the exception's
                        // message.
                        appUI.Dialogs.ShowErrorMessage(Resources.FailedToLoadWorkspaceMessage + Environment.NewLine + e.Message);
                    }
                    finally
                    {
                        appUI.BusyIndicator.ClearBusyState();
                    }
                }
            }, null);
        }


        protected override void SetLocalizedTexts()
        {
            DisplayName = Resources.OpenWorkspaceActionName;
            ToolTip = Resources.OpenWorkspaceActionDescription;
        }
    }
}
