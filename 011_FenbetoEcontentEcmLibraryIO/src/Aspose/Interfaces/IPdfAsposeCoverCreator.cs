/*
 * Declares operations on an Aspose.Pdf document passed by ref: one sets a named field to a string
 * value, and three each take string content and a rectangle given by its lower-left and
 * upper-right corner coordinates.
 */
using System.Security.Cryptography.X509Certificates;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface IPdfAsposeCoverCreator
    {
        void SetFieldOnPdfDocument(ref global::Aspose.Pdf.Document pdfDocument, string fieldName, string fieldValue);
        void CreateQrCode(ref global::Aspose.Pdf.Document pdfDocument, string content, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY);
        void CreateBarCode39(ref global::Aspose.Pdf.Document pdfDocument, string content, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY);
        void CreateBarCode128(ref global::Aspose.Pdf.Document pdfDocument, string content, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY);
    }
}
