/*
 * Declares signing the PDF at a path with an X509 certificate into a destination path.
 */
using System.Security.Cryptography.X509Certificates;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface IPdfAsposeFileSign
    {
        int SignPdf(X509Certificate2 certificate, string filePath, string pathDestiny, bool ntpServer);
    }
}
