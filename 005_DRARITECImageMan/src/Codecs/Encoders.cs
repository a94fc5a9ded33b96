using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DRARITEC.ImageMan.Commands;

namespace DRARITEC.ImageMan.Codecs
{
    public enum TifCompression
    {
        NotSet,
        None,
        CCITTRLE,
        CCITT3,
        CCITT4,
        LZW,
        JPEG,
        Zlib,
        PackBits,
        Flate
    }

    public enum TifFillOrder
    {
        NotSetOrder,
        NotSetOrder1,
        NotSetOrder2
    }

    public enum JpgColorSpace
    {
        YCbCr,
        Rgb,
        Ycck,
        Cmyk,
        Grayscale,
        YCC
    }

    public enum PdfCompression
    {
        AutodetectItelligent,
        CCITT4,
        Deflate,
        FlateDecode,
        JBig2,
        JPEG2000,
        RunLenghtEncoding,
        JpegLossy
    }

    // Writes a set of pages to a file
    public abstract class ImEncoder
    {
        internal abstract void Encode(IList<ImImage> pages, string path);

        internal static ImageCodecInfo Codec(ImageFormat format)
        {
            return ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == format.Guid);
        }
    }

    // TIFF through System.Drawing. Its encoder writes none, LZW, CCITT RLE, CCITT3 and CCITT4 (these two on 1 bit
    // pages: other pages are made 1 bit first); PackBits, Zlib, Flate and JPEG are written as LZW (lossless).
    // The fill order is always 1 (most significant bit first).
    public class TifEncoder : ImEncoder
    {
        public TifCompression Compression { get; set; } = TifCompression.NotSet;
        public TifFillOrder FillOrder { get; set; }

        internal override void Encode(IList<ImImage> pages, string path)
        {
            List<EncoderParameter> parameters = new List<EncoderParameter>();
            EncoderValue? value = GetCompression();
            if (value.HasValue)
                parameters.Add(new EncoderParameter(Encoder.Compression, (long)value.Value));
            bool ccitt = EncoderValue.CompressionCCITT3 == value || EncoderValue.CompressionCCITT4 == value;
            List<Bitmap> bitmaps = pages.Select(p => ccitt && 1 != p.BitDepth ? ImageProcessor.CopyToBpp(p.Bitmap, 1) : p.GetBitmapImage()).ToList();
            try
            {
                ImageCodecInfo codec = Codec(ImageFormat.Tiff);
                if (1 == bitmaps.Count)
                {
                    bitmaps[0].Save(path, codec, Parameters(parameters, null));
                    return;
                }
                bitmaps[0].Save(path, codec, Parameters(parameters, EncoderValue.MultiFrame));
                for (int i = 1; i < bitmaps.Count; i++)
                    bitmaps[0].SaveAdd(bitmaps[i], Parameters(parameters, EncoderValue.FrameDimensionPage));
                bitmaps[0].SaveAdd(Parameters(new List<EncoderParameter>(), EncoderValue.Flush));
            }
            finally
            {
                bitmaps.ForEach(b => b.Dispose());
            }
        }

        private EncoderValue? GetCompression()
        {
            switch (Compression)
            {
                case TifCompression.NotSet: return null;
                case TifCompression.None: return EncoderValue.CompressionNone;
                case TifCompression.CCITTRLE: return EncoderValue.CompressionRle;
                case TifCompression.CCITT3: return EncoderValue.CompressionCCITT3;
                case TifCompression.CCITT4: return EncoderValue.CompressionCCITT4;
            }
            return EncoderValue.CompressionLZW;
        }

        private static EncoderParameters Parameters(List<EncoderParameter> list, EncoderValue? saveFlag)
        {
            List<EncoderParameter> all = new List<EncoderParameter>(list);
            if (saveFlag.HasValue)
                all.Add(new EncoderParameter(Encoder.SaveFlag, (long)saveFlag.Value));
            EncoderParameters parameters = new EncoderParameters(all.Count);
            for (int i = 0; i < all.Count; i++)
                parameters.Param[i] = all[i];
            return parameters;
        }
    }

    // JPEG of the first page: LossyQuality 0-100; Smoothing 0-100 blends each pixel with its 3x3 mean first
    public class JpgEncoder : ImEncoder
    {
        public int Smoothing { get; set; }
        public int LossyQuality { get; set; } = 75;

        internal override void Encode(IList<ImImage> pages, string path)
        {
            using (Stream stream = File.Create(path))
                Write(pages[0], stream, LossyQuality, Smoothing);
        }

        internal static void Write(ImImage page, Stream stream, int quality, int smoothing)
        {
            int w = page.Width, h = page.Height;
            int[] argb = page.GetArgb();
            if (smoothing > 0)
            {
                FilterCommand mean = new FilterCommand();
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 3; x++)
                        mean.SetKernelFilter(x, y, 1);
                using (ImImage blurred = mean.Process(page))
                {
                    int[] b = blurred.GetArgb();
                    for (int i = 0; i < argb.Length; i++)
                    {
                        Color o = Color.FromArgb(argb[i]), m = Color.FromArgb(b[i]);
                        argb[i] = Color.FromArgb(Blend(o.R, m.R, smoothing), Blend(o.G, m.G, smoothing), Blend(o.B, m.B, smoothing)).ToArgb();
                    }
                }
            }
            using (Bitmap bitmap = ImImage.Build(argb, w, h, PixelFormat.Format24bppRgb, null, page.DpiX, page.DpiY))
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                bitmap.Save(stream, Codec(ImageFormat.Jpeg), parameters);
            }
        }

        private static int Blend(int original, int mean, int smoothing)
        {
            return (original * (100 - smoothing) + mean * smoothing) / 100;
        }
    }

    // PDF (PDFsharp), one page per image at the image's size and resolution. JpegLossy stores JPEG at
    // JpegLossyQuality; every other compression stores the pixels losslessly (Flate).
    public class PdfEncoder : ImEncoder
    {
        public PdfCompression Compression { get; set; } = PdfCompression.FlateDecode;
        public int JpegLossyQuality { get; set; } = 75;

        internal override void Encode(IList<ImImage> pages, string path)
        {
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (ImImage page in pages)
                {
                    MemoryStream stream = new MemoryStream();
                    if (PdfCompression.JpegLossy == Compression)
                        JpgEncoder.Write(page, stream, JpegLossyQuality, 0);
                    else
                        using (Bitmap bitmap = page.GetBitmapImage())
                            bitmap.Save(stream, ImageFormat.Png);
                    stream.Position = 0;
                    PdfSharp.Pdf.PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = PdfSharp.Drawing.XUnit.FromPoint(page.Width * 72.0 / page.DpiX);
                    pdfPage.Height = PdfSharp.Drawing.XUnit.FromPoint(page.Height * 72.0 / page.DpiY);
                    using (PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(pdfPage))
                    using (PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromStream(stream))
                        gfx.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                }
                document.Save(path);
            }
        }
    }
}
