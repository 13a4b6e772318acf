using System;
using System.Windows;
using Cognex.Filmstrip;
using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
  // The namespace QuickBuild.Prototyping.Controller would hide the filmstrip controller.
  using Controller = Cognex.Filmstrip.Controller;

  /// <summary>
  ///   <para>A control that contains controls to step through
  ///   images in a <see cref="Controller" />.</para>
  /// </summary>
  public partial class PlaybackToolBar : IDisposable
  {
    #region Dependency properties

    // The controller property.
    public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
      nameof(Controller), typeof(Controller), typeof(PlaybackToolBar),
      new PropertyMetadata(default(Controller), OnControllerChanged));

    #endregion Dependency properties

    #region Private fields

    /// <summary>
    /// The tool bar owns this view model for its whole life and disposes it in Dispose.
    /// </summary>
    private PlaybackToolBarViewModel _viewModel = new PlaybackToolBarViewModel();

    /// <summary>
    /// The host gets the view model on load, so ReactiveUI resolves its view at that point rather
    /// than in the constructor.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      viewModelHost.DataContext = _viewModel;
      viewModelHost.ViewModel = _viewModel;
    }
    #endregion Private fields

    /// <summary>Creates a <see cref="PlaybackToolBar" />.</summary>
    public PlaybackToolBar()
    {
      InitializeComponent();
    }

    /// <summary>Gets or sets the <see cref="Controller" /> to use.</summary>
    /// <value>The <see cref="Controller" /> to use.</value>
    public Controller Controller
    {
      get => (Controller) GetValue(ControllerProperty);
      set => SetValue(ControllerProperty, value);
    }
    
    #region Dependency property handling

    /// <summary>
    /// Only a non-null Controller is passed on; setting null leaves the view model on the previous
    /// controller.
    /// </summary>
    private static void OnControllerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is PlaybackToolBar toolbar && e.NewValue is Controller controller)
      {
        toolbar._viewModel.Controller = controller;
      }
    }
    #endregion Dependency property handling

    /// <summary>
    /// Callers must call this; unloading the control does not dispose the view model.
    /// </summary>
    public void Dispose()
    {
      _viewModel.Dispose();
    }
  }
}
