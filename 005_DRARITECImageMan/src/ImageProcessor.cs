using System.Drawing;
using DRARITEC.ImageMan.Commands;

namespace DRARITEC.ImageMan
{
    public static class ImageProcessor
    {
        // A copy of the bitmap at the given bits per pixel (1, 4: indexed; 8: 256 greys; 24, 32: true colour)
        public static Bitmap CopyToBpp(Bitmap bitmap, int bpp) {
            if (8 == bpp) {
                int[] argb = ImImage.GetArgb(bitmap);
                Color[] greys = new Color[256];
                for (int i = 0; i < argb.Length; i++) {
                    int grey = ImImage.Luminance(argb[i]);
                    argb[i] = Color.FromArgb(grey, grey, grey).ToArgb();
                }
                for (int i = 0; i < 256; i++)
                    greys[i] = Color.FromArgb(i, i, i);
                return ImImage.Build(argb, bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, greys, bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }
            using (ImImage source = new ImImage(bitmap))
            using (ImImage copy = new ModifyBitDepthCommand { BitDepth = bpp }.Process(source)) {
                return copy.GetBitmapImage();
            }
        }
    }
}
