using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    internal partial class CameraRootNodeView : RootNodeViewBase<CamerasRootNode>
    {
        /// <summary>
        /// View for the cameras root node; its XAML holds only an empty grid.
        /// </summary>
        public CameraRootNodeView()
        {
            InitializeComponent();
        }
    }
}
