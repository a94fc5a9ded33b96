using System;
using System.IO;
using System.Linq;
using global::PdfSharp.Fonts;

namespace Fenbeto.Econtent.Ecm.Library.IO.PdfSharp
{
    /// <summary>
    /// Fonts for PDFsharp's text: DejaVu Sans from the system fonts (Linux) or Arial (Windows)
    /// </summary>
    public class PdfSharpFontResolver : IFontResolver
    {
        private static readonly string FontFile = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts" }
            .Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d))
            .SelectMany(d => Directory.GetFiles(d, "*.ttf", SearchOption.AllDirectories))
            .FirstOrDefault(f => Path.GetFileName(f).Equals("DejaVuSans.ttf", StringComparison.OrdinalIgnoreCase)
                || Path.GetFileName(f).Equals("arial.ttf", StringComparison.OrdinalIgnoreCase));

        public static void Register()
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new PdfSharpFontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            new FontResolverInfo("Default", isBold, isItalic);

        public byte[] GetFont(string faceName) => File.ReadAllBytes(FontFile);
    }
}
