/*
 * Crops an image to the rectangle Analyze.GetBorders reports. When nothing is trimmed it returns a
 * clone; otherwise it returns CropCommand's result. Only that cropped result is watermarked, and
 * only when the license check fails.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace DRARITEC.ImageMan.Commands
{
    public class CropBorderCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;

        public virtual bool NewImage {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        //
        // Methods
        //
        public virtual ImImage Process(ImImage image)
        {
            ImImage img;
            Rectangle bordersRect;

            Rectangle rect1 = new Rectangle(0, 0, image.Width, image.Height);
            Rectangle rect = rect1;
            bordersRect = Analyze.GetBorders(image);
            // A full-image rectangle means no border: the clone is returned and the watermark step
            // is skipped.
            if (bordersRect == rect) {
               return image.Clone();
            }
            else {
                img = new CropCommand(bordersRect).Process(image);            
                if (!DRARITEC.Licensing.DRARITECLicenseProvider.IsLicensed(image.GetType(), image, DRARITEC.Licensing.ImageManProductOptions.ImageManOCR))
                    Watermark.WatermarkImage(img);
                return img;
            }
        }
    }//Class end
}
