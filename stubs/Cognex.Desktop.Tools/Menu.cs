// Stand-in for an outside desktop-shell library that no registry serves: the application menu entries.
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using ReactiveUI;

namespace Cognex.Desktop.Tools.Menu
{
    public enum ActionType
    {
        Command,
        Program
    }

    /// <summary>
    /// One entry of the main menu. Path names the menu and the entry, such as "File|OpenWorkspace";
    /// Order sorts the entries of one menu.
    /// </summary>
    public interface IMenuAction : INotifyPropertyChanged
    {
        string Path { get; }
        double Order { get; }
        string DisplayName { get; }
        ImageSource Image { get; }
        string ToolTip { get; }
        bool IsVisible { get; }
        ICommand Execute { get; }
    }

    public abstract class MenuActionBase : ReactiveObject, IMenuAction
    {
        private string _displayName;
        private string _toolTip;
        private bool _isVisible = true;

        public string Path { get; protected set; }
        public double Order { get; protected set; }
        public ImageSource Image { get; protected set; }
        public ICommand Execute { get; protected set; }
        public ActionType ActionType { get; protected set; }

        public string DisplayName
        {
            get => _displayName;
            protected set => this.RaiseAndSetIfChanged(ref _displayName, value);
        }

        public string ToolTip
        {
            get => _toolTip;
            protected set => this.RaiseAndSetIfChanged(ref _toolTip, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            protected set => this.RaiseAndSetIfChanged(ref _isVisible, value);
        }
    }
}
