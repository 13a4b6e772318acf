/*
 * Code-behind for the nested tool block document view; the constructor only loads the component
 * tree from the markup.
 */
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    internal partial class SubToolBlockDocumentView : ReactiveUserControl<SubToolBlockDocumentViewModel>
    {
        public SubToolBlockDocumentView()
        {
            InitializeComponent();
        }
    }
}
