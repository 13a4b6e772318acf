/*
 * Maps upper-case file extensions to loaders for BMP, JPEG and PNG, and supplies file-dialog
 * filter strings. Each construction creates new loader objects, so each caller of Instance gets
 * loaders of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Cognex.Vision.ImageFile;


namespace QuickBuild.Prototyping.Services.ImageDb
{
    /// <summary>
    /// Maintains available open/save/file filters.
    /// Exposes available IImageFileProvider (loaders) per file extension.
    /// </summary>
    public class ImageFileExtensions
    {
        /// <summary>
        /// This is not a cached singleton: every read of Instance runs the constructor again.
        /// </summary>
        public static ImageFileExtensions Instance => new ImageFileExtensions();

        public IDictionary<string, IImageFileProvider> Loaders;
        public IEnumerable<string> SupportedExtensions { get; }
        public string GeneralFilter { get; }
        public string ImageDbFilter { get; }
        public string SingleImageFileFilter { get; }

        public ImageFileExtensions()
        {
            var jpegLoader = new ImageFileJPEG();
            // Keys keep the leading dot and are upper case. ".JPG" and ".JPEG" share one loader
            // object.
            Loaders = new Dictionary<string, IImageFileProvider>
            {
                {".BMP", new ImageFileBMP()},
                {".JPG", jpegLoader},
                {".JPEG", jpegLoader},
                {".PNG", new ImageFilePNG()}
            };

            // The keys are copied when the object is built, so entries added to Loaders later do
            // not appear in SupportedExtensions.
            SupportedExtensions = Loaders.Keys.ToArray();
            GeneralFilter =
                "Image Files (*.cdb, *.idb, *.bmp, *.jpg, *.jpeg, *.png)|*.cdb;*.idb;*.bmp;*.jpg;*.jpeg;*.png";
            ImageDbFilter = "Image Files (*.cdb, *.idb)|*.cdb;*.idb";
            SingleImageFileFilter = "Image Files (*.bmp, *.jpg, *.jpeg, *.png)|*.bmp;*.jpg;*.jpeg;*.png";
        }

        /// <summary>
        /// The key is upper-cased before lookup, so ".png" finds ".PNG". A null key, a blank key or
        /// an unknown extension such as ".tif" returns null.
        /// </summary>
        public IImageFileProvider GetLoaderByExtension(string key) =>
            string.IsNullOrWhiteSpace(key) || !Loaders.ContainsKey(key.ToUpper()) ? null : Loaders[key.ToUpper()];
    }
}
