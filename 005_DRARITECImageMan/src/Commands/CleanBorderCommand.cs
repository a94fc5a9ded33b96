/*
 * Whitens everything outside the content rectangle found by Analyze.GetBorders, editing the given
 * image and returning that same object. When the found rectangle is the whole image, the image
 * comes back untouched. Otherwise up to four non-overlapping strips are filled with white through
 * a fresh BlotCommand each. After that a watermark is applied when the license check for the
 * image's type fails.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using DRARITEC.Licensing;

namespace DRARITEC.ImageMan.Commands
{
    public class CleanBorderCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private bool _cleaned;

        /// <summary>
        /// Matches Process, which hands back the same image object it receives on both paths.
        /// </summary>
        public virtual bool NewImage {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return false; }
        }
        public bool Cleaned {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _cleaned; }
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
            Rectangle unscannedRect;
            BlotCommand blotCommand;
            int num;
            Rectangle rectangle2;
            int num2;
            Rectangle rectangle3;
            Color color;

            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            rectangle2 = rect;
            unscannedRect = Analyze.GetBorders(image);
            Rectangle rect1 = unscannedRect;
            // No border was found, so the method returns before any blot or watermark.
            if (unscannedRect == rectangle2) {
                return image;
            }
            else {
                int i = 0;
                do {
                    blotCommand = new BlotCommand();
                    rectangle3 = new Rectangle();
                    color = Color.White;
                    blotCommand.BlotColor = color;
                    // Strip layout, for a 1000 x 800 image with content (50, 40, 900, 700): left
                    // (0, 0, 50, 800), top (50, 0, 950, 40), right (950, 40, 50, 760), bottom (50,
                    // 740, 900, 60). Together they cover the outside of the content exactly once.
                    switch (i) {
                        case 0:
                            Rectangle rect6 = new Rectangle(0, 0, rect1.Left, image.Height);
                            rectangle3 = rect6;
                            break;
                        case 1:
                            Rectangle rect5 = new Rectangle(rect1.Left, 0, image.Width - rect1.Left, rect1.Top);
                            rectangle3 = rect5;
                            break;
                        case 2:
                            num = image.Width - rect1.Left;
                            Rectangle rect4 = new Rectangle(rect1.Left + rect1.Width, rect1.Top, num - rect1.Width, image.Height - rect1.Top);
                            rectangle3 = rect4;
                            break;
                        default:
                            num2 = image.Height - rect1.Top;
                            Rectangle rect3 = new Rectangle(rect1.Left, rect1.Top + rect1.Height, rect1.Width, num2 - rect1.Height);
                            rectangle3 = rect3;
                            break;
                    }
                    // Strips with no width or height are skipped, for example the left strip when
                    // the content starts at x = 0.
                    if ((rectangle2 != rectangle3) && (rectangle3.Width > 0) && (rectangle3.Height > 0))
                    {
                        blotCommand.SourceArea = rectangle3;                         
                        blotCommand.Process(image);
                    }
                    i = i + 1;
                } while (i < 4);
                if (!DRARITEC.Licensing.DRARITECLicenseProvider.IsLicensed(image.GetType(), image, DRARITEC.Licensing.ImageManProductOptions.ImageManOCR))
                    Watermark.WatermarkImage(image);
                return image;
            }
        }
    }
}
