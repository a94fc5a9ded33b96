using System.Drawing;
using System.Drawing.Imaging;

namespace DRARITEC.ImageMan
{
    public partial class Watermark
    {
        // Marks the output of licensed commands when no licence is present: a line of text across the middle
        public static void WatermarkImage(ImImage image) {
            using (Bitmap canvas = ImImage.Build(image.GetArgb(), image.Width, image.Height, PixelFormat.Format32bppArgb, null, 96, 96))
            using (Graphics g = Graphics.FromImage(canvas))
            using (Font font = new Font(FontFamily.GenericSansSerif, System.Math.Max(8, image.Width / 24), GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center }) {
                g.DrawString("ImageMan - unlicensed", font, Brushes.Black, new RectangleF(0, 0, image.Width, image.Height), format);
                g.Flush();
                image.Replace(image.Rebuild(ImImage.GetArgb(canvas), image.Width, image.Height));
            }
        }
    }
}
