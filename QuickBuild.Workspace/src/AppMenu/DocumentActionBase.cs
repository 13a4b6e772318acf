/*
 * Base for menu actions that apply only to one kind of document, so visibility and command both
 * follow the document service's current document. Each time CurrentDocument changes, IsVisible
 * becomes whether that document is a T. Execute becomes the subclass's command for it, or null
 * when it is not a T. The display properties below are plain reactive properties that subclasses
 * set themselves.
 */
using Cognex.Desktop.Tools.Docking;
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Services;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace QuickBuild.Workspace.AppMenu
{
    public abstract partial class DocumentActionBase<T> : ReactiveObject, IMenuAction where T : IDocumentViewModel
    {
        protected DocumentActionBase(IDocumentService documentService)
        {
            // Both subscriptions get the current document as soon as they start. IsVisible and
            // Execute therefore have values when construction ends, and GetCommand may run here,
            // before the subclass constructor body.
            documentService.WhenAnyValue(x => x.CurrentDocument)
                .Select(x => x is T)
                .ToProperty(this, x => x.IsVisible, out _isVisible);

            // GetCommand is called again on every change of the current document, so each switch
            // to a T document can yield a different command.
            documentService.WhenAnyValue(x => x.CurrentDocument)
                .Select(x => x is T document ? GetCommand(document) : null)
                .ToProperty(this, x => x.Execute, out _execute);
        }

        protected abstract ICommand GetCommand(T documentViewModel);

        private readonly ObservableAsPropertyHelper<ICommand> _execute;
        private readonly ObservableAsPropertyHelper<bool> _isVisible;

        public ICommand Execute => _execute.Value;

        public bool IsVisible => _isVisible.Value;

        [Reactive] public partial ActionType ActionType { get; protected set; }
        [Reactive] public partial string DisplayName { get; protected set; }
        [Reactive] public partial KeyGesture Gesture { get; protected set; }
        [Reactive] public partial ImageSource Image { get; protected set; }
        [Reactive] public partial bool IsChecked { get; protected set; }
        [Reactive] public partial double Order { get; protected set; }
        [Reactive] public partial string Path { get; protected set; }
        [Reactive] public partial string ToolTip { get; protected set; }
    }
}
