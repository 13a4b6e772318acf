// Stand-in for an outside vision library that no registry serves: image files and the CDB multi-image container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cognex.Vision.ImageFile
{
    public enum ImageFileModeConstants
    {
        Read,
        Write,
        Update,
        Append
    }

    public class FileOpenException : Exception
    {
        public FileOpenException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public interface IImageFileProvider
    {
        IImage this[int index] { get; }
        void Open(string path, ImageFileModeConstants mode);
        void Close();
    }

    /// <summary>
    /// A single-image file, decoded with WPF's BitmapDecoder into an 8-bit grey image.
    /// </summary>
    public abstract class BitmapImageFile : IImageFileProvider
    {
        private IImage _image;

        public IImage this[int index] =>
            index == 0 && _image != null ? _image : throw new ArgumentOutOfRangeException(nameof(index));

        public void Open(string path, ImageFileModeConstants mode)
        {
            if (mode != ImageFileModeConstants.Read)
            {
                throw new FileOpenException($"{path} can only be opened for reading.");
            }

            try
            {
                _image = Decode(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is FileFormatException)
            {
                throw new FileOpenException($"{path} cannot be read: {e.Message}", e);
            }
        }

        public void Close()
        {
            _image = null;
        }

        private static IImage Decode(string path)
        {
            using var stream = File.OpenRead(path);
            var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
            var grey = new FormatConvertedBitmap(frame, PixelFormats.Gray8, null, 0);
            var pixels = new byte[grey.PixelWidth * grey.PixelHeight];
            grey.CopyPixels(pixels, grey.PixelWidth, 0);
            return new GreyImage(grey.PixelWidth, grey.PixelHeight, pixels);
        }
    }

    public class ImageFileBMP : BitmapImageFile
    {
    }

    public class ImageFileJPEG : BitmapImageFile
    {
    }

    public class ImageFilePNG : BitmapImageFile
    {
    }

    /// <summary>
    /// A file of grey images, each record with a comment. The file holds the text "QBCDB1", the
    /// record count and then per record: width, height, comment and pixels. Records are read
    /// whole on Open; appends and deletes are written back on Close.
    /// </summary>
    public class ImageFileCDB
    {
        private const string Magic = "QBCDB1";
        private readonly List<(GreyImage Image, string Comment)> _records = new List<(GreyImage, string)>();
        private string _path;
        private ImageFileModeConstants _mode;
        private bool _isOpen;
        private bool _modified;

        public event EventHandler<ChangedEventArgs> Changed;

        public int Count => _records.Count;

        public IImage this[int index] => Record(index).Image;

        public void Open(string path, ImageFileModeConstants mode)
        {
            _records.Clear();
            _path = path;
            _mode = mode;
            _modified = false;

            try
            {
                if (mode == ImageFileModeConstants.Write)
                {
                    WriteRecords();
                }
                else
                {
                    if (mode != ImageFileModeConstants.Read && File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly))
                    {
                        throw new FileOpenException($"{path} is read-only.");
                    }

                    using var stream = new FileStream(path, FileMode.Open,
                        mode == ImageFileModeConstants.Read ? FileAccess.Read : FileAccess.ReadWrite);
                    ReadRecords(stream);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new FileOpenException($"{path} cannot be opened: {e.Message}", e);
            }

            _isOpen = true;
        }

        public void Append(IImage image, string comment = "")
        {
            CheckWritable();
            _records.Add(((GreyImage)image, comment ?? string.Empty));
            OnChanged();
        }

        public void Delete(Int32Collection indexes)
        {
            CheckWritable();
            foreach (var index in indexes.Distinct().OrderByDescending(i => i))
            {
                Record(index);
                _records.RemoveAt(index);
            }

            OnChanged();
        }

        public string ReadComment(int index) => Record(index).Comment;

        public void Close()
        {
            if (_isOpen && _modified)
            {
                WriteRecords();
            }

            _isOpen = false;
            _records.Clear();
        }

        private (GreyImage Image, string Comment) Record(int index)
        {
            if (!_isOpen)
            {
                throw new InvalidOperationException("The file is not open.");
            }

            return _records[index];
        }

        private void CheckWritable()
        {
            if (!_isOpen || _mode == ImageFileModeConstants.Read)
            {
                throw new InvalidOperationException("The file is not open for writing.");
            }
        }

        private void OnChanged()
        {
            _modified = true;
            Changed?.Invoke(this, new ChangedEventArgs());
        }

        private void ReadRecords(Stream stream)
        {
            using var reader = new BinaryReader(stream, Encoding.UTF8);
            if (stream.Length == 0)
            {
                return;
            }

            if (reader.ReadString() != Magic)
            {
                throw new FileOpenException($"{_path} is not a CDB file.");
            }

            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var width = reader.ReadInt32();
                var height = reader.ReadInt32();
                var comment = reader.ReadString();
                _records.Add((new GreyImage(width, height, reader.ReadBytes(width * height)), comment));
            }
        }

        private void WriteRecords()
        {
            using var writer = new BinaryWriter(File.Create(_path), Encoding.UTF8);
            writer.Write(Magic);
            writer.Write(_records.Count);
            foreach (var (image, comment) in _records)
            {
                writer.Write(image.Width);
                writer.Write(image.Height);
                writer.Write(comment);
                writer.Write(image.Pixels);
            }
        }
    }
}
