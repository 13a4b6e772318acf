// Stand-in for an outside image display control that no registry serves: a WinForms control that draws a grey image.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cognex.Vision.Display
{
    public enum DisplayMouseWheelModeConstants
    {
        None,
        Zoom
    }

    /// <summary>
    /// Draws its Image centred at the current zoom; Fit zooms so that the whole image shows, also
    /// after the control is resized, and in the Zoom mouse-wheel mode the wheel zooms in and out.
    /// </summary>
    public class DisplayControl : Control
    {
        private IImage _image;
        private Bitmap _bitmap;
        private double _zoom = 1;
        private bool? _fit;

        public DisplayControl()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
        }

        public bool HorizontalScrollBar { get; set; }
        public bool VerticalScrollBar { get; set; }
        public bool PopupMenu { get; set; }
        public DisplayMouseWheelModeConstants MouseWheelMode { get; set; }

        public IImage Image
        {
            get => _image;
            set
            {
                _image = value;
                _bitmap?.Dispose();
                _bitmap = value is GreyImage grey ? ToBitmap(grey) : null;
                Invalidate();
            }
        }

        /// <summary>
        /// Zooms so that the whole image shows; with zoomIn false a small image keeps its size.
        /// </summary>
        public void Fit(bool zoomIn)
        {
            _fit = zoomIn;
            if (_image != null && _image.Width > 0 && _image.Height > 0 && Width > 0 && Height > 0)
            {
                var zoom = Math.Min((double)Width / _image.Width, (double)Height / _image.Height);
                _zoom = zoomIn ? zoom : Math.Min(zoom, 1);
            }

            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_fit.HasValue)
            {
                Fit(_fit.Value);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (MouseWheelMode == DisplayMouseWheelModeConstants.Zoom)
            {
                _fit = null;
                _zoom *= e.Delta > 0 ? 1.25 : 0.8;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_bitmap == null)
            {
                return;
            }

            var width = (float)(_bitmap.Width * _zoom);
            var height = (float)(_bitmap.Height * _zoom);
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(_bitmap, (Width - width) / 2, (Height - height) / 2, width, height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _bitmap?.Dispose();
            }

            base.Dispose(disposing);
        }

        private static Bitmap ToBitmap(GreyImage image)
        {
            var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format8bppIndexed);
            var palette = bitmap.Palette;
            for (var i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }

            bitmap.Palette = palette;
            var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (var y = 0; y < image.Height; y++)
            {
                Marshal.Copy(image.Pixels, y * image.Width, data.Scan0 + y * data.Stride, image.Width);
            }

            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
