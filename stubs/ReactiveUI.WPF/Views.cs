// Stand-in for the WPF part of ReactiveUI, which no registry serves: the view base class and the view host.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI
{
    /// <summary>
    /// The non-generic base, so that XAML can name members of a view, such as
    /// ReactiveUserControl.Resources.
    /// </summary>
    public class ReactiveUserControl : UserControl
    {
    }

    /// <summary>
    /// A user control that is the view of a TViewModel. The view model is also the data context,
    /// so the XAML bindings of the view read it; a data context of type TViewModel becomes the
    /// view model.
    /// </summary>
    public class ReactiveUserControl<TViewModel> : ReactiveUserControl, IViewFor<TViewModel> where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveUserControl<TViewModel>),
            new PropertyMetadata(null, OnViewModelChanged));

        public ReactiveUserControl()
        {
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is TViewModel viewModel)
                {
                    ViewModel = viewModel;
                }
            };
        }

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (FrameworkElement)d;
            if (!Equals(view.DataContext, e.NewValue))
            {
                view.DataContext = e.NewValue;
            }
        }
    }

    /// <summary>
    /// Shows the view that ReactiveUI's view locator resolves for ViewModel, or DefaultContent
    /// when there is no view model or no view for it.
    /// </summary>
    public class ViewModelViewHost : ContentControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(object), typeof(ViewModelViewHost),
            new PropertyMetadata(null, (d, e) => ((ViewModelViewHost)d).ShowView()));

        public static readonly DependencyProperty DefaultContentProperty = DependencyProperty.Register(
            nameof(DefaultContent), typeof(object), typeof(ViewModelViewHost),
            new PropertyMetadata(null, (d, e) => ((ViewModelViewHost)d).ShowView()));

        public object ViewModel
        {
            get => GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public object DefaultContent
        {
            get => GetValue(DefaultContentProperty);
            set => SetValue(DefaultContentProperty, value);
        }

        private void ShowView()
        {
            var view = ViewModel == null ? null : ViewLocator.Current.ResolveView(ViewModel);
            if (view != null)
            {
                view.ViewModel = ViewModel;
            }

            Content = view ?? DefaultContent;
        }
    }
}
