using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    /// <summary>
    /// Interaction logic for CommsRootNodeView.xaml
    /// </summary>
    internal partial class CommsRootNodeView : RootNodeViewBase<CommsRootNode>
    {
        /// <summary>
        /// View for the comms root node; it shows the name and the add command.
        /// </summary>
        public CommsRootNodeView()
        {
            InitializeComponent();
        }
    }
}
