/*
 * Hosts the Windows Forms tool block editor inside WPF and keeps it attached to one document at a
 * time. On each data context change, the previous document's open-tool and property handlers are
 * removed before the new document's are added. The editor's subject is then reset. A later change
 * of the document's ToolBlock property swaps the editor's subject.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms.Integration;
using Cognex.VisionPro.ToolBlock;
using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Views
{
    /// <summary>
    /// The tool block editor for the document in the data context: it edits the document's tool
    /// block and hands requests to open a tool to the document.
    /// </summary>
    internal class ToolBlockEditHost : WindowsFormsHost
    {
        private ISubToolBlockDocumentViewModel _document;

        public ToolBlockEditHost()
        {
            Child = Editor;
            DataContextChanged += OnDataContextChanged;
        }

        public ToolBlockEdit Editor { get; } = new ToolBlockEdit();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_document != null)
            {
                // Unhooked first, so an old document no longer receives open requests or updates
                // the editor.
                Editor.OpenTool -= _document.OnOpenTool;
                ((INotifyPropertyChanged)_document).PropertyChanged -= OnDocumentPropertyChanged;
            }

            // A data context that is not such a document leaves the editor with no subject.
            _document = e.NewValue as ISubToolBlockDocumentViewModel;
            if (_document != null)
            {
                Editor.OpenTool += _document.OnOpenTool;
                ((INotifyPropertyChanged)_document).PropertyChanged += OnDocumentPropertyChanged;
            }

            Editor.Subject = _document?.ToolBlock;
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISubToolBlockDocumentViewModel.ToolBlock))
            {
                Editor.Subject = _document.ToolBlock;
            }
        }
    }
}
