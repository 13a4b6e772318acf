/*
 * Code-behind that only loads the XAML markup for the view bound to an OpenImageDbViewModel.
 */
using System.Windows.Controls;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
  /// <summary>Interaction logic for OpenImageDbView.xaml</summary>
  internal partial class OpenImageDatabaseView : ReactiveUserControl<OpenImageDbViewModel>
  {
    public OpenImageDatabaseView() => InitializeComponent();
  }
}
