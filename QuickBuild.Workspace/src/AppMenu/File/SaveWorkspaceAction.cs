/*
 * Menu entry under File that saves the workspace, asking for a folder only when the workspace has
 * no path yet. With a known path it saves straight there. Otherwise it proposes the first recent
 * workspace's path or a default, lets the user pick a folder, and asks before using a folder that
 * already holds files. Any exception is shown in an error box instead of leaving the command.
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
    public class SaveWorkspaceAction : LocalizedMenuActionBase
    {
        public SaveWorkspaceAction(IWorkspace workspace, IApplicationUI appUI) : base(appUI)
        {
            Path = "File|SaveWorkspace";
            Order = 1.1;
            Image = ImageLoader.LoadImage($"Save_24x.png");
            Execute = ReactiveCommand.Create(() =>
            {
                try
                {
                    var workspacePath = workspace.WorkspacePath;

                    // Records whether the path came from the picker. It gates the existing-files
                    // question and is passed to Save as deleteFiles.
                    bool showDialog = false;
                    if (string.IsNullOrEmpty(workspacePath))
                    {
                        // The null-conditional calls let a null or empty recent list fall through
                        // to the default path.
                        workspacePath = workspace.RecentWorkspaces?.FirstOrDefault()?.WorkspacePath;
                        if (string.IsNullOrEmpty(workspacePath))
                        {
                            workspacePath = DefaultWorkspacePath.Next;
                        }

                        // The picker starts at the proposed path. A cancelled picker returns
                        // before the selected path is used.
                        var (selectedPath, dialogResult) = appUI.Dialogs.SelectDirectory(workspacePath);
                        workspacePath = selectedPath;
                        showDialog = true;

                        if (!dialogResult)
                        {
                            return;
                        }
                    }

                    // Only top-level files count, so a folder with just subfolders, or a path that
                    // does not exist, is saved into without asking.
                    if (showDialog && Directory.Exists(workspacePath) && Directory.GetFiles(workspacePath).Length > 0)
                    {
                        var result = appUI.Dialogs.ShowMessageBox(string.Format(Resources.SaveWorkspaceActionNotificationMessage, Environment.NewLine),
                                   Resources.SaveWorkspaceActionNotificationCaption,
                                   MessageBoxButton.YesNo);

                        if (result != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    // For example, a workspace with no path whose picked folder holds files
                    // reaches here only after a Yes, and then saves with deleteFiles true. A
                    // workspace with a path saves with false.
                    workspace.Save(workspacePath, showDialog);
                }
                catch (Exception e)
                {
                    appUI.Dialogs.ShowErrorMessage(string.Format(Resources.FailedToSaveWorkspaceMessage, e.Message));
                }
            });
        }

        protected override void SetLocalizedTexts()
        {
            DisplayName = Resources.SaveWorkspaceActionName;
            ToolTip = Resources.SaveWorkspaceActionDescription;
        }
    }
}
