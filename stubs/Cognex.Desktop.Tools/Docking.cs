// Stand-in for an outside desktop-shell library that no registry serves: the docking view models.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using ReactiveUI;

namespace Cognex.Desktop.Tools.Docking
{
    public interface ILayoutItemViewModel
    {
        string ContentId { get; }
        string Title { get; }
    }

    public interface IDocumentViewModel : ILayoutItemViewModel, IDisposable
    {
    }

    /// <summary>
    /// The object a document shows; its name is what the document and the explorer display.
    /// </summary>
    public interface IDocumentController : INotifyPropertyChanged
    {
        string Name { get; set; }
    }

    public abstract class LayoutItemViewModel : ReactiveObject, ILayoutItemViewModel
    {
        private string _title;
        private string _contentId;
        private string _toolTip;
        private ImageSource _iconSource;
        private bool _canFloat;

        public string Title
        {
            get => _title;
            set => this.RaiseAndSetIfChanged(ref _title, value);
        }

        public string ContentId
        {
            get => _contentId;
            set => this.RaiseAndSetIfChanged(ref _contentId, value);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => this.RaiseAndSetIfChanged(ref _toolTip, value);
        }

        public ImageSource IconSource
        {
            get => _iconSource;
            set => this.RaiseAndSetIfChanged(ref _iconSource, value);
        }

        public bool CanFloat
        {
            get => _canFloat;
            set => this.RaiseAndSetIfChanged(ref _canFloat, value);
        }
    }

    /// <summary>
    /// A document; the controller it is made for is the caller's to keep.
    /// </summary>
    public class DocumentViewModel : LayoutItemViewModel, IDocumentViewModel
    {
        public DocumentViewModel(IDocumentController controller)
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public class ToolWindowViewModel : LayoutItemViewModel
    {
        public bool CanClose { get; set; } = true;
        public bool CanHide { get; set; } = true;
    }

    /// <summary>
    /// The open documents, the tool windows and the document that has the focus.
    /// </summary>
    public class DockingViewModel : ReactiveObject
    {
        private IDocumentViewModel _activeDocument;

        public ObservableCollection<IDocumentViewModel> Documents { get; } = new ObservableCollection<IDocumentViewModel>();

        public ObservableCollection<ToolWindowViewModel> ToolWindows { get; } = new ObservableCollection<ToolWindowViewModel>();

        public IDocumentViewModel ActiveDocument
        {
            get => _activeDocument;
            set => this.RaiseAndSetIfChanged(ref _activeDocument, value);
        }
    }
}
