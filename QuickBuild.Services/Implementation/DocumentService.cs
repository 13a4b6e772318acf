using System;
using System.Linq;
using Cognex.Desktop.Tools.Docking;
using ReactiveUI;

namespace QuickBuild.Services.Implementation
{
    /// <summary>
    /// Keeps the open documents in the docking view model; the current document is its active one.
    /// </summary>
    public class DocumentService : ReactiveObject, IDocumentService
    {
        private readonly DockingViewModel _docking;

        public DocumentService(DockingViewModel docking)
        {
            _docking = docking;
            _docking.WhenAnyValue(x => x.ActiveDocument).Subscribe(_ => this.RaisePropertyChanged(nameof(CurrentDocument)));
        }

        public IDocumentViewModel CurrentDocument => _docking.ActiveDocument;

        /// <summary>
        /// A document whose ContentId is already open takes the open one's place in the list and
        /// is activated; the open one is disposed after that, since the new one was built on the
        /// same state.
        /// </summary>
        public void AddDocument(IDocumentViewModel document)
        {
            var open = _docking.Documents.FirstOrDefault(d => d.ContentId == document.ContentId);
            if (open == null)
            {
                _docking.Documents.Add(document);
            }
            else
            {
                _docking.Documents[_docking.Documents.IndexOf(open)] = document;
            }

            _docking.ActiveDocument = document;
            open?.Dispose();
        }

        public void RemoveDocument(string contentId)
        {
            foreach (var document in _docking.Documents.Where(d => d.ContentId == contentId).ToArray())
            {
                _docking.Documents.Remove(document);
                if (_docking.ActiveDocument == document)
                {
                    _docking.ActiveDocument = _docking.Documents.LastOrDefault();
                }

                document.Dispose();
            }
        }
    }
}
