/*
 * Declares a single method returning a page count for a file path.
 */
using System.Security.Cryptography.X509Certificates;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface IPdfAsposeDocument
    {
        int GetPagesNumber(string filePath);
    }
}
