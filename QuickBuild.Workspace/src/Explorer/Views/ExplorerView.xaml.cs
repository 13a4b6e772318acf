/*
 * Code-behind of the explorer pane. It rebuilds the tree's context menu from the current selection
 * on every right mouse press and every selection change. It also clears the selection on clicks
 * outside any item, starts renaming on F2, and has the search box take focus back if it loses it
 * within one second of its last key press.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cognex.Desktop.Tools.Context;
using PropertyTools.Wpf;
using QuickBuild.Workspace.Utils;
using ReactiveUI;

namespace QuickBuild.Workspace.Explorer.Views
{
    public partial class ExplorerView : ReactiveUserControl<ExplorerViewModel>
    {
        public ExplorerView()
        {
            InitializeComponent();
        }
        private DateTime _timerStart;
        /// <summary>
        /// Window after the last key press in the search box during which lost focus is taken back.
        /// </summary>
        private TimeSpan _searchTextBoxKeepFocusTimeout = TimeSpan.FromMilliseconds(1000);

        private void TreeListBox_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CreateContextMenu();
        }

        private void TreeListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CreateContextMenu();
        }

        private void CreateContextMenu()
        {
            // A new menu is built for the whole current selection each time, so multi-selection
            // gets matching entries.
            TreeListBox.ContextMenu = GlobalContextMenu.CreateMenu(GetSelectedItems());
        }

        private void TreeListBox_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element. With no tree item above it, empty space was
            // clicked and the selection is cleared.
            var parentTreeListBoxItem = WpfTreeHelper.TryFindParentOrSelf<TreeListBoxItem>(e.OriginalSource as DependencyObject);

            if (parentTreeListBoxItem == null)
            {
                TreeListBox.SelectedItems.Clear();
            }
        }

        private object[] GetSelectedItems()
        {
            if (TreeListBox.SelectedItems.Count == 0)
            {
                // An empty array, not null, goes to the menu builder when nothing is selected.
                return new object[0];
            }

            var selected = new object[TreeListBox.SelectedItems.Count];
            TreeListBox.SelectedItems.CopyTo(selected, 0);
            return selected;
        }

        private void TreeListBox_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Acts only on the primary selected item, and only when it is renameable and not
            // already editing. Marking the event handled stops further routing.
            if (TreeListBox.SelectedItem is IRenameExplorerNode node && !node.IsEditing && e.Key == Key.F2)
            {
                node.IsEditing = true;
                e.Handled = true;
            }
        }

        private void ClearSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            SearchWorkspaceTextBox.Clear();
        }

        private void SearchWorkspaceTextBox_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // For example, with a key pressed at 0 ms, losing focus at 400 ms puts focus back,
            // while losing it at 1200 ms leaves it lost.
            if (DateTime.Now - _timerStart < _searchTextBoxKeepFocusTimeout)
            {
                Keyboard.Focus(SearchWorkspaceTextBox);
            }
        }

        private void SearchWorkspaceTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press restarts the window, not only presses that change the text.
            _timerStart = DateTime.Now;
        }
    }
}
