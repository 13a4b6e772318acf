/*
 * Code-behind for a camera node whose name is edited in place: F2 switches editing on, Enter or
 * the name box losing keyboard focus switches it off, Escape restores the last valid name, and a
 * double click runs the node's command.
 */
using System.Windows;
using System.Windows.Input;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
  internal partial class CameraNodeView : ReactiveUserControl<CameraNode>
  {
    public CameraNodeView()
    {
      InitializeComponent();
      NodeNameTextBox.LostKeyboardFocus += NodeNameTextBox_LostKeyboardFocus;
      NodeNameTextBox.IsVisibleChanged += NodeNameTextBox_IsVisibleChanged;
    }

    private void NodeNameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      ViewModel.IsEditing = false;
    }

    private void NodeNameTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // When the box turns visible after it has loaded, it takes focus and selects all its text,
      // so typing replaces the whole name.
      if ((bool)e.NewValue && NodeNameTextBox.IsLoaded)
      {
        NodeNameTextBox.Focus();
        NodeNameTextBox.SelectAll();
      }
    }

    /// <summary>
    /// Any button counts; ClickCount 2 or more runs the node's command, and null checks allow a
    /// missing view model or command.
    /// </summary>
    private void OnNodePreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ClickCount >= 2)
        ViewModel?.Execute?.Execute(null);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Enter)
        ViewModel.IsEditing = false;

      // Escape only asks the view model to restore the name; IsEditing is not changed here.
      if (e.Key == System.Windows.Input.Key.Escape)
        ViewModel.RestoreLastValidName();

      if (e.Key == System.Windows.Input.Key.F2)
        ViewModel.IsEditing = true;
    }

  }
}
