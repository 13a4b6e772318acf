using System.Windows;

namespace QuickBuild.Services.Implementation
{
    /// <summary>
    /// Shows a dialog view model's view above its OK, cancel and optional buttons.
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow(object viewModel, object view)
        {
            InitializeComponent();
            DataContext = viewModel;
            ViewHost.Content = view;
        }

        private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;

        private void OnCancel(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
