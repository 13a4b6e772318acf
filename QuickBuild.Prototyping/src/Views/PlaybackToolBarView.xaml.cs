/*
 * Code-behind that only loads its XAML markup; no other logic lives here.
 */
using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
  /// <summary>Interaction logic for PlaybackToolBarView.xaml</summary>
  public partial class PlaybackToolBarView
  {
    public PlaybackToolBarView()
    {
      InitializeComponent();
    }
  }
}
