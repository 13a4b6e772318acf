/*
 * Base for reactive root-node views that swallows double-click left presses in the preview phase.
 */
using System.Windows;
using System.Windows.Input;

using QuickBuild.Prototyping.ViewModels;

using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    public abstract class RootNodeViewBase<TViewModel> : ReactiveUserControl<TViewModel> where TViewModel : class
    {
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Marking the event handled stops later handlers not registered for handled events,
            // while single presses (ClickCount 1) pass untouched.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
