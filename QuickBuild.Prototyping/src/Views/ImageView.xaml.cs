/*
 * Mirrors the control's data context into the Display control's image whenever the data context
 * changes.
 */
using System.Windows;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    public partial class ImageView
    {
        public ImageView()
        {
            InitializeComponent();
            DataContextChanged += ImageView_DataContextChanged;
        }

        private void ImageView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any data context that is not an IImage, including null, sets the image to null.
            Display.Image = e.NewValue as Cognex.Vision.IImage;
        }
    }
}
