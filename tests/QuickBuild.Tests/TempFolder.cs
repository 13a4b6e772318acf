using System;
using System.IO;
using Cognex.Vision;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Services.ImageDb.Cdb;

namespace QuickBuild.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder, deleted with everything in it on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "QuickBuild.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public static GreyImage Image(byte value) => new GreyImage(2, 2, new[] { value, value, value, value });

        /// <summary>
        /// A new CDB file holding one image per value, each filled with its value.
        /// </summary>
        public string Cdb(string name, params byte[] values)
        {
            var path = File(name);
            var db = new CdbImageDb(path, ImageFileModeConstants.Write);
            foreach (var value in values)
            {
                db.AppendImage(Image(value)).Wait();
            }

            db.Close().Wait();
            return path;
        }

        public static byte Pixel(object image) => ((GreyImage)image).Pixels[0];

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(Path, "*", SearchOption.AllDirectories))
            {
                System.IO.File.SetAttributes(file, FileAttributes.Normal);
            }

            Directory.Delete(Path, true);
        }
    }
}
