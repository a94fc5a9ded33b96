/*
 * Declares a single method returning a page count for a file path.
 */
namespace Fenbeto.Econtent.Ecm.Library.IO.PdfSharp.Interfaces
{
    public interface IPdfSharpDocument
    {
        int GetPagesNumber(string filePath);
    }
}
