/*
 * Code-behind that only loads the XAML markup for an AddCameraViewModel view.
 */
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
  public partial class AddCameraView : ReactiveUserControl<AddCameraViewModel>
  {
    public AddCameraView() => InitializeComponent();
  }
}
