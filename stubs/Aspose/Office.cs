// Stands in for the renderers of Aspose.Words (Document), Aspose.Cells (Workbook) and Aspose.Slides
// (Presentation, Export.SaveFormat) as TiffAsposeFileConverter calls them: open a stream, save as TIFF.
// A plain renderer: the text of the file (OOXML/ODF parts, or the file as text without markup) is drawn
// line by line on A4 pages with System.Drawing and written as one multipage TIFF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Aspose.Imaging.FileFormats.Tiff.Enums;
using Aspose.Imaging.ImageOptions;

namespace Aspose
{
    internal static class TextRenderer
    {
        internal static List<string> ReadLines(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            bytes.Position = 0;
            if (bytes.Length > 1 && bytes.ReadByte() == 'P' && bytes.ReadByte() == 'K')
            {
                bytes.Position = 0;
                using (var zip = new ZipArchive(bytes, ZipArchiveMode.Read))
                    return zip.Entries
                        .Where(e => Regex.IsMatch(e.FullName, @"^(word/document|xl/sharedStrings|ppt/slides/slide\d+|content)\.xml$"))
                        .SelectMany(e => XDocument.Load(e.Open()).Descendants()
                            .Where(x => x.Name.LocalName == "p" || x.Name.LocalName == "si")
                            .Select(x => string.Concat(x.DescendantNodes().OfType<XText>().Select(t => t.Value))))
                        .ToList();
            }
            var text = Regex.Replace(Encoding.UTF8.GetString(bytes.ToArray()), "<[^>]*>", string.Empty);
            return Regex.Replace(text, @"[^\P{C}\n\t]", string.Empty).Split('\n').Select(l => l.TrimEnd()).ToList();
        }

        /// <summary>Draws the lines on A4 pages at 100 dpi and saves them as an uncompressed RGB TIFF.</summary>
        internal static void SaveTiff(List<string> lines, string fileName)
        {
            const int width = 827, height = 1169, margin = 60, lineHeight = 20;
            var perPage = (height - 2 * margin) / lineHeight;
            var pages = new List<Bitmap>();
            using (var font = new Font(FontFamily.GenericSansSerif, 10f))
                for (var first = 0; first == 0 || first < lines.Count; first += perPage)
                {
                    var page = new Bitmap(width, height);
                    page.SetResolution(100, 100);
                    using (var graphics = Graphics.FromImage(page))
                    {
                        graphics.Clear(Color.White);
                        var y = margin;
                        foreach (var line in lines.Skip(first).Take(perPage))
                        {
                            graphics.DrawString(line, font, Brushes.Black, margin, y);
                            y += lineHeight;
                        }
                    }
                    pages.Add(page);
                }
            Imaging.TiffWriter.Write(pages, fileName, new TiffOptions(TiffExpectedFormat.TiffNoCompressionRgb));
            pages.ForEach(p => p.Dispose());
        }
    }
}

namespace Aspose.Words
{
    public class Document
    {
        private readonly List<string> _lines;

        public Document(Stream stream) { _lines = TextRenderer.ReadLines(stream); }

        /// <summary>Renders to the file; the TIFF format is the one 011 asks for (by the .tif/.tiff name).</summary>
        public void Save(string fileName) => TextRenderer.SaveTiff(_lines, fileName);
    }
}

namespace Aspose.Cells
{
    public class Workbook
    {
        private readonly List<string> _lines;

        public Workbook(Stream stream) { _lines = TextRenderer.ReadLines(stream); }

        public void Save(string fileName) => TextRenderer.SaveTiff(_lines, fileName);
    }
}

namespace Aspose.Slides
{
    public class Presentation
    {
        private readonly List<string> _lines;

        public Presentation(Stream stream) { _lines = TextRenderer.ReadLines(stream); }

        public void Save(string fname, Export.SaveFormat format)
            => TextRenderer.SaveTiff(_lines, fname);
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Tiff }
}
