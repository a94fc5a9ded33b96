/*
 * Converts images, word-processing documents, spreadsheets and presentations into TIFF, choosing
 * an Aspose library by source extension. Setup stores compression, color, dpi and metadata, and
 * ProcessFile or ProcessFiles then use them. Those methods convert each source into a uniquely
 * named temp TIFF, join the frames of all temp files onto the first when there are several, and
 * save the result to the destination with options built from those settings. Two flags are reset
 * at the start of each process call, set while the TIFF format is chosen, and read by SetColor, so
 * options must be built before color is applied. Sources are read as streams from IFileStorageBiz,
 * while temp and destination files are written to local paths.
 */
using Aspose.Cells;
using Aspose.Imaging;
using Aspose.Imaging.FileFormats.Tiff;
using Aspose.Imaging.FileFormats.Tiff.Enums;
using Aspose.Imaging.ImageOptions;
using Aspose.Slides;
using Aspose.Words;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Color = Fenbeto.Econtent.Ecm.Library.IO.Enums.Color;
using Compression = Fenbeto.Econtent.Ecm.Library.IO.Enums.Compression;
using SaveFormat = Aspose.Slides.Export.SaveFormat;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose
{
    public class TiffAsposeFileConverter : ITiffAsposeFileConverter
    {
        /// <summary>
        /// Provides the input stream for each of the Process* helpers; output files are written by
        /// the Aspose libraries to paths, not through this.
        /// </summary>
        private readonly IFileStorageBiz _fileStorageBiz;
        /// <summary>
        /// Filled by Setup; before Setup runs these hold their defaults: Compression Huffman (first
        /// member, 0), Color BlackWhite, Dpi 0 and Details null.
        /// </summary>
        private Compression Compression { get; set; }
        private Color Color { get; set; }
        private int Dpi { get; set; }
        private ConvertDetails Details { get; set; }

        public TiffAsposeFileConverter(IFileStorageBiz fileStorageBiz)
        {
            _fileStorageBiz = fileStorageBiz;
        }

        /// <summary>
        /// Set true by GetTiffExpectedFormat only for TiffLzwRgb and TiffNoCompressionRgb; SetColor
        /// converts to grayscale only when it is true.
        /// </summary>
        private bool _canApplyGrayScale { get; set; }
        /// <summary>
        /// Starts true in each process call and is cleared by GetTiffExpectedFormat for every CCITT
        /// or black-white format; SetColor binarizes only while it is still true.
        /// </summary>
        private bool _needApplyBW { get; set; }

        /// <summary>
        /// CheckCompressionBWDefault runs after the properties are assigned, so a call that throws
        /// for an invalid compression and color pair still leaves the new values stored.
        /// </summary>
        public void Setup(Compression compression, Color color, int dpi, ConvertDetails details)
        {

            Compression = compression;
            Color = color;
            Dpi = dpi;
            Details = details;
            CheckCompressionBWDefault(compression, color);
        }

        /// <summary>
        /// Converts one source to a temp TIFF, reloads it as a TiffImage, applies the configured
        /// color treatment, and saves it to the destination with the chosen format, resolution and
        /// metadata.
        /// </summary>
        public void ProcessFile(string sourceFileName, string tempPath, string destinyFileName)
        {
            // The flags are reset here because GetTiffOptions sets them and SetColor reads them,
            // so values from a previous call must not carry over.
            _canApplyGrayScale = false;
            _needApplyBW = true;
            TiffOptions outputSettings;
            string tempFilePath = string.Empty;
            try
            {
                // The temp name includes a timestamp and a GUID, so repeated calls with the same
                // source do not overwrite each other's temp files.
                tempFilePath = GetTempFilePath(sourceFileName, tempPath);
                CreateDestinyFilePathAndDeleteFile(destinyFileName);
                ConvertFile(sourceFileName, tempFilePath);
                // Must run before SetColor, because choosing the format is what sets the flags
                // SetColor reads.
                outputSettings = GetTiffOptions();
                // Example: Dpi 300 gives 300 by 300 horizontal and vertical resolution; with Dpi
                // left at 0 the resolution is set to 0 by 0.
                outputSettings.ResolutionSettings = new ResolutionSetting(Dpi, Dpi);

                // ConvertFile writes nothing for an extension it does not handle, so this load
                // relies on the source having passed SupportConvertToTiff.
                using (TiffImage image = (TiffImage)Image.Load(tempFilePath))
                {
                    SetColor(image, outputSettings);
                    image.Save(destinyFileName, outputSettings);
                    image.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception with the same message and the
                // original as InnerException.
                throw new Exception(e.Message.ToString(), e);
            }
        }

        /// <summary>
        /// Converts every source to its own temp TIFF, appends all frames of the second and later
        /// temps to the first, and saves that combined image to the destination with the configured
        /// options.
        /// </summary>
        public void ProcessFiles(List<string> sourceFiles, string tempPath, string destinyFileName)
        {
            _canApplyGrayScale = false;
            _needApplyBW = true;
            TiffOptions outputSettings;
            string tempFilePath = string.Empty;
            string fisrtTempFilePath = string.Empty;
            List<string> filesTempGenerated = new List<string>();

            try
            {
                CreateDestinyFilePathAndDeleteFile(destinyFileName);
                // Built once before the loop, which also sets the color flags for the whole batch.
                outputSettings = GetTiffOptions();

                foreach (var sourceFilePath in sourceFiles)
                {
                    tempFilePath = GetTempFilePath(sourceFilePath, tempPath);
                    // Only the first temp path is kept, so the first source becomes the base whose
                    // frames lead the output. Example: sources a.docx and b.png give a base from
                    // a's temp file with b's frames appended after it.
                    fisrtTempFilePath = string.IsNullOrEmpty(fisrtTempFilePath) ? tempFilePath : fisrtTempFilePath;
                    ConvertFile(sourceFilePath, tempFilePath);
                    filesTempGenerated.Add(tempFilePath);
                }
                // With an empty sourceFiles list the first temp path stays empty, so this load
                // fails and is rethrown by the catch below.
                using (TiffImage imageBase = (TiffImage)Image.Load(fisrtTempFilePath))
                {
                    // Each temp path has its own GUID, so comparing paths excludes only the base
                    // file.
                    foreach (var tempFile in filesTempGenerated.Where(x => !x.Equals(fisrtTempFilePath)))
                    {
                        using (TiffImage image = (TiffImage)Image.Load(tempFile))
                        {
                            // Add next frames. Frames will have the resolution setting values as source
                            foreach (TiffFrame frame in image.Frames)
                            {
                                // Frames are copied before the source image is disposed, and the
                                // base is saved in place after each added frame.
                                imageBase.AddFrame(TiffFrame.CopyFrame(frame));
                                imageBase.Save();
                            }
                            image.Dispose();
                        }
                    }

                    // Dpi and color treatment are applied once, to the combined image, in the
                    // final save.
                    outputSettings.ResolutionSettings = new ResolutionSetting(Dpi, Dpi);
                    SetColor(imageBase, outputSettings);
                    imageBase.Save(destinyFileName, outputSettings);
                    imageBase.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString(), e);
            }
        }

        /// <summary>
        /// Dispatches on the lowercased source extension to the matching Aspose library, which
        /// writes straight to outputFilePath. The output extension must be .tif or .tiff (in any
        /// case), or an Exception is thrown before the source is read.
        /// </summary>
        public void ConvertFile(string sourceFilePath, string outputFilePath)
        {
            var extensionSource = Path.GetExtension(sourceFilePath).ToLowerInvariant();
            var extensionOutput = Path.GetExtension(outputFilePath).ToLowerInvariant();

            if (!(extensionOutput.Equals(".tiff") || extensionOutput.Equals(".tif")))
            {
                throw new Exception("File extension of outputPath parameter must be equals tiff or tif.");
            }

            try
            {
                // These 27 extensions are the same set SupportConvertToTiff accepts, so the two
                // lists must be changed together. Any other extension falls through without output
                // or error.
                switch (extensionSource)
                {
                    case ".jpeg":
                    case ".tiff":
                    case ".jpg":
                    case ".tif":
                    case ".bmp":
                    case ".gif":
                    case ".png":
                    case ".pcx":
                    case ".wmf":
                    case ".dcx":
                        ProcessImage(sourceFilePath, outputFilePath);
                        break;

                    case ".docx":
                    case ".html":
                    case ".txt":
                    case ".wps":
                    case ".wpd":
                    case ".doc":
                    case ".rtf":
                    case ".htm":
                    case ".xml":
                    case ".odt":
                        ProcessWord(sourceFilePath, outputFilePath);
                        break;

                    case ".xlsb":
                    case ".xlsx":
                    case ".xls":
                    case ".ods":
                        ProcessCell(sourceFilePath, outputFilePath);
                        break;

                    case ".pptx":
                    case ".ppt":
                    case ".odp":
                        ProcessSlides(sourceFilePath, outputFilePath);
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString(), e);
            }
        }

        /// <summary>
        /// Saves the raster as uncompressed RGBA TIFF; the configured compression, resolution and
        /// color are applied later, when the process methods re-save the temp file.
        /// </summary>
        private void ProcessImage(string sourceFilePath, string outputFilePath)
        {
            Stream stream = null;
            Image image = null;

            try
            {
                stream = _fileStorageBiz.GetStream(sourceFilePath);
                using (image = Image.Load(stream))
                {
                    image.Save(outputFilePath, new TiffOptions(TiffExpectedFormat.TiffNoCompressionRgba));
                }
            }
            finally
            {
                // Cleanup in finally releases the storage stream even when loading or saving
                // throws.
                if (stream != null)
                {
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                }

                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
        }

        /// <summary>
        /// Aspose.Words picks the save format from the output extension, which ConvertFile has
        /// limited to .tif or .tiff.
        /// </summary>
        private void ProcessWord(string sourceFilePath, string outputFilePath)
        {
            Document doc = null;
            Stream stream = null;

            try
            {
                stream = _fileStorageBiz.GetStream(sourceFilePath);
                doc = new Document(stream);
                doc.Save(outputFilePath);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                }

                if (doc != null)
                {
                    doc = null;
                }
            }
        }

        /// <summary>
        /// Aspose.Cells picks the save format from the output extension, which ConvertFile has
        /// limited to .tif or .tiff.
        /// </summary>
        private void ProcessCell(string sourceFilePath, string outputFilePath)
        {
            Workbook book = null;
            Stream stream = null;

            try
            {
                stream = _fileStorageBiz.GetStream(sourceFilePath);
                book = new Workbook(stream);
                book.Save(outputFilePath);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                }

                if (book != null)
                {
                    book = null;
                }
            }
        }

        /// <summary>
        /// Unlike the other helpers, the TIFF format is passed explicitly, through the Slides
        /// SaveFormat alias.
        /// </summary>
        private void ProcessSlides(string sourceFilePath, string outputFilePath)
        {
            Presentation presentation = null;
            Stream stream = null;

            try
            {
                stream = _fileStorageBiz.GetStream(sourceFilePath);
                presentation = new Presentation(stream);
                presentation.Save(outputFilePath, SaveFormat.Tiff);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                }

                if (presentation != null)
                {
                    presentation = null;
                }
            }
        }

        /// <summary>
        /// The comparison is case-insensitive, so ".DOCX" is accepted; a path with no extension
        /// gets an empty string and returns false.
        /// </summary>
        public bool SupportConvertToTiff(string path)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            switch (extension)
            {
                case ".jpeg":
                case ".tiff":
                case ".docx":
                case ".html":
                case ".xlsb":
                case ".xlsx":
                case ".pptx":
                case ".jpg":
                case ".tif":
                case ".txt":
                case ".bmp":
                case ".gif":
                case ".png":
                case ".pcx":
                case ".ppt":
                case ".wmf":
                case ".wps":
                case ".wpd":
                case ".dcx":
                case ".doc":
                case ".rtf":
                case ".htm":
                case ".xml":
                case ".xls":
                case ".odt":
                case ".ods":
                case ".odp":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// If tempPath has an extension it is treated as a file path and its folder is used.
        /// Example: source C:\in\report.docx and tempPath C:\tmp give
        /// C:\tmp\report-Temp-&lt;yyyyMMddHHmmss&gt;-&lt;32 hex digits&gt;.tiff, and the folder is
        /// created if it is missing.
        /// </summary>
        private string GetTempFilePath(string sourceFilePath, string tempPath)
        {
            string fileName = Path.GetFileNameWithoutExtension(sourceFilePath);
            string path = Path.HasExtension(tempPath) ? Path.GetDirectoryName(tempPath) : tempPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, fileName + "-Temp-" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N") + ".tiff");
        }

        /// <summary>
        /// The folder comes from Path.GetDirectoryName, so destinyFileName has to include a folder;
        /// a bare file name yields an empty directory name, and creating that fails.
        /// </summary>
        private void CreateDestinyFilePathAndDeleteFile(string destinyFileName)
        {
            string path = Path.GetDirectoryName(destinyFileName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (File.Exists(destinyFileName))
            {
                File.Delete(destinyFileName);
            }
        }

        /// <summary>
        /// Building the options also sets the color flags, as a side effect of
        /// GetTiffExpectedFormat. Metadata is copied only when Setup received non-null details.
        /// </summary>
        private TiffOptions GetTiffOptions()
        {
            var outputSettings = new TiffOptions(GetTiffExpectedFormat());
            if (Details != null)
            {
                outputSettings.Copyright = Details.Copyright;
                outputSettings.Artist = Details.Artist;
                outputSettings.ImageDescription = Details.Description;
                outputSettings.SoftwareType = Details.Software;
            }

            return outputSettings;
        }

        /// <summary>
        /// Example: Lzw with Gray gives TiffLzwRgb and enables grayscale, while Lzw with BlackWhite
        /// gives TiffLzwBw. None, Packbits, Jpeg and Flate reach the default branch and produce
        /// uncompressed output.
        /// </summary>
        private TiffExpectedFormat GetTiffExpectedFormat()
        {
            switch (Compression)
            {
                case Compression.FaxGroup4:
                    _needApplyBW = false;
                    return TiffExpectedFormat.TiffCcittFax4;
                case Compression.FaxGroup3:
                    _needApplyBW = false;
                    return TiffExpectedFormat.TiffCcittFax3;
                case Compression.Huffman:
                // Huffman and Rle share the CCITT RLE format whatever the color; only Rle is
                // rejected by Setup for a color other than BlackWhite.
                case Compression.Rle:
                    _needApplyBW = false;
                    return TiffExpectedFormat.TiffCcitRle;
                case Compression.Lzw:
                    if (Color == Color.BlackWhite)
                    {
                        _needApplyBW = false;
                        return TiffExpectedFormat.TiffLzwBw;
                    }
                    else
                    {
                        _canApplyGrayScale = true;
                        return TiffExpectedFormat.TiffLzwRgb;
                    }
                default:
                    if (Color == Color.BlackWhite)
                    {
                        _needApplyBW = false;
                        return TiffExpectedFormat.TiffNoCompressionBw;
                    }
                    else
                    {
                        _canApplyGrayScale = true;
                        return TiffExpectedFormat.TiffNoCompressionRgb;
                    }
            }
        }

        /// <summary>
        /// Changes the raster in place before it is saved; Rgb leaves it unchanged.
        /// </summary>
        private void SetColor(RasterImage image, TiffOptions outputSettings)
        {
            switch (Color)
            {
                case Color.BlackWhite:
                    if (_needApplyBW)
                    {
                        image.BinarizeOtsu();
                    }

                    break;
                case Color.Gray:
                    if (_canApplyGrayScale) { image.Grayscale(); }
                    break;
                case Color.Rgb:
                    break;
            }
        }

        /// <summary>
        /// Huffman and Lzw are not in this list, so they are accepted with Gray or Rgb.
        /// </summary>
        private void CheckCompressionBWDefault(Compression compression, Color color)
        {
            if (compression == Compression.FaxGroup3 || compression == Compression.FaxGroup4 || compression == Compression.Rle)
            {
                if (color != Color.BlackWhite)
                {
                    throw new InvalidOperationException(
                        $"{compression} Compression is not valid with {color} Color. The Color parameter must be {Color.BlackWhite}");
                }
            }
        }

        private void SetCompression(TiffOptions outputSettings)
        {
            if (outputSettings.Compression == TiffCompressions.None)
            {
                switch (Compression)
                {
                    case Compression.FaxGroup4:
                        outputSettings.Compression = TiffCompressions.CcittFax4;
                        break;
                    case Compression.FaxGroup3:
                        outputSettings.Compression = TiffCompressions.CcittFax3;
                        break;
                    case Compression.Huffman:
                        outputSettings.Compression = TiffCompressions.CcittRle;
                        break;
                    case Compression.Lzw:
                        outputSettings.Compression = TiffCompressions.Lzw;
                        break;
                    case Compression.Rle:
                    default:
                        outputSettings.Compression = TiffCompressions.None;
                        break;
                }
            }
        }
    }
}
