/*
 * Hosts an image display from Cognex.Vision.Display inside a WPF control by wrapping it in a
 * WindowsFormsHost. Setting the Image property, whether directly or through a binding, runs the
 * change callback, which hands the new image to the hosted display and fits it to the view.
 */
using System.Windows;
using System.Windows.Controls;
using WindowsFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    class DisplayControl : UserControl
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(
                "Image",
                typeof(Cognex.Vision.IImage),
                typeof(DisplayControl),
                new PropertyMetadata(null, ImagePropertyCallback)
            );

        private readonly Cognex.Vision.Display.DisplayControl _display = new Cognex.Vision.Display.DisplayControl();
        private readonly WindowsFormsHost _host = new WindowsFormsHost();

        public DisplayControl()
        {
            // The WinForms display must be the host's child before the host becomes this control's
            // content.
            _host.Child = _display;
            Content = _host;

            _display.CreateControl();
        }

        public Cognex.Vision.IImage Image 
        {
            get => (Cognex.Vision.IImage)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// WPF runs this only when the value actually changes, so assigning the same image again
        /// does not redraw it. A null value is passed through as well.
        /// </summary>
        private static void ImagePropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DisplayControl)d).DisplayImage((Cognex.Vision.IImage)e.NewValue);
        }

        private void DisplayImage(Cognex.Vision.IImage image)
        {
            _display.Image = image;
           _display.Fit(false);
        }
    }
}
