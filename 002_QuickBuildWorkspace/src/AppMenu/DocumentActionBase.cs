using Cognex.Desktop.Tools.Docking;
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace QuickBuild.Workspace.AppMenu
{
    /// <summary>
    /// The menu entry is visible, and its command is set, only while the current document is of
    /// type T; otherwise Execute is null.
    /// </summary>
    public abstract class DocumentActionBase<T> : ReactiveObject, IMenuAction where T : IDocumentViewModel
    {
        protected DocumentActionBase(IDocumentService documentService)
        {
            // Both properties follow CurrentDocument, so switching documents re-evaluates
            // visibility and rebuilds the command for the new document.
            documentService.WhenAnyValue(x => x.CurrentDocument)
                .Select(x => x is T)
                .ToPropertyEx(this, x => x.IsVisible);

            documentService.WhenAnyValue(x => x.CurrentDocument)
                .Select(x => x is T document ? GetCommand(document) : null)
                .ToPropertyEx(this, x => x.Execute);
        }

        protected abstract ICommand GetCommand(T documentViewModel);

        [ObservableAsProperty]
        public ICommand Execute { get; }

        [ObservableAsProperty]   
        public bool IsVisible { get; }

        [Reactive] public ActionType ActionType { get; protected set; }
        [Reactive] public string DisplayName { get; protected set; }
        [Reactive] public KeyGesture Gesture { get; protected set; }
        [Reactive] public ImageSource Image { get; protected set; }
        [Reactive] public bool IsChecked { get; protected set; }
        [Reactive] public double Order { get; protected set; }
        [Reactive] public string Path { get; protected set; }
        [Reactive] public string ToolTip { get; protected set; }
    }
}
