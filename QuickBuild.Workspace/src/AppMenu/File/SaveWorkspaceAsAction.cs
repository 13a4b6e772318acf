/*
 * Menu entry under File that always asks where to save the workspace. It proposes the current
 * path, else the first recent workspace's path, else a default, and opens a folder picker there.
 * If the chosen folder already holds files it asks first, then saves with deleteFiles true.
 * Failures are reported through an error box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using QuickBuild.Services;
using QuickBuild.Services.Utils;
using QuickBuild.Workspace.Properties;
using ReactiveUI;

namespace QuickBuild.Workspace.AppMenu.File
{
    public class SaveWorkspaceAsAction : LocalizedMenuActionBase
    {
        public SaveWorkspaceAsAction(IWorkspace workspace, IApplicationUI appUI) : base(appUI)
        {
            Path = "File|SaveWorkspaceAs";
            Order = 1.2;
            Image = ImageLoader.LoadImage($"SaveAs_24x.png");
            Execute = ReactiveCommand.Create(() =>
            {
                try
                {
                    var workspacePath = workspace.WorkspacePath;
                    if (string.IsNullOrEmpty(workspacePath))
                    {
                        workspacePath = workspace.RecentWorkspaces?.FirstOrDefault()?.WorkspacePath;
                    }

                    if (string.IsNullOrEmpty(workspacePath))
                    {
                        workspacePath = DefaultWorkspacePath.Next;
                    }

                    // The returned path replaces workspacePath whether or not the user confirmed.
                    // dialogResult is tested only after the existing-files question below.
                    var (selectedPath, dialogResult) = appUI.Dialogs.SelectDirectory(workspacePath);
                    workspacePath = selectedPath;

                    // Only top-level files count, so an empty folder or a new path goes straight
                    // on.
                    if (Directory.Exists(workspacePath) && Directory.GetFiles(workspacePath).Length > 0)
                    {
                        var result = appUI.Dialogs.ShowMessageBox(string.Format(Resources.SaveWorkspaceActionNotificationMessage, Environment.NewLine),
                                   Resources.SaveWorkspaceActionNotificationCaption,
                                   MessageBoxButton.YesNo);

                        if (result != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    // A No answer above has already returned. A cancelled picker reaches here and
                    // skips saving.
                    if (dialogResult)
                    {
                        // Passes true as deleteFiles in every case, since the target here always
                        // comes from the picker.
                        workspace.Save(workspacePath, true);
                    }
                }
                catch (Exception e)
                {
                    appUI.Dialogs.ShowErrorMessage(string.Format(Resources.FailedToSaveWorkspaceMessage, e.Message));
                }
            });
        }

        protected override void SetLocalizedTexts()
        {
            DisplayName = Resources.SaveWorkspaceAsActionName;
            ToolTip = Resources.SaveWorkspaceAsActionDescription;
        }
    }
}
