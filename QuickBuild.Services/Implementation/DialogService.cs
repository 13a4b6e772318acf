/*
 * Shows standard WPF message boxes and the folder, open and save dialogs, and reports a cancelled
 * chooser as an empty path with false. A custom dialog resolves a view for its view model through
 * ReactiveUI's view locator and shows both in a modal dialog window owned by the main window.
 */
using System.Windows;
using Microsoft.Win32;
using QuickBuild.Services.Dialog;
using ReactiveUI;

namespace QuickBuild.Services.Implementation
{
    public class DialogService : IDialogService
    {
        private const string ErrorCaption = "Error";

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(message, caption, button);
        }

        public void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public (string, bool) SelectDirectory(string initialPath)
        {
            var dialog = new OpenFolderDialog { InitialDirectory = initialPath };
            // ShowDialog returns a nullable bool. Only true counts as a choice, so false and null
            // both give (string.Empty, false).
            return dialog.ShowDialog() == true ? (dialog.FolderName, true) : (string.Empty, false);
        }

        public (string, bool) SelectFileToOpen(string filter, string initialDirectory = "", string title = "")
        {
            var dialog = new OpenFileDialog { Filter = filter, InitialDirectory = initialDirectory, Title = title };
            return dialog.ShowDialog() == true ? (dialog.FileName, true) : (string.Empty, false);
        }

        public (string, bool) SelectFileToSave(string filter, string initialDirectory = "", bool overwritePrompt = true, bool createPrompt = false, string title = "")
        {
            var dialog = new SaveFileDialog
            {
                Filter = filter,
                InitialDirectory = initialDirectory,
                OverwritePrompt = overwritePrompt,
                CreatePrompt = createPrompt,
                Title = title
            };
            return dialog.ShowDialog() == true ? (dialog.FileName, true) : (string.Empty, false);
        }

        public bool Show(DialogViewModelBase viewModel, ResizeMode resizeMode)
        {
            // When no view is registered, the dialog window is still shown, with a null view.
            var view = ViewLocator.Current.ResolveView(viewModel);
            if (view != null)
            {
                view.ViewModel = viewModel;
            }

            // Owned by the main window, so the dialog stays in front of it.
            var window = new DialogWindow(viewModel, view) { ResizeMode = resizeMode, Owner = Application.Current.MainWindow };
            // Only an explicit true dialog result counts as OK; any other way of closing returns
            // false.
            return window.ShowDialog() == true;
        }
    }
}
