using global::PdfSharp.Pdf.IO;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.IO.PdfSharp
{
    public class PdfSharpDocument : IPdfSharpDocument
    {
        public int GetPagesNumber(string filePath)
        {
            using (var document = PdfReader.Open(filePath, PdfDocumentOpenMode.Import))
            {
                return document.PageCount;
            }
        }
    }
}
