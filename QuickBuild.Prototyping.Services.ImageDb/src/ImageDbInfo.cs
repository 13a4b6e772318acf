/*
 * Holds a mutable description of an image database: its name, path, type, frame count and image
 * streams.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public class ImageDbInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Type { get; set; }

        public ImageStreamInfo[] ImageStreams { get; set; }
        
        public int FrameCount { get; set; }
    }
}
