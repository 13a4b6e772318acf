using System.Windows;

namespace QuickBuild.Services.Dialog
{
    /// <summary>
    /// Message boxes and choosers. A chooser gives the chosen path and whether the user chose one.
    /// </summary>
    public interface IDialogService
    {
        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK);
        void ShowErrorMessage(string message);
        (string, bool) SelectDirectory(string initialPath);
        (string, bool) SelectFileToOpen(string filter, string initialDirectory = "", string title = "");
        (string, bool) SelectFileToSave(string filter, string initialDirectory = "", bool overwritePrompt = true, bool createPrompt = false, string title = "");

        /// <summary>
        /// Shows the view of the view model in a dialog with its actions; true when OK was chosen.
        /// </summary>
        bool Show(DialogViewModelBase viewModel, ResizeMode resizeMode);
    }
}
