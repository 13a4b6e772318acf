/*
 * Wraps an image database controller as a filmstrip acquisition source, keeping the controller, a
 * port number taken from the caller's index, and the controller's name.
 */
using Cognex.Filmstrip;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
    internal class ImageDbFilmstripAcquisitionSource : IAcquisitionSource
	{
        public string Name { get; }
        public int Port { get; }
        public IImageDbController Idb { get; }

        public ImageDbFilmstripAcquisitionSource(IImageDbController imageDbController, int index)
        {
            Port = index;
            Idb = imageDbController;
            // A null controller gives an empty name instead of throwing, and Idb then stays null.
            Name = imageDbController?.Name ?? string.Empty;
        }
    }
}
