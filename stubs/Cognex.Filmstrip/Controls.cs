// Stand-in for an outside filmstrip library that no registry serves: the filmstrip and preview controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;

namespace Cognex.Filmstrip
{
    /// <summary>
    /// A row of the controller's frames, each shown through the view of the view model that
    /// ViewModelFactory makes for it. The selected frame is the controller's current frame;
    /// Delete deletes the selected frames.
    /// </summary>
    public class FilmstripControl : UserControl, IDisposable
    {
        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            nameof(Controller), typeof(Controller), typeof(FilmstripControl),
            new PropertyMetadata(null, (d, e) => ((FilmstripControl)d).OnControllerChanged((Controller)e.OldValue)));

        public static readonly DependencyProperty ViewModelFactoryProperty = DependencyProperty.Register(
            nameof(ViewModelFactory), typeof(IViewModelFactory), typeof(FilmstripControl));

        private readonly ListBox _frames = new ListBox { SelectionMode = SelectionMode.Extended };

        public FilmstripControl()
        {
            MinHeight = 96;
            _frames.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)) { });
            _frames.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            _frames.ItemTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(FrameViewHost)) };
            _frames.SelectionChanged += (sender, e) =>
            {
                if (Controller != null && _frames.SelectedItem is Frame.Model frame)
                {
                    Controller.CurrentFrame = frame;
                }
            };
            _frames.KeyDown += OnKeyDown;
            Content = _frames;
        }

        public Controller Controller
        {
            get => (Controller)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public IViewModelFactory ViewModelFactory
        {
            get => (IViewModelFactory)GetValue(ViewModelFactoryProperty);
            set => SetValue(ViewModelFactoryProperty, value);
        }

        public void Dispose()
        {
            Controller = null;
        }

        private void OnControllerChanged(Controller oldController)
        {
            if (oldController != null)
            {
                oldController.PropertyChanged -= OnControllerPropertyChanged;
            }

            if (Controller != null)
            {
                Controller.PropertyChanged += OnControllerPropertyChanged;
            }

            ShowFrames();
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(e.PropertyName == nameof(Controller.Filmstrip) ? ShowFrames : ShowCurrentFrame);
        }

        private void ShowFrames()
        {
            _frames.ItemsSource = Controller?.Filmstrip?.Frames;
            ShowCurrentFrame();
        }

        private void ShowCurrentFrame()
        {
            if (Controller?.CurrentFrame != null && !_frames.SelectedItems.Contains(Controller.CurrentFrame))
            {
                _frames.SelectedItem = Controller.CurrentFrame;
                _frames.ScrollIntoView(Controller.CurrentFrame);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || Controller?.Filmstrip == null || _frames.SelectedItems.Count == 0)
            {
                return;
            }

            try
            {
                Controller.Filmstrip.DeleteFrames(_frames.SelectedItems.Cast<Frame.Model>().ToArray());
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Shows one frame through the view of its view model, once it is in a filmstrip.
        /// </summary>
        public class FrameViewHost : ContentControl
        {
            public FrameViewHost()
            {
                Width = 96;
                Height = 72;
                Loaded += (sender, e) =>
                {
                    var filmstrip = FindFilmstrip();
                    var viewModel = filmstrip?.ViewModelFactory?.CreateViewModel(filmstrip.Controller?.Subject, DataContext as Frame.Model);
                    var view = viewModel == null ? null : ViewLocator.Current.ResolveView(viewModel);
                    if (view != null)
                    {
                        view.ViewModel = viewModel;
                    }

                    Content = view ?? viewModel;
                };
            }

            private FilmstripControl FindFilmstrip()
            {
                DependencyObject element = this;
                while (element != null && !(element is FilmstripControl))
                {
                    element = System.Windows.Media.VisualTreeHelper.GetParent(element);
                }

                return (FilmstripControl)element;
            }
        }
    }
}

namespace Cognex.Filmstrip.Preview
{
    /// <summary>
    /// Makes the view model that previews one frame.
    /// </summary>
    public interface IAcquisitionPreviewViewModelFactory
    {
        object CreatePreview(IFilmstripSubject subject, Frame.Model frame);
    }

    /// <summary>
    /// Previews the controller's current frame: the preview view model shown with the template
    /// that Templates holds for its type.
    /// </summary>
    public class PreviewControl : ContentControl, IDisposable
    {
        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            nameof(Controller), typeof(Controller), typeof(PreviewControl),
            new PropertyMetadata(null, (d, e) => ((PreviewControl)d).OnControllerChanged((Controller)e.OldValue)));

        public static readonly DependencyProperty PreviewViewModelFactoryProperty = DependencyProperty.Register(
            nameof(PreviewViewModelFactory), typeof(IAcquisitionPreviewViewModelFactory), typeof(PreviewControl));

        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.Register(
            nameof(Templates), typeof(IDictionary<Type, DataTemplate>), typeof(PreviewControl));

        public Controller Controller
        {
            get => (Controller)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public IAcquisitionPreviewViewModelFactory PreviewViewModelFactory
        {
            get => (IAcquisitionPreviewViewModelFactory)GetValue(PreviewViewModelFactoryProperty);
            set => SetValue(PreviewViewModelFactoryProperty, value);
        }

        public IDictionary<Type, DataTemplate> Templates
        {
            get => (IDictionary<Type, DataTemplate>)GetValue(TemplatesProperty);
            set => SetValue(TemplatesProperty, value);
        }

        /// <summary>
        /// The frame shown, or null before there is one.
        /// </summary>
        public Frame.Model Frame { get; private set; }

        public void Dispose()
        {
            Controller = null;
            Content = null;
        }

        private void OnControllerChanged(Controller oldController)
        {
            if (oldController != null)
            {
                oldController.PropertyChanged -= OnControllerPropertyChanged;
            }

            if (Controller != null)
            {
                Controller.PropertyChanged += OnControllerPropertyChanged;
            }
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Controller.CurrentFrame))
            {
                Dispatcher.BeginInvoke(ShowFrame);
            }
        }

        private void ShowFrame()
        {
            Frame = Controller?.CurrentFrame;
            var preview = Frame == null ? null : PreviewViewModelFactory?.CreatePreview(Controller.Subject, Frame);
            ContentTemplate = preview != null && Templates != null && Templates.TryGetValue(preview.GetType(), out var template) ? template : null;
            Content = preview;
        }
    }
}
