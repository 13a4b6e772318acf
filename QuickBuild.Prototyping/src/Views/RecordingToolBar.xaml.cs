/*
 * Hosts a recording toolbar that owns one view model for its lifetime. A Controller set through
 * the dependency property is passed on to that view model, and on load the view model is attached
 * to viewModelHost.
 */
using System.Windows;
using System.Windows.Controls;

using Cognex.Filmstrip;

using ReactiveUI;

using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    // The namespace QuickBuild.Prototyping.Controller would hide the filmstrip controller.
    using Controller = Cognex.Filmstrip.Controller;

    public partial class RecordingToolBar : UserControl
    {
        public static readonly DependencyProperty ControllerProperty =
            DependencyProperty.Register("Controller", typeof(Controller), typeof(RecordingToolBar),
                                new PropertyMetadata(null, OnControllerChanged));

        public Controller Controller
        {
            get => (Controller)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        /// <summary>
        /// Created with the control, so a Controller assigned before load still has a view model to
        /// reach.
        /// </summary>
        private RecordingToolBarViewModel _viewModel = new RecordingToolBarViewModel();

        public RecordingToolBar()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model is attached here rather than in the constructor, and it already holds
            // any Controller set earlier.
            this.viewModelHost.DataContext = _viewModel;
            this.viewModelHost.ViewModel = _viewModel;
        }

        private static void OnControllerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RecordingToolBar toolbar)
            {
                // Only non-null values are forwarded, so clearing the property to null leaves the
                // view model's previous controller in place.
                if (e.NewValue is Controller controller)
                {
                    toolbar._viewModel.Controller = controller;
                }
            }
        }
    }
}
