/*
 * Loads three camera icons once at construction and returns them by name. Any name without its own
 * entry gets the default icon.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using QuickBuild.Services.Utils;

namespace QuickBuild.Prototyping.ViewModels
{
    public class CameraIcons : ICameraIcons
    {
        private Dictionary<CameraIconName, BitmapSource> _icons;

        public CameraIcons()
        {
            _icons = new Dictionary<CameraIconName, BitmapSource>();
            _icons.Add(CameraIconName.Disconnected, (BitmapSource)ImageLoader.LoadImage("VideoCameraMissing_20x.png"));
            _icons.Add(CameraIconName.Default, (BitmapSource)ImageLoader.LoadImage("VideoCamera_20x.png"));
            _icons.Add(CameraIconName.GigE, (BitmapSource)ImageLoader.LoadImage("GigECamera_20x.png"));
        }

        /// <summary>
        /// For example, Disconnected returns the missing-camera icon, while any name other than the
        /// three keys returns the VideoCamera icon.
        /// </summary>
        public BitmapSource GetCameraIcon(CameraIconName name)
        {
            if (_icons.ContainsKey(name))
            {
                return _icons[name]; 
            }

            return _icons[CameraIconName.Default];
        }
    }
}
