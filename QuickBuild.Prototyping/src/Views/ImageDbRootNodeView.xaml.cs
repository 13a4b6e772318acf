using System.Windows.Controls;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    public partial class ImageDbRootNodeView : RootNodeViewBase<ImageDbRootNode>
    {
        /// <summary>
        /// Public, unlike the other root node views; it shows the name and the add command.
        /// </summary>
        public ImageDbRootNodeView()
        {
            InitializeComponent();
        }
    }
}
