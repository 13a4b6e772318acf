/*
 * Checks that DocumentService, given a document whose ContentId is already open, puts the new
 * document in the old one's place in the docking view model, makes it current, and disposes only
 * the document it replaced.
 */
using Cognex.Desktop.Tools.Docking;
using QuickBuild.Services.Implementation;
using Xunit;

namespace QuickBuild.Tests.Documents
{
    public class DocumentServiceTests
    {
        /// <summary>
        /// Records whether Dispose was called, so the test can see which documents the service
        /// disposed.
        /// </summary>
        private class TestDocument : IDocumentViewModel
        {
            public TestDocument(string contentId) => ContentId = contentId;

            public string ContentId { get; }
            public string Title => ContentId;
            public bool Disposed { get; private set; }
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void AddingAnOpenDocumentAgainPutsTheNewOneInItsPlaceAndDisposesTheOldOne()
        {
            var docking = new DockingViewModel();
            var documents = new DocumentService(docking);
            var open = new TestDocument("chain");
            var other = new TestDocument("camera");
            var again = new TestDocument("chain");
            documents.AddDocument(open);
            documents.AddDocument(other);

            documents.AddDocument(again);

            // The new "chain" document takes the first slot the old one held, ahead of "camera".
            Assert.Equal(new[] { again, other }, docking.Documents);
            Assert.Same(again, documents.CurrentDocument);
            Assert.Equal((true, false, false), (open.Disposed, again.Disposed, other.Disposed));
        }
    }
}
