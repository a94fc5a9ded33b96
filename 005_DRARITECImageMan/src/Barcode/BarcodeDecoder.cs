using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRARITEC.ImageMan.Barcode
{
    public class ResultPoint
    {
        public float X { get; internal set; }
        public float Y { get; internal set; }
    }

    public class Result
    {
        public string Text { get; internal set; }
        public BarcodeFormat BarcodeFormat { get; internal set; }
        public ResultPoint[] ResultPoints { get; internal set; }
    }

    // Reads one barcode of the given formats from an image (ZXing); throws when none is found
    public class BarcodeDecoder
    {
        private ZXing.BarcodeReader _reader;

        public BarcodeDecoder()
        {
            Reset();
        }

        public void Reset()
        {
            _reader = new ZXing.BarcodeReader();
            _reader.Options.TryHarder = true;
        }

        public Result Decode(ImImage image, List<BarcodeFormat> formats)
        {
            List<ZXing.BarcodeFormat> possible = new List<ZXing.BarcodeFormat>();
            foreach (BarcodeFormat f in formats)
            {
                ZXing.BarcodeFormat? z = Formats.ToZXing(f);
                if (z.HasValue && !possible.Contains(z.Value))
                    possible.Add(z.Value);
            }
            if (0 == possible.Count)
                throw new NotSupportedException("None of the formats can be read.");
            _reader.Options.PossibleFormats = possible;
            _reader.Options.UseCode39ExtendedMode = formats.Contains(BarcodeFormat.Code39Extended) || formats.Contains(BarcodeFormat.CODE_39_Extended);
            ZXing.Result found;
            using (Bitmap bitmap = image.GetBitmapImage())
            {
                found = _reader.Decode(bitmap);
            }
            if (null == found)
                throw new InvalidOperationException("No barcode found.");

            // Reported under the first asked format that the symbology stands for
            BarcodeFormat format = formats.Find(f => Formats.ToZXing(f) == found.BarcodeFormat);
            if (ZXing.BarcodeFormat.UPC_EAN_EXTENSION == found.BarcodeFormat)
                format = 2 == found.Text.Length ? BarcodeFormat.UPCSupplemental2Digit : BarcodeFormat.UPCSupplemental5Digit;
            List<ResultPoint> points = new List<ResultPoint>();
            foreach (ZXing.ResultPoint p in found.ResultPoints)
                points.Add(new ResultPoint { X = p.X, Y = p.Y });
            return new Result { Text = found.Text, BarcodeFormat = format, ResultPoints = points.ToArray() };
        }
    }
}
