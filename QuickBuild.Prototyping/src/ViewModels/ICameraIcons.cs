/*
 * Names the camera icons and the lookup that returns one of them as a bitmap.
 */
using System.Windows.Media.Imaging;

namespace QuickBuild.Prototyping.ViewModels
{
    public enum CameraIconName
    {
        Default,
        Disconnected,
        GigE
    }

    public interface ICameraIcons
    {
        BitmapSource GetCameraIcon(CameraIconName name);
    }
}
