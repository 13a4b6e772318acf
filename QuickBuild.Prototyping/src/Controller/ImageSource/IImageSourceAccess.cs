/*
 * Reads images from a source: the current one, the next one (synchronously or asynchronously), and
 * the total count.
 */
using System.Threading.Tasks;
using Cognex.Vision;

namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public interface IImageSourceAccess
    {
        object CurrentImage();
        object NextImage();
        Task<IImage> NextImageAsync();
        int ImageCount { get; }
    }
}
