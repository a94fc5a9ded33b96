using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DRARITEC.ImageMan
{
    public delegate void ProcessEventHandler(object sender, EventArgs e);

    public interface IProcessImage
    {
        bool NewImage { get; }
        ProcessEventHandler ProcessHandler { get; set; }
        ImImage Process(ImImage image);
    }

    public enum BlankPageSensitivity
    {
        Lowest,
        Low,
        Medium,
        Default,
        Higher,
        Very,
        Highest
    }

    /// <summary>
    /// An image held by the library: a System.Drawing bitmap that keeps its own pixel format.
    /// </summary>
    public class ImImage : IDisposable
    {
        private Bitmap _bitmap;

        public ImImage(Bitmap bitmap) {
            _bitmap = (Bitmap)bitmap.Clone();
        }

        // Takes the bitmap as it is (made by the library itself)
        internal ImImage(Bitmap bitmap, bool owned) {
            _bitmap = bitmap;
        }

        public int Width {
            get { return _bitmap.Width; }
        }
        public int Height {
            get { return _bitmap.Height; }
        }
        public int BitDepth {
            get { return Image.GetPixelFormatSize(_bitmap.PixelFormat); }
        }

        public ImImage Clone() {
            return new ImImage(_bitmap);
        }

        public Bitmap GetBitmapImage() {
            return (Bitmap)_bitmap.Clone();
        }

        public void Dispose() {
            if (null != _bitmap) {
                _bitmap.Dispose();
                _bitmap = null;
            }
        }

        // Dots per inch (96 where the bitmap holds none)
        internal float DpiX {
            get { return _bitmap.HorizontalResolution > 0 ? _bitmap.HorizontalResolution : 96; }
        }
        internal float DpiY {
            get { return _bitmap.VerticalResolution > 0 ? _bitmap.VerticalResolution : 96; }
        }

        internal Bitmap Bitmap {
            get { return _bitmap; }
        }

        // Replaces the pixels of this image in place (commands that change the image they are given)
        internal void Replace(Bitmap bitmap) {
            Bitmap old = _bitmap;
            _bitmap = bitmap;
            if (null != old && !ReferenceEquals(old, bitmap)) {
                old.Dispose();
            }
        }

        // All pixels as 32 bit ARGB, row after row
        internal int[] GetArgb() {
            return GetArgb(_bitmap);
        }

        internal static int[] GetArgb(Bitmap bitmap) {
            int w = bitmap.Width, h = bitmap.Height;
            int[] argb = new int[w * h];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try {
                for (int y = 0; y < h; y++) {
                    Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * w, w);
                }
            }
            finally {
                bitmap.UnlockBits(data);
            }
            return argb;
        }

        // A new bitmap of the given pixels in this image's format, palette and resolution
        internal Bitmap Rebuild(int[] argb, int w, int h) {
            Color[] palette = IsIndexed(_bitmap.PixelFormat) ? _bitmap.Palette.Entries : null;
            return Build(argb, w, h, _bitmap.PixelFormat, palette, _bitmap.HorizontalResolution, _bitmap.VerticalResolution);
        }

        internal static bool IsIndexed(PixelFormat format) {
            return 0 != (format & PixelFormat.Indexed);
        }

        internal static int Luminance(int argb) {
            int r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
            return (r * 299 + g * 587 + b * 114) / 1000;
        }

        internal static Bitmap Build(int[] argb, int w, int h, PixelFormat format, Color[] palette, float dpiX, float dpiY) {
            Bitmap bmp;
            if (!IsIndexed(format)) {
                bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb == format ? format : PixelFormat.Format32bppArgb);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < h; y++) {
                    Marshal.Copy(argb, y * w, data.Scan0 + y * data.Stride, w);
                }
                bmp.UnlockBits(data);
                if (bmp.PixelFormat != format) {
                    Bitmap conv = bmp.Clone(new Rectangle(0, 0, w, h), format);
                    bmp.Dispose();
                    bmp = conv;
                }
            }
            else {
                int bits = Image.GetPixelFormatSize(format);
                bmp = new Bitmap(w, h, format);
                ColorPalette pal = bmp.Palette;
                for (int i = 0; i < pal.Entries.Length && i < palette.Length; i++) {
                    pal.Entries[i] = palette[i];
                }
                bmp.Palette = pal;
                int count = Math.Min(palette.Length, 1 << bits);
                Dictionary<int, int> cache = new Dictionary<int, int>();
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, format);
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < h; y++) {
                    Array.Clear(row, 0, row.Length);
                    for (int x = 0; x < w; x++) {
                        int c = argb[y * w + x];
                        int index;
                        if (!cache.TryGetValue(c, out index)) {
                            index = Nearest(palette, count, c);
                            cache[c] = index;
                        }
                        int bit = x * bits;
                        row[bit >> 3] |= (byte)(index << (8 - bits - (bit & 7)));
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
                bmp.UnlockBits(data);
            }
            if (dpiX > 0 && dpiY > 0) {
                bmp.SetResolution(dpiX, dpiY);
            }
            return bmp;
        }

        internal static int Nearest(Color[] palette, int count, int argb) {
            Color c = Color.FromArgb(argb);
            int best = 0, bestDistance = int.MaxValue;
            for (int i = 0; i < count; i++) {
                int dr = palette[i].R - c.R, dg = palette[i].G - c.G, db = palette[i].B - c.B;
                int d = dr * dr * 3 + dg * dg * 6 + db * db;
                if (d < bestDistance) {
                    bestDistance = d;
                    best = i;
                }
            }
            return best;
        }
    }
}
