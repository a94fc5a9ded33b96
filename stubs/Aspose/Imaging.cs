// Stands in for Aspose.Imaging as TiffAsposeFileConverter calls it: Image.Load, RasterImage (Save as TIFF,
// BinarizeOtsu, Grayscale), TiffImage frames (Frames, AddFrame, CopyFrame, Save) and TiffOptions (expected
// format, compression, resolution, Artist/Copyright/ImageDescription/Software tags). Pictures are read with
// System.Drawing; TIFF files (multipage, CCITT G3/G4/RLE, LZW) are written with LibTiff.Net, as libgdiplus can't.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Aspose.Imaging.FileFormats.Tiff;
using Aspose.Imaging.FileFormats.Tiff.Enums;
using Aspose.Imaging.ImageOptions;
using BitMiracle.LibTiff.Classic;

namespace Aspose.Imaging
{
    public abstract class Image : IDisposable
    {
        public static Image Load(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                var image = Load(stream);
                image.SourcePath = filePath;
                return image;
            }
        }

        public static Image Load(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var head = bytes.ToArray().Take(4).ToArray();
            var tiff = head.Length == 4 && (head[0] == 'I' && head[1] == 'I' && head[2] == 42 || head[0] == 'M' && head[1] == 'M' && head[3] == 42);
            var frames = new List<Bitmap>();
            bytes.Position = 0;
            using (var source = new Bitmap(bytes))
            {
                var count = tiff ? source.GetFrameCount(FrameDimension.Page) : 1;
                for (var i = 0; i < count; i++)
                {
                    if (tiff) source.SelectActiveFrame(FrameDimension.Page, i);
                    var frame = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
                    using (var graphics = Graphics.FromImage(frame))
                        graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height));
                    frames.Add(frame);
                }
            }
            return tiff ? new TiffImage(frames.Select(f => new TiffFrame(f))) : new RasterImage(frames);
        }

        internal string SourcePath;

        public abstract void Save(string filePath, TiffOptions options);

        public abstract void Dispose();
    }

    public class RasterImage : Image
    {
        internal List<Bitmap> Bitmaps;

        internal RasterImage(IEnumerable<Bitmap> bitmaps) { Bitmaps = bitmaps.ToList(); }

        public override void Save(string filePath, TiffOptions options) => TiffWriter.Write(Bitmaps, filePath, options);

        /// <summary>Black and white at the Otsu threshold of each frame's gray levels.</summary>
        public void BinarizeOtsu()
        {
            foreach (var bitmap in Bitmaps)
                EditPixels(bitmap, gray =>
                {
                    var histogram = new int[256];
                    foreach (var g in gray) histogram[g]++;
                    var threshold = OtsuThreshold(histogram, gray.Length);
                    return gray.Select(g => g > threshold ? (byte)255 : (byte)0).ToArray();
                });
        }

        public void Grayscale()
        {
            foreach (var bitmap in Bitmaps) EditPixels(bitmap, gray => gray);
        }

        public override void Dispose()
        {
            foreach (var bitmap in Bitmaps) bitmap.Dispose();
        }

        internal static int OtsuThreshold(int[] histogram, int total)
        {
            double sum = 0, sumBack = 0, best = -1;
            for (var i = 0; i < 256; i++) sum += i * (double)histogram[i];
            int back = 0, threshold = 0;
            for (var t = 0; t < 256; t++)
            {
                back += histogram[t];
                if (back == 0) continue;
                var front = total - back;
                if (front == 0) break;
                sumBack += t * (double)histogram[t];
                var meanBack = sumBack / back;
                var meanFront = (sum - sumBack) / front;
                var between = (double)back * front * (meanBack - meanFront) * (meanBack - meanFront);
                if (between > best) { best = between; threshold = t; }
            }
            return threshold;
        }

        /// <summary>Hands the frame's gray levels (BT.601) to edit and writes back what it returns as gray pixels.</summary>
        private static void EditPixels(Bitmap bitmap, Func<byte[], byte[]> edit)
        {
            var pixels = TiffWriter.ReadArgb(bitmap);
            var gray = new byte[pixels.Length / 4];
            for (var i = 0; i < gray.Length; i++)
                gray[i] = (byte)((pixels[i * 4 + 2] * 299 + pixels[i * 4 + 1] * 587 + pixels[i * 4] * 114) / 1000);
            gray = edit(gray);
            for (var i = 0; i < gray.Length; i++)
                pixels[i * 4] = pixels[i * 4 + 1] = pixels[i * 4 + 2] = gray[i];
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bitmap.UnlockBits(data);
        }
    }

    public class ResolutionSetting
    {
        public ResolutionSetting(double horizontalResolution, double verticalResolution)
        {
            HorizontalResolution = horizontalResolution;
            VerticalResolution = verticalResolution;
        }

        internal double HorizontalResolution;
        internal double VerticalResolution;
    }

    internal static class TiffWriter
    {
        internal static byte[] ReadArgb(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new byte[bitmap.Width * bitmap.Height * 4];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bitmap.UnlockBits(data);
            return pixels;
        }

        /// <summary>Writes the frames as the pages of one TIFF file, in the options' format.</summary>
        internal static void Write(IList<Bitmap> frames, string filePath, TiffOptions options)
        {
            var bw = options.BitsPerPixel == 1;
            var samples = bw ? 1 : options.BitsPerPixel / 8;
            using (var tif = Tiff.Open(filePath, "w"))
            {
                if (tif == null) throw new IOException("Cannot write " + filePath);
                for (var page = 0; page < frames.Count; page++)
                {
                    var frame = frames[page];
                    int width = frame.Width, height = frame.Height;
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    tif.SetField(TiffTag.BITSPERSAMPLE, bw ? 1 : 8);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, samples);
                    tif.SetField(TiffTag.PHOTOMETRIC, bw ? Photometric.MINISWHITE : Photometric.RGB);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    if (samples == 4) tif.SetField(TiffTag.EXTRASAMPLES, 1, new short[] { (short)ExtraSample.UNASSALPHA });
                    tif.SetField(TiffTag.COMPRESSION, CompressionOf(options.Compression));
                    tif.SetField(TiffTag.ROWSPERSTRIP, height);
                    tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tif.SetField(TiffTag.PAGENUMBER, page, frames.Count);
                    var dpi = options.ResolutionSettings ?? new ResolutionSetting(frame.HorizontalResolution, frame.VerticalResolution);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tif.SetField(TiffTag.XRESOLUTION, dpi.HorizontalResolution);
                    tif.SetField(TiffTag.YRESOLUTION, dpi.VerticalResolution);
                    foreach (var tag in new[] { (TiffTag.ARTIST, options.Artist), (TiffTag.COPYRIGHT, options.Copyright),
                                 (TiffTag.IMAGEDESCRIPTION, options.ImageDescription), (TiffTag.SOFTWARE, options.SoftwareType) })
                        if (!string.IsNullOrEmpty(tag.Item2)) tif.SetField(tag.Item1, tag.Item2);

                    var pixels = ReadArgb(frame);
                    var row = new byte[bw ? (width + 7) / 8 : width * samples];
                    for (var y = 0; y < height; y++)
                    {
                        Array.Clear(row, 0, row.Length);
                        for (var x = 0; x < width; x++)
                        {
                            var i = (y * width + x) * 4;
                            if (bw)
                            {
                                if (pixels[i + 2] * 299 + pixels[i + 1] * 587 + pixels[i] * 114 < 128000) row[x / 8] |= (byte)(0x80 >> (x % 8));
                            }
                            else
                            {
                                row[x * samples] = pixels[i + 2];
                                row[x * samples + 1] = pixels[i + 1];
                                row[x * samples + 2] = pixels[i];
                                if (samples == 4) row[x * 4 + 3] = pixels[i + 3];
                            }
                        }
                        tif.WriteScanline(row, y);
                    }
                    tif.WriteDirectory();
                }
            }
        }

        private static BitMiracle.LibTiff.Classic.Compression CompressionOf(TiffCompressions compression)
        {
            switch (compression)
            {
                case TiffCompressions.CcittFax4: return BitMiracle.LibTiff.Classic.Compression.CCITTFAX4;
                case TiffCompressions.CcittFax3: return BitMiracle.LibTiff.Classic.Compression.CCITTFAX3;
                case TiffCompressions.CcittRle: return BitMiracle.LibTiff.Classic.Compression.CCITTRLE;
                case TiffCompressions.Lzw: return BitMiracle.LibTiff.Classic.Compression.LZW;
                default: return BitMiracle.LibTiff.Classic.Compression.NONE;
            }
        }
    }
}

namespace Aspose.Imaging.FileFormats.Tiff
{
    public class TiffFrame
    {
        internal Bitmap Bitmap;

        internal TiffFrame(Bitmap bitmap) { Bitmap = bitmap; }

        public static TiffFrame CopyFrame(TiffFrame tiffFrame) => new TiffFrame(new Bitmap(tiffFrame.Bitmap));
    }

    public class TiffImage : RasterImage
    {
        private readonly List<TiffFrame> _frames;

        internal TiffImage(IEnumerable<TiffFrame> frames) : base(new Bitmap[0])
        {
            _frames = frames.ToList();
            Bitmaps = _frames.Select(f => f.Bitmap).ToList();
        }

        public TiffFrame[] Frames => _frames.ToArray();

        public void AddFrame(TiffFrame frame)
        {
            _frames.Add(frame);
            Bitmaps.Add(frame.Bitmap);
        }

        /// <summary>Writes the frames back to the file the image was loaded from.</summary>
        public void Save() => Save(SourcePath, new TiffOptions(TiffExpectedFormat.TiffNoCompressionRgba));
    }
}

namespace Aspose.Imaging.FileFormats.Tiff.Enums
{
    public enum TiffExpectedFormat
    {
        TiffNoCompressionRgba, TiffNoCompressionRgb, TiffNoCompressionBw, TiffLzwRgb, TiffLzwBw,
        TiffCcittFax3, TiffCcittFax4, TiffCcitRle
    }

    public enum TiffCompressions { None, CcittRle, CcittFax3, CcittFax4, Lzw }
}

namespace Aspose.Imaging.ImageOptions
{
    public class TiffOptions
    {
        public TiffOptions(TiffExpectedFormat expectedFormat)
        {
            switch (expectedFormat)
            {
                case TiffExpectedFormat.TiffNoCompressionRgba: BitsPerPixel = 32; break;
                case TiffExpectedFormat.TiffNoCompressionRgb: BitsPerPixel = 24; break;
                case TiffExpectedFormat.TiffLzwRgb: BitsPerPixel = 24; Compression = TiffCompressions.Lzw; break;
                case TiffExpectedFormat.TiffLzwBw: Compression = TiffCompressions.Lzw; break;
                case TiffExpectedFormat.TiffCcittFax3: Compression = TiffCompressions.CcittFax3; break;
                case TiffExpectedFormat.TiffCcittFax4: Compression = TiffCompressions.CcittFax4; break;
                case TiffExpectedFormat.TiffCcitRle: Compression = TiffCompressions.CcittRle; break;
            }
        }

        internal int BitsPerPixel = 1;

        public TiffCompressions Compression { get; set; }
        public ResolutionSetting ResolutionSettings { get; set; }
        public string Artist { get; set; }
        public string Copyright { get; set; }
        public string ImageDescription { get; set; }
        public string SoftwareType { get; set; }
    }
}
