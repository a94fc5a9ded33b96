// Stands in for Aspose.BarCode.Generation as 011 calls it (PdfAsposeCoverCreator, PdfAsposeXmlConverter):
// BarcodeGenerator for QR, Code 39 and Code 128 with module size, bar height and padding in pixels.
// ZXing.Net encodes the symbol; System.Drawing draws it.
using System;
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace Aspose.BarCode.Generation
{
    public enum EncodeTypes { QR, Code39Standard, Code128 }

    public enum CodeLocation { Below, Above, None }

    public enum AutoSizeMode { None, Nearest, Interpolation }

    public class Unit
    {
        public float Pixels { get; set; }

        internal Unit(float pixels) { Pixels = pixels; }
    }

    public class Padding
    {
        public Unit Left { get; } = new Unit(5);
        public Unit Top { get; } = new Unit(5);
        public Unit Right { get; } = new Unit(5);
        public Unit Bottom { get; } = new Unit(5);
    }

    public class CodetextParameters
    {
        public CodeLocation Location { get; set; } = CodeLocation.Below;
    }

    public class BarcodeParameters
    {
        public CodetextParameters CodeTextParameters { get; } = new CodetextParameters();
        public Unit XDimension { get; } = new Unit(4);
        public Unit BarHeight { get; } = new Unit(40);
        public Padding Padding { get; } = new Padding();
    }

    public class BaseGenerationParameters
    {
        public AutoSizeMode AutoSizeMode { get; set; }
        public BarcodeParameters Barcode { get; } = new BarcodeParameters();
    }

    public class BarcodeGenerator : IDisposable
    {
        private readonly EncodeTypes _type;
        private readonly string _text;

        public BarcodeGenerator(EncodeTypes type, string codeText)
        {
            _type = type;
            _text = codeText;
        }

        public BaseGenerationParameters Parameters { get; } = new BaseGenerationParameters();

        /// <summary>Draws the symbol: black modules of XDimension pixels, 1D bars BarHeight high, inside the padding.</summary>
        public Bitmap GenerateBarCodeImage()
        {
            var format = _type == EncodeTypes.QR ? BarcodeFormat.QR_CODE
                : _type == EncodeTypes.Code39Standard ? BarcodeFormat.CODE_39 : BarcodeFormat.CODE_128;
            var matrix = new MultiFormatWriter().encode(_text, format, 0, 0,
                new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 } });
            var p = Parameters.Barcode;
            var x = Math.Max(1, (int)Math.Round(p.XDimension.Pixels));
            var oneD = format != BarcodeFormat.QR_CODE;
            var symbolHeight = oneD ? (int)p.BarHeight.Pixels : matrix.Height * x;
            var left = (int)p.Padding.Left.Pixels;
            var top = (int)p.Padding.Top.Pixels;
            var bitmap = new Bitmap(left + matrix.Width * x + (int)p.Padding.Right.Pixels, top + symbolHeight + (int)p.Padding.Bottom.Pixels);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (var row = 0; row < (oneD ? 1 : matrix.Height); row++)
                    for (var col = 0; col < matrix.Width; col++)
                        if (matrix[col, row])
                            graphics.FillRectangle(Brushes.Black, left + col * x, top + row * x, x, oneD ? symbolHeight : x);
            }
            return bitmap;
        }

        public void Dispose() { }
    }
}
