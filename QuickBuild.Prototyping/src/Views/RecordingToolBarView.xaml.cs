/*
 * Reactive user control typed to RecordingToolBarViewModel, whose constructor only loads its XAML
 * content.
 */
using System.Windows.Controls;

using QuickBuild.Prototyping.ViewModels;

using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    public partial class RecordingToolBarView : ReactiveUserControl<RecordingToolBarViewModel>
    {

        public RecordingToolBarView()
        {
            InitializeComponent();
        }
    }
}
