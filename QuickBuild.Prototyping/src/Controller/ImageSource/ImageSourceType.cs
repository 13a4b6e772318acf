/*
 * Kinds of image source: an image database or a camera.
 */
namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public enum ImageSourceType
    {
        ImageDatabase,
        Camera,
    }
}
