/*
 * Code-behind of an explorer node's view, handling in-place rename and double-click execution. The
 * name box takes focus and selects all its text whenever it becomes visible once loaded, and
 * losing focus ends editing. Enter ends editing, Escape restores the last valid name and F2 starts
 * editing. A click count of two or more runs the node's command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;

namespace QuickBuild.Workspace.Explorer.Views
{
    public partial class ExplorerNodeView : ReactiveUserControl<ExplorerNode>
    {
        public ExplorerNodeView()
        {
            InitializeComponent();

            NodeNameTextBox.LostKeyboardFocus += NodeNameTextBox_LostKeyboardFocus;
            NodeNameTextBox.IsVisibleChanged += NodeNameTextBox_IsVisibleChanged;
        }

        private void NodeNameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus away ends editing the same way Enter does.
            ViewModel.IsEditing = false;
        }

        private void NodeNameTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible on a loaded box moves focus; becoming hidden does nothing.
            if ((bool)e.NewValue && NodeNameTextBox.IsLoaded)
            {
                NodeNameTextBox.Focus();
                NodeNameTextBox.SelectAll();
            }
        }

        /// <summary>
        /// A click count of two or more runs the node's command and stops the event.
        /// </summary>
        private void OnNodeMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                ViewModel?.Execute?.Execute(null);
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // None of these keys is marked handled, so each still reaches the text box and other
            // handlers.
            if (e.Key == Key.Return)
            {
                ViewModel.IsEditing = false;
            }

            if (e.Key == Key.Escape)
            {
                // Escape restores the name but does not itself clear IsEditing.
                ViewModel.RestoreLastValidName();
            }

            if (e.Key == Key.F2)
            {
                ViewModel.IsEditing = true;
            }
        }
    }
}
