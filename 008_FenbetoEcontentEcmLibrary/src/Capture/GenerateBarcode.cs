/*
 * Renders QR, Code 39 and Code 128 barcodes as images through the DRARITEC ImageMan encoder. The
 * constructor sets registration keys on the library's license provider and on a TWAIN control
 * before any encoding runs. Each method builds a fresh encoder with a transparent background.
 * QRCode then crops the margin through RemoveWhiteSpaceFromQRCode, while the two linear formats
 * first strip characters outside their allowed set. A local ErrorCorrectionLevel enum is
 * translated to the library's enum by name.
 */
using System;
using System.Drawing;
using System.Text;
using DRARITEC.ImageMan.Barcode;
using DRARITEC.ImageMan.Barcode.QRCode.Decoder;
namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public class GenerateBarcode
    {   
        public GenerateBarcode()
        {
            DRARITEC.Licensing.DRARITECLicenseProvider.RegistrationKey = "YOUR-IMAGEMAN-REGISTRATION-KEY";
            DRARITEC.ImageMan.Twain.TwainControl objmain = new DRARITEC.ImageMan.Twain.TwainControl();
            objmain.RegistrationKey = "YOUR-TWAIN-REGISTRATION-KEY";
        }

        /// <summary>
        /// Width and height are passed to the encoder, but the result is cropped afterwards, so the
        /// returned image is usually smaller than requested.
        /// </summary>
        public Image QRCode(string content, int width, int height, ErrorCorrectionLevel correctionLevel)
        {
            var encoder = new BarcodeEncoder();
            encoder.BackColor = Color.Transparent;
            encoder.BarcodeFormat = DRARITEC.ImageMan.Barcode.BarcodeFormat.QR;
            encoder.Content = content;
            encoder.ErrorCorrectionLevel = getErrorCorrectionLevel(correctionLevel);
            encoder.Height = height;
            encoder.Width = width;
            var iImage = encoder.GenerateBarcode().GetBitmapImage();
            return RemoveWhiteSpaceFromQRCode(iImage, width, height);
        }

        /// <summary>
        /// Crops the QR image to a square that starts at the first black pixel and ends at the
        /// bottom edge of the dark modules. It assumes equal top and left margins and a square
        /// code.
        /// </summary>
        private Image RemoveWhiteSpaceFromQRCode(Bitmap sample, int width, int height)
        {
            int rectX = 0;
            int rectWidth = 0;
                      
            rectX = 0;

            // Walks down the diagonal until the first pixel that is exactly black, which gives
            // both the left and top margin. If no black pixel turns up in the first half, rectX
            // stays 0.
            for (int i = 0; i < sample.Width / 2; i++)
            {
                Color c = sample.GetPixel(i, i);
                if (c.ToArgb() == Color.Black.ToArgb())
                {
                    rectX = i;
                    break;
                }   
            }

            rectWidth = sample.Height;
            // Scans column rectX upward from the bottom; the lowest black pixel marks where the
            // code ends. If none is found in the lower half, the crop keeps the full height.
            for (int i = sample.Height - 1; i > sample.Height / 2 ; i--)
            {
                Color c = sample.GetPixel(rectX, i);
                if (c.ToArgb() == Color.Black.ToArgb())
                {
                    rectWidth = (i - rectX) + 1;
                    break;
                }   
            }
                          
            // For example, a 200px image with a 10px margin finds black at (10,10) and at row 189.
            // That gives a width of 189-10+1 = 180 and a crop of Rectangle(10,10,180,180).
            return (Image) sample.Clone(new Rectangle(rectX, rectX, rectWidth, rectWidth), sample.PixelFormat);
        }

        /// <summary>
        /// Translates by member name, so the local enum's numeric values play no part here. Any
        /// value outside the four names falls back to H.
        /// </summary>
        private DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel getErrorCorrectionLevel(ErrorCorrectionLevel
            correctionLevel)
        {
            switch (correctionLevel)
            {
                case ErrorCorrectionLevel.H:
                    return DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel.H;
                case ErrorCorrectionLevel.L:
                    return DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel.L;
                case ErrorCorrectionLevel.M:
                    return DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel.M;
                case ErrorCorrectionLevel.Q:
                    return DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel.Q;
                default:
                    return DRARITEC.ImageMan.Barcode.QRCode.Decoder.ErrorCorrectionLevel.H;
            }
        }

        public Image Code39(string content, int width, int height)
        {
            var encoder = new BarcodeEncoder();
            encoder.BackColor = Color.Transparent;
            encoder.BarcodeFormat = DRARITEC.ImageMan.Barcode.BarcodeFormat.CODE_39_Extended;
            // Removes everything except uppercase letters, digits and $ . % / + -. For example,
            // "ab-12 X" becomes "-12X", since lowercase letters and spaces are dropped.
            var pattern = "[^A-Z0-9$.%/+-]";
            content = System.Text.RegularExpressions.Regex.Replace(content, pattern, string.Empty);
            // The asterisks are the Code 39 start and stop characters, added after filtering so
            // they are never stripped.
            encoder.Content = "*" + content + "*";
            encoder.Height = height;
            encoder.Width = width;
            return encoder.GenerateBarcode().GetBitmapImage();
        }

        public Image Code128(string content, int width, int height)
        {
            var encoder = new BarcodeEncoder();
            encoder.BackColor = Color.Transparent;
            encoder.BarcodeFormat = DRARITEC.ImageMan.Barcode.BarcodeFormat.CODE_128;
            // Keeps letters, digits and the listed punctuation, including backslash, brackets,
            // hyphen and pipe. Spaces, #, &, ^, ~ and ` are removed, so "A B#1" becomes "AB1".
            var pattern = "[^a-zA-Z0-9'\"!@$%*()_=+{}<>,.:;?/\\\\\\[\\]\\-|]";
            content = System.Text.RegularExpressions.Regex.Replace(content, pattern, string.Empty);
            encoder.Content = content;
            encoder.Height = height;
            encoder.Width = width;
            return encoder.GenerateBarcode().GetBitmapImage();
        }
    }
}
/// <summary>
/// getErrorCorrectionLevel maps these members by name, so the library never sees their numeric
/// values.
/// </summary>
public enum ErrorCorrectionLevel
{
    L = 1,
    M = 0,
    Q = 3,
    H = 2
}
