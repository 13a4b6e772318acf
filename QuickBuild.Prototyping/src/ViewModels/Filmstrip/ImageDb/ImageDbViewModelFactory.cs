using Cognex.Filmstrip;
using Cognex.Filmstrip.Frame;
using Cognex.Filmstrip.Preview;
using Cognex.Vision;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    /// <summary>
    /// Shows a filmstrip frame as the database frame it stands for.
    /// </summary>
    internal class ImageDbViewModelFactory : IViewModelFactory
    {
        public object CreateViewModel(IFilmstripSubject subject, Model frame) =>
            subject?.Source is IImageDbController database ? new FrameAccessor(database.ImageDb, frame.Bursts[0].Acquisitions[0].Source) : null;
    }

    /// <summary>
    /// Previews a filmstrip frame as the image of the database frame it stands for.
    /// </summary>
    internal class ImageDbPreviewViewModelFactory : IAcquisitionPreviewViewModelFactory
    {
        public object CreatePreview(IFilmstripSubject subject, Model frame) =>
            subject?.Source is IImageDbController database
                ? new ImageDbAcquisitionPreviewViewModel(database.GetImage(frame.Bursts[0].Acquisitions[0].Source, 0) as IImage)
                : null;
    }

    public class ImageDbAcquisitionPreviewViewModel
    {
        public ImageDbAcquisitionPreviewViewModel(IImage image)
        {
            Image = image;
        }

        public IImage Image { get; }
    }
}
