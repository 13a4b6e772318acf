/*
 * Code-behind that disposes its DioStatusViewModel data context when the view unloads.
 */
using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
  /// <summary>
  ///     Interaction logic for DioStatusView.xaml
  /// </summary>
  public partial class DioStatusView
  {
    public DioStatusView()
    {
      InitializeComponent();
      Unloaded += OnUnloaded;
    }

    private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // The handler unhooks itself, so only the first unload of this instance disposes the
      // context.
      Unloaded -= OnUnloaded;
      (DataContext as DioStatusViewModel)?.Dispose();
    }

  }
}
