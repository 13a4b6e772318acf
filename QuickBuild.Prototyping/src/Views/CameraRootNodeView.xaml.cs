using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    internal partial class CameraRootNodeView : RootNodeViewBase<CamerasRootNode>
    {
        /// <summary>
        /// View for the cameras root node; it shows the name and the add command.
        /// </summary>
        public CameraRootNodeView()
        {
            InitializeComponent();
        }
    }
}
