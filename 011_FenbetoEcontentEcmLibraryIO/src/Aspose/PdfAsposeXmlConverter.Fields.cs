using Aspose.Pdf;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose
{
    public partial class PdfAsposeXmlConverter
    {
        /// <summary>
        /// Sets the value of a PDF form field; a field the template doesn't have is skipped
        /// </summary>
        /// <param name="pdfDocument">Pdf document</param>
        /// <param name="fieldName">Field full name</param>
        /// <param name="fieldValue">Field value</param>
        private void SetFieldOnPdfDocument(Document pdfDocument, string fieldName, string fieldValue)
        {
            var field = pdfDocument.Form[fieldName];
            if (field != null)
                field.Value = fieldValue;
        }
    }
}
