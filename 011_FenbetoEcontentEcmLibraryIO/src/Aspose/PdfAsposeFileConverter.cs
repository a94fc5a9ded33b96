using System;
using System.Drawing.Imaging;
using System.IO;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp;
using global::PdfSharp.Drawing;
using global::PdfSharp.Pdf;
using global::PdfSharp.Pdf.IO;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose
{
    /// <summary>
    /// PDF merge and footer (with PDFsharp). Only the members that the library calls are done.
    /// </summary>
    public class PdfAsposeFileConverter : IPdfAsposeFileConverter
    {
        public Stream GetStreamPdfMergedSupportedFiles((string filePath, FileExtension fileExtension, string metadataTitle)[] files,
            out int pagesNumber, string pageTranslated)
        {
            using (var output = new PdfDocument())
            {
                foreach (var file in files)
                {
                    var first = output.PageCount;
                    AddFile(output, file.filePath, file.fileExtension);
                    if (!string.IsNullOrEmpty(file.metadataTitle))
                        for (var i = first; i < output.PageCount; i++)
                            AddFooter(output.Pages[i], file.metadataTitle, pageTranslated, i - first + 1, output.PageCount - first);
                }

                pagesNumber = output.PageCount;
                var stream = new MemoryStream();
                output.Save(stream, false);
                stream.Position = 0;
                return stream;
            }
        }

        public Stream SetFooterPdf(string filePath, string pageTranslated, string footerText)
        {
            using (var document = PdfReader.Open(filePath, PdfDocumentOpenMode.Modify))
            {
                for (var i = 0; i < document.PageCount; i++)
                    AddFooter(document.Pages[i], footerText, pageTranslated, i + 1, document.PageCount);

                var stream = new MemoryStream();
                document.Save(stream, false);
                stream.Position = 0;
                return stream;
            }
        }

        private static void AddFile(PdfDocument output, string filePath, FileExtension extension)
        {
            switch (extension)
            {
                case FileExtension.Pdf:
                    using (var source = PdfReader.Open(filePath, PdfDocumentOpenMode.Import))
                        foreach (var page in source.Pages)
                            output.AddPage(page);
                    break;

                case FileExtension.Bmp:
                case FileExtension.Gif:
                case FileExtension.Jpe:
                case FileExtension.Jpeg:
                case FileExtension.Jpg:
                case FileExtension.Png:
                case FileExtension.Tif:
                case FileExtension.Tiff:
                    // One page per frame, the size of the image at its resolution (96 DPI where libgdiplus reads 0: a JPEG without DPI units)
                    using (var image = System.Drawing.Image.FromFile(filePath))
                        for (var frame = 0; frame < image.GetFrameCount(FrameDimension.Page); frame++)
                        {
                            image.SelectActiveFrame(FrameDimension.Page, frame);
                            using (var png = new MemoryStream())
                            {
                                image.Save(png, ImageFormat.Png);
                                png.Position = 0;
                                using (var picture = XImage.FromStream(png))
                                {
                                    var page = output.AddPage();
                                    page.Width = XUnit.FromPoint(image.Width * 72.0 / (image.HorizontalResolution > 0 ? image.HorizontalResolution : 96));
                                    page.Height = XUnit.FromPoint(image.Height * 72.0 / (image.VerticalResolution > 0 ? image.VerticalResolution : 96));
                                    using (var graphics = XGraphics.FromPdfPage(page))
                                        graphics.DrawImage(picture, 0, 0, page.Width.Point, page.Height.Point);
                                }
                            }
                        }
                    break;

                case FileExtension.Doc:
                case FileExtension.Docx:
                case FileExtension.Htm:
                case FileExtension.Html:
                case FileExtension.Odt:
                case FileExtension.Rtf:
                case FileExtension.Txt:
                case FileExtension.Wpd:
                case FileExtension.Wps:
                case FileExtension.Xml:
                case FileExtension.Ods:
                case FileExtension.Xls:
                case FileExtension.Xlsb:
                case FileExtension.Xlsx:
                case FileExtension.Odp:
                case FileExtension.Ppt:
                case FileExtension.Pptx:
                    // Word, Excel and PowerPoint files: their pages rendered to a TIFF as TiffAsposeFileConverter does, then added as an image is
                    var tiff = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tiff");
                    try
                    {
                        new TiffAsposeFileConverter(new FileStorageBiz()).ConvertFile(filePath, tiff);
                        AddFile(output, tiff, FileExtension.Tiff);
                    }
                    finally { File.Delete(tiff); }
                    break;

                default:
                    throw new NotSupportedException("Merge of " + extension + " files into PDF is not supported.");
            }
        }

        private static void AddFooter(PdfPage page, string footerText, string pageTranslated, int number, int count)
        {
            PdfSharpFontResolver.Register();
            using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                var font = new XFont("Default", 8);
                var area = new XRect(20, page.Height.Point - 20, page.Width.Point - 40, 12);
                graphics.DrawString(footerText ?? string.Empty, font, XBrushes.Black, area, XStringFormats.CenterLeft);
                graphics.DrawString($"{pageTranslated} {number}/{count}", font, XBrushes.Black, area, XStringFormats.CenterRight);
            }
        }

        public void ConvertFile(string filePath, string outPath) => throw NotDone();
        public byte[] ConvertFile(string filePath) => throw NotDone();
        public void ConvertPDFToPDFA(string filePath, string outPath) => throw NotDone();
        public byte[] ConvertPDFToPDFA(string filePath) => throw NotDone();
        public byte[] ConvertHtmlToPdf(Stream sourceStream, string fileExtension) => throw NotDone();
        public void ConvertHtmlToPdfAndSave(string htmlContent, string outFilePath) => throw NotDone();

        public void MergeFilesIntoOnePdfAndSave(string[] files, string outPath, out int pagesNumber, out int fileSizeKb,
            bool ignoreUnsupportedExtension = false) => throw NotDone();

        public string FormatErrorFile(string templatePath, string message) => throw NotDone();

        private static NotSupportedException NotDone() =>
            new NotSupportedException("Not called by the library; not done by this converter.");
    }
}
