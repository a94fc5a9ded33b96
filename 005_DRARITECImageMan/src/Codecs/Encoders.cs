using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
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

    // TIFF through LibTiff.Net (libgdiplus writes neither compressed, 1 bit nor multipage TIFF): one directory per
    // page; 1 bit pages (and every page under CCITT, made 1 bit first) as black and white, gray palettes as 8 bit gray,
    // the rest as 24 bit RGB. NotSet writes LZW; Zlib and Flate write Deflate. FillOrder NotSetOrder2 writes the bits
    // least significant first, the others most significant first.
    public class TifEncoder : ImEncoder
    {
        public TifCompression Compression { get; set; } = TifCompression.NotSet;
        public TifFillOrder FillOrder { get; set; }

        internal override void Encode(IList<ImImage> pages, string path)
        {
            Compression compression = GetCompression();
            bool ccitt = BitMiracle.LibTiff.Classic.Compression.CCITTRLE == compression || BitMiracle.LibTiff.Classic.Compression.CCITTFAX3 == compression || BitMiracle.LibTiff.Classic.Compression.CCITTFAX4 == compression;
            using (Tiff tif = Tiff.Open(path, "w"))
            {
                for (int page = 0; page < pages.Count; page++)
                {
                    ImImage image = pages[page];
                    int w = image.Width, h = image.Height;
                    bool bw = ccitt || 1 == image.BitDepth;
                    int[] argb = ccitt && 1 != image.BitDepth ? ImImage.GetArgb(ImageProcessor.CopyToBpp(image.Bitmap, 1)) : image.GetArgb();
                    bool gray = !bw && ImImage.IsIndexed(image.Bitmap.PixelFormat) && image.Bitmap.Palette.Entries.All(c => c.R == c.G && c.G == c.B);
                    int samples = bw || gray ? 1 : 3;
                    tif.SetField(TiffTag.IMAGEWIDTH, w);
                    tif.SetField(TiffTag.IMAGELENGTH, h);
                    tif.SetField(TiffTag.BITSPERSAMPLE, bw ? 1 : 8);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, samples);
                    tif.SetField(TiffTag.PHOTOMETRIC, bw ? Photometric.MINISWHITE : gray ? Photometric.MINISBLACK : Photometric.RGB);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(TiffTag.COMPRESSION, (!bw && ccitt) || (bw && BitMiracle.LibTiff.Classic.Compression.JPEG == compression) ? BitMiracle.LibTiff.Classic.Compression.LZW : compression);
                    tif.SetField(TiffTag.FILLORDER, TifFillOrder.NotSetOrder2 == FillOrder ? BitMiracle.LibTiff.Classic.FillOrder.LSB2MSB : BitMiracle.LibTiff.Classic.FillOrder.MSB2LSB);
                    tif.SetField(TiffTag.ROWSPERSTRIP, h);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tif.SetField(TiffTag.XRESOLUTION, image.DpiX);
                    tif.SetField(TiffTag.YRESOLUTION, image.DpiY);
                    if (pages.Count > 1)
                    {
                        tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                        tif.SetField(TiffTag.PAGENUMBER, page, pages.Count);
                    }
                    byte[] row = new byte[bw ? (w + 7) / 8 : w * samples];
                    for (int y = 0; y < h; y++)
                    {
                        Array.Clear(row, 0, row.Length);
                        for (int x = 0; x < w; x++)
                        {
                            int pixel = argb[y * w + x];
                            if (bw)
                            {
                                if (ImImage.Luminance(pixel) < 128)
                                    row[x >> 3] |= (byte)(0x80 >> (x & 7));
                            }
                            else if (gray)
                                row[x] = (byte)ImImage.Luminance(pixel);
                            else
                            {
                                row[x * 3] = (byte)(pixel >> 16);
                                row[x * 3 + 1] = (byte)(pixel >> 8);
                                row[x * 3 + 2] = (byte)pixel;
                            }
                        }
                        tif.WriteScanline(row, y);
                    }
                    tif.WriteDirectory();
                }
            }
        }

        private Compression GetCompression()
        {
            switch (Compression)
            {
                case TifCompression.None: return BitMiracle.LibTiff.Classic.Compression.NONE;
                case TifCompression.CCITTRLE: return BitMiracle.LibTiff.Classic.Compression.CCITTRLE;
                case TifCompression.CCITT3: return BitMiracle.LibTiff.Classic.Compression.CCITTFAX3;
                case TifCompression.CCITT4: return BitMiracle.LibTiff.Classic.Compression.CCITTFAX4;
                case TifCompression.JPEG: return BitMiracle.LibTiff.Classic.Compression.JPEG;
                case TifCompression.PackBits: return BitMiracle.LibTiff.Classic.Compression.PACKBITS;
                case TifCompression.Zlib:
                case TifCompression.Flate: return BitMiracle.LibTiff.Classic.Compression.ADOBE_DEFLATE;
            }
            return BitMiracle.LibTiff.Classic.Compression.LZW;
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
