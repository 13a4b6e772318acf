// Stand-in for an outside vision library that no registry serves: the image types the project passes around.
using System;
using System.Collections.Generic;

namespace Cognex.Vision
{
    public interface IImage
    {
        int Width { get; }
        int Height { get; }
    }

    /// <summary>
    /// An 8-bit grey image stored row by row, one byte per pixel.
    /// </summary>
    public class GreyImage : IImage
    {
        public GreyImage(int width, int height, byte[] pixels)
        {
            if (pixels.Length != width * height)
            {
                throw new ArgumentException("The pixel count does not match the image size.", nameof(pixels));
            }

            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Pixels { get; }
    }

    public class Int32Collection : List<int>
    {
    }

    public class ChangedEventArgs : EventArgs
    {
    }
}
