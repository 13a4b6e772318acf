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
        /// View for a FrameAccessor; its XAML holds only an empty grid.
        /// </summary>
        public FrameView()
        {
            InitializeComponent();
        }
    }
}
