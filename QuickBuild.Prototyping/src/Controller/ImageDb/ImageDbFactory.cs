/*
 * Chooses the IImageDb implementation for a path. An existing directory becomes a folder database,
 * an existing file is chosen by its extension, and anything else is rejected with
 * ArgumentException.
 */
using System;
using System.Composition;
using System.IO;
using System.Reactive.Linq;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Prototyping.Services.ImageDb.ImageFolder;
using QuickBuild.Prototyping.Services.ImageDb.Cdb;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Properties;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    [Export(typeof(IImageDbFactory))]
    public class ImageDbFactory : IImageDbFactory
    {
        public IImageDb GetImageDb(string databasePath)
        {
            // The path must be non-blank and must name an existing directory or file.
            if (string.IsNullOrWhiteSpace(databasePath) || !(Directory.Exists(databasePath) || File.Exists(databasePath)))
            {
                throw new ArgumentException(Resources.ImageDbFactoryInvalidPathMessage);
            }

            if (Directory.Exists(databasePath))
            {
                return new ImageFolderDb(databasePath);
            }

            // The extension is compared in upper case, so "scan.Jpg" matches ".JPG".
            switch (Path.GetExtension(databasePath).ToUpper())
            {
                case ".IDB":
                case ".CDB":
                    // Database files are opened in Read mode here.
                    return new CdbImageDb(databasePath, ImageFileModeConstants.Read);
                case ".BMP":
                case ".JPG":
                case ".JPEG":
                case ".PNG":
                    return new SingleImageFile(databasePath);
                default:
                    throw new ArgumentException(Resources.ImageDbFactoryInvalidPathMessage);
            }
        }
    }
}
