using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuickBuild.Services.Utils
{
    public static class ImageLoader
    {
        /// <summary>
        /// Loads the named icon from the Images folder of the calling module's assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource LoadImage(string name)
        {
            var assemblyName = Assembly.GetCallingAssembly().GetName().Name;
            return new BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/Images/{name}"));
        }
    }
}
