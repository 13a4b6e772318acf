/*
 * Builds its whole content in code: a single display control and nothing else.
 */
using System.Windows.Controls;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    /// <summary>
    /// Shows the image of an ImageDbAcquisitionPreviewViewModel.
    /// </summary>
    public class ImageDbAcquisitionPreviewTemplate : UserControl
    {
        public ImageDbAcquisitionPreviewTemplate()
        {
            var display = new DisplayControl();
            // The binding is by path name, so it resolves against whatever data context the
            // control inherits.
            display.SetBinding(DisplayControl.ImageProperty, nameof(ImageDbAcquisitionPreviewViewModel.Image));
            Content = display;
        }
    }
}
