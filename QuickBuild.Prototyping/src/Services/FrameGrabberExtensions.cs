/*
 * Returns the grabber's first video format containing "Mono", and throws InvalidOperationException
 * if none does.
 */
using System.Linq;
using Cognex.Vision.Acquisition;

namespace QuickBuild.Prototyping.Services
{
    internal static class FrameGrabberExtensions
    {
        public static string GetCompatibleVideoFormat(this IFrameGrabber fg)
        {
            return fg.AvailableVideoFormats.First(vf => vf.Contains("Mono"));
        }
    }
}
