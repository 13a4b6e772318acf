using QuickBuild.Prototyping.Controller.ImageDb;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    /// <summary>
    /// Interaction logic for FrameView.xaml
    /// </summary>
    internal partial class FrameView
    {
        /// <summary>
        /// View for a FrameAccessor: the image of the frame's first stream.
        /// </summary>
        public FrameView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => Image.DataContext = (e.NewValue as FrameAccessor)?.Frame?.Data[0].GetAcquisitionData();
        }
    }
}
