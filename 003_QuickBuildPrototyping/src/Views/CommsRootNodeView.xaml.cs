using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    /// <summary>
    /// Interaction logic for CommsRootNodeView.xaml
    /// </summary>
    internal partial class CommsRootNodeView : RootNodeViewBase<CommsRootNode>
    {
        /// <summary>
        /// View for the comms root node; its XAML holds only an empty grid.
        /// </summary>
        public CommsRootNodeView()
        {
            InitializeComponent();
        }
    }
}
