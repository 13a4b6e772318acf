/*
 * Contract for a service that lists the available image sources and opens an access view over a
 * chosen one.
 */
using System.Collections.ObjectModel;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Services;

namespace QuickBuild.Prototyping.Controller
{
    public interface IImageSourceProvider : IService
    {
        ReadOnlyObservableCollection<ImageSourceInfo> AvailableSources { get; }
        IImageSourceAccess CreateSourceView(ImageSourceInfo source);
    }
}
