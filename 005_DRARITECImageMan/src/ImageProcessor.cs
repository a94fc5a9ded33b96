using System.Drawing;
using DRARITEC.ImageMan.Commands;

namespace DRARITEC.ImageMan
{
    public static class ImageProcessor
    {
        // A copy of the bitmap at the given bits per pixel (1, 4, 8: indexed; 24, 32: true colour)
        public static Bitmap CopyToBpp(Bitmap bitmap, int bpp) {
            using (ImImage source = new ImImage(bitmap))
            using (ImImage copy = new ModifyBitDepthCommand { BitDepth = bpp }.Process(source)) {
                return copy.GetBitmapImage();
            }
        }
    }
}
