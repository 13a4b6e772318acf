/*
 * Keeps each input's source choice in the gutter level with that input's row in the tool block
 * editor. Placement reruns when the helper reports the editor changed, queued through the
 * dispatcher. It also reruns whenever the gutter's item container generator changes status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    internal partial class ToolBlockDocumentView : ReactiveUserControl<ToolBlockDocumentViewModel>
    {
        private readonly ToolBlockGutterHelper _gutterHelper = new ToolBlockGutterHelper();

        public ToolBlockDocumentView()
        {
            InitializeComponent();
            _gutterHelper.ToolBlockEditControl = EditHost.Editor;
            // Queued through the dispatcher rather than run inside the helper's event.
            _gutterHelper.Invalidated += (sender, e) => Dispatcher.BeginInvoke(PlaceSourceChoices);
            Gutter.ItemContainerGenerator.StatusChanged += (sender, e) => PlaceSourceChoices();
        }

        /// <summary>
        /// Puts each input's source choice at the height of the input's row in the editor, and
        /// hides it while that row is not shown.
        /// </summary>
        private void PlaceSourceChoices()
        {
            foreach (var input in Gutter.Items)
            {
                // Items that have no generated container yet are skipped; the StatusChanged
                // handler places them later.
                if (Gutter.ItemContainerGenerator.ContainerFromItem(input) is FrameworkElement container)
                {
                    var offset = _gutterHelper.GetControlOffset(((ToolBlockInputConfig)input).Name);
                    // A negative offset marks a row that is not shown, so the choice is hidden and
                    // pinned at the top.
                    Canvas.SetTop(container, Math.Max(offset, 0));
                    container.Visibility = offset < 0 ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }
    }
}
