using System;
using System.Drawing;
using DRARITEC.ImageMan.Barcode.QRCode.Decoder;

namespace DRARITEC.ImageMan.Barcode
{
    // Draws a barcode of the given format and content (ZXing)
    public class BarcodeEncoder
    {
        public Color BackColor { get; set; } = Color.White;
        public BarcodeFormat BarcodeFormat { get; set; } = BarcodeFormat.QRCode;
        public string Content { get; set; }
        public ErrorCorrectionLevel ErrorCorrectionLevel { get; set; } = ErrorCorrectionLevel.M;
        public int Width { get; set; } = 200;
        public int Height { get; set; } = 200;

        public ImImage GenerateBarcode()
        {
            ZXing.BarcodeFormat? format = Formats.ToZXing(BarcodeFormat);
            if (!format.HasValue)
                throw new NotSupportedException(BarcodeFormat + " cannot be generated.");
            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
            writer.Format = format.Value;
            writer.Renderer = new ZXing.Rendering.BitmapRenderer { Background = BackColor, Foreground = Color.Black };
            writer.Options.Width = Width;
            writer.Options.Height = Height;
            if (ZXing.BarcodeFormat.QR_CODE == format.Value)
                writer.Options.Hints[ZXing.EncodeHintType.ERROR_CORRECTION] = new[] { ZXing.QrCode.Internal.ErrorCorrectionLevel.L, ZXing.QrCode.Internal.ErrorCorrectionLevel.M,
                    ZXing.QrCode.Internal.ErrorCorrectionLevel.Q, ZXing.QrCode.Internal.ErrorCorrectionLevel.H }[(int)ErrorCorrectionLevel];
            // Code 39's start/stop asterisks are the symbol's own, not data
            return new ImImage(writer.Write(ZXing.BarcodeFormat.CODE_39 == format.Value ? Content.Trim('*') : Content), true);
        }
    }
}
