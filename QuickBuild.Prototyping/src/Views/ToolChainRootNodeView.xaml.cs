using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    internal partial class ToolChainRootNodeView : RootNodeViewBase<ToolChainRootNode>
    {
        /// <summary>
        /// View for the tool chains root node, with its add and open commands.
        /// </summary>
        public ToolChainRootNodeView()
        {
            InitializeComponent();
        }
    }
}
