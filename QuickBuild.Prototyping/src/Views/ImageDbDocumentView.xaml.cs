using System;
using System.Reactive.Disposables;
using System.Windows;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
  /// <summary>Interaction logic for ImageDbDocumentView.xaml</summary>
  internal partial class ImageDbDocumentView : ReactiveUserControl<ImageDbDocumentViewModel>
  {
    /// <summary>
    /// The view model is read only after Loaded, when the binding has set it.
    /// </summary>
    public ImageDbDocumentView()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      // Each load subscribes again, so the handler is removed first to keep a single one.
      ViewModel.Disposing -= ViewModelOnDisposing;
      ViewModel.Disposing += ViewModelOnDisposing;
    }

    private void ViewModelOnDisposing(object sender, EventArgs e)
    {
      ViewModel.Disposing -= ViewModelOnDisposing;

      // The controller is detached before the filmstrip is disposed, and the preview is disposed
      // only when it has a frame.
      FilmstripControl.Controller = null;
      FilmstripControl.Dispose();
      if (PreviewControl.Frame != null)
        PreviewControl.Dispose();
    }
  }
}
