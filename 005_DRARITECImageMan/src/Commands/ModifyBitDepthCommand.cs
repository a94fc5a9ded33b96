using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace DRARITEC.ImageMan.Commands
{
    public enum DitherOptions
    {
        None,
        Simple,
        Simple2x2,
        Simple3x3
    }

    public enum PaletteOptions
    {
        Windows7x7x7,
        VGA,
        Mac,
        NET
    }

    // Converts the image to 1, 4, 8, 24 or 32 bits per pixel into a new image. Palettes: 1 bit black and white;
    // 4 bits and VGA the 16 VGA colours; else a 6x6x6 colour cube and a gray ramp. Dither: None = nearest colour,
    // Simple = error diffusion (Floyd-Steinberg), Simple2x2 / Simple3x3 = ordered (Bayer) matrices.
    public class ModifyBitDepthCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private static readonly int[] Bayer2 = { 0, 2, 3, 1 };
        private static readonly int[] Bayer3 = { 0, 7, 3, 6, 5, 2, 4, 1, 8 };

        public int BitDepth { get; set; } = 1;
        public DitherOptions DitherOption { get; set; }
        public PaletteOptions PaletteOption { get; set; } = PaletteOptions.NET;
        public virtual bool NewImage {
            get { return true; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            int w = image.Width, h = image.Height;
            int[] argb = image.GetArgb();
            float dpiX = image.DpiX, dpiY = image.DpiY;
            if (BitDepth > 8) {
                PixelFormat format = 32 == BitDepth ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
                return new ImImage(ImImage.Build(argb, w, h, format, null, dpiX, dpiY), true);
            }
            Color[] palette = GetPalette();
            if (DitherOptions.Simple == DitherOption) {
                Diffuse(argb, w, h, palette);
            }
            else if (DitherOptions.None != DitherOption) {
                int n = DitherOptions.Simple2x2 == DitherOption ? 2 : 3;
                int[] matrix = 2 == n ? Bayer2 : Bayer3;
                double spread = 1 == BitDepth ? 255.0 : 51.0;
                for (int y = 0; y < h; y++) {
                    for (int x = 0; x < w; x++) {
                        int offset = (int)(((matrix[(y % n) * n + x % n] + 0.5) / (n * n) - 0.5) * spread);
                        Color c = Color.FromArgb(argb[y * w + x]);
                        argb[y * w + x] = Color.FromArgb(Clamp(c.R + offset), Clamp(c.G + offset), Clamp(c.B + offset)).ToArgb();
                    }
                }
            }
            PixelFormat indexed = 1 == BitDepth ? PixelFormat.Format1bppIndexed : 4 == BitDepth ? PixelFormat.Format4bppIndexed : PixelFormat.Format8bppIndexed;
            return new ImImage(ImImage.Build(argb, w, h, indexed, palette, dpiX, dpiY), true);
        }

        private Color[] GetPalette() {
            if (1 == BitDepth) {
                return new Color[] { Color.Black, Color.White };
            }
            List<Color> palette = new List<Color>();
            if (4 == BitDepth || PaletteOptions.VGA == PaletteOption) {
                int[] vga = { 0x000000, 0x800000, 0x008000, 0x808000, 0x000080, 0x800080, 0x008080, 0xC0C0C0,
                              0x808080, 0xFF0000, 0x00FF00, 0xFFFF00, 0x0000FF, 0xFF00FF, 0x00FFFF, 0xFFFFFF };
                foreach (int c in vga) palette.Add(Color.FromArgb(255, Color.FromArgb(c)));
                return palette.ToArray();
            }
            for (int r = 0; r < 6; r++)
                for (int g = 0; g < 6; g++)
                    for (int b = 0; b < 6; b++)
                        palette.Add(Color.FromArgb(r * 51, g * 51, b * 51));
            for (int i = 1; palette.Count < 256; i++) {
                int v = i * 255 / 41;
                palette.Add(Color.FromArgb(v, v, v));
            }
            return palette.ToArray();
        }

        // Floyd-Steinberg: each pixel takes its nearest palette colour and hands the error on to its neighbours
        private static void Diffuse(int[] argb, int w, int h, Color[] palette) {
            double[] r = new double[argb.Length], g = new double[argb.Length], b = new double[argb.Length];
            for (int i = 0; i < argb.Length; i++) {
                r[i] = (argb[i] >> 16) & 0xFF;
                g[i] = (argb[i] >> 8) & 0xFF;
                b[i] = argb[i] & 0xFF;
            }
            for (int y = 0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    int i = y * w + x;
                    Color old = Color.FromArgb(Clamp((int)r[i]), Clamp((int)g[i]), Clamp((int)b[i]));
                    Color c = palette[ImImage.Nearest(palette, palette.Length, old.ToArgb())];
                    argb[i] = c.ToArgb();
                    Spread(r, g, b, w, h, x + 1, y, old, c, 7);
                    Spread(r, g, b, w, h, x - 1, y + 1, old, c, 3);
                    Spread(r, g, b, w, h, x, y + 1, old, c, 5);
                    Spread(r, g, b, w, h, x + 1, y + 1, old, c, 1);
                }
            }
        }

        private static void Spread(double[] r, double[] g, double[] b, int w, int h, int x, int y, Color old, Color c, int weight) {
            if (x < 0 || x >= w || y >= h) return;
            int i = y * w + x;
            r[i] += (old.R - c.R) * weight / 16.0;
            g[i] += (old.G - c.G) * weight / 16.0;
            b[i] += (old.B - c.B) * weight / 16.0;
        }

        private static int Clamp(int v) {
            return Math.Max(0, Math.Min(255, v));
        }
    }
}
