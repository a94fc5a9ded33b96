using Aspose.BarCode.Generation;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using Aspose.Pdf.Forms;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using System.Drawing;
using System.IO;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose
{
    /// <summary>
    /// Each method changes the passed document in place and never saves it.
    /// </summary>
    public class PdfAsposeCoverCreator : IPdfAsposeCoverCreator
    {
        /// <summary>
        /// Sets the value of a PDF form field; a field the document doesn't have is skipped
        /// </summary>
        public void SetFieldOnPdfDocument(ref Document pdfDocument, string fieldName, string fieldValue)
        {
            var field = pdfDocument.Form[fieldName];
            if (field != null)
                field.Value = fieldValue;
        }

        /// <summary>
        /// Unlike the linear barcodes, no module size or padding is set, so the generator's
        /// defaults apply.
        /// </summary>
        public void CreateQrCode(ref Document pdfDocument,
            string content,
            float lowerLeftX,
            float lowerLeftY,
            float upperRightX,
            float upperRightY)
        {

            using (var generator = new BarcodeGenerator(EncodeTypes.QR, content))
            {
                // No human-readable text is drawn, only the code itself.
                generator.Parameters.Barcode.CodeTextParameters.Location = CodeLocation.None;
                var image = generator.GenerateBarCodeImage();
                using (var ms = new MemoryStream()) 
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // Save leaves the stream at its end, so it is rewound here or AddImage would
                    // find no image data to read.
                    ms.Position = 0;
                    PdfFileMend fileMend = new PdfFileMend();
                    fileMend.BindPdf(pdfDocument);
                    // The image always goes on page 1, scaled to fit the rectangle between the two
                    // corners.
                    fileMend.AddImage(ms, 1, lowerLeftX, lowerLeftY, upperRightX, upperRightY);
                }
            }
        }

        /// <summary>
        /// Draws barcode code 39 into the PDF file
        /// </summary>
        /// <param name="pdfDocument">Pdf document to replace text in</param>
        /// <param name="content">Barcode content</param>
        /// <param name="lowerLeftX">Lower left x coordinate</param>
        /// <param name="lowerLeftY">Lower left y coordinate</param>
        /// <param name="upperRightX">Upper right x coordinate</param>
        /// <param name="upperRightY">Upper right y coordinate</param>
        public void CreateBarCode39(ref Document pdfDocument,
            string content,
            float lowerLeftX,
            float lowerLeftY,
            float upperRightX,
            float upperRightY)
        {
            using (var generator = new BarcodeGenerator(EncodeTypes.Code39Standard, content))
            {
                GenerateBarCode(generator, pdfDocument, lowerLeftX, lowerLeftY, upperRightX, upperRightY);
            }
        }

        /// <summary>
        /// Draws barcode code 128 into the PDF file
        /// </summary>
        /// <param name="pdfDocument">Pdf document to replace text in</param>
        /// <param name="content">Barcode content</param>
        /// <param name="lowerLeftX">Lower left x coordinate</param>
        /// <param name="lowerLeftY">Lower left y coordinate</param>
        /// <param name="upperRightX">Upper right x coordinate</param>
        /// <param name="upperRightY">Upper right y coordinate</param>
        public void CreateBarCode128(ref Document pdfDocument,
            string content,
            float lowerLeftX,
            float lowerLeftY,
            float upperRightX,
            float upperRightY)
        {
            using (var generator = new BarcodeGenerator(EncodeTypes.Code128, content))
            {
                GenerateBarCode(generator, pdfDocument, lowerLeftX, lowerLeftY, upperRightX, upperRightY);
            }
        }

        /// <summary>
        /// Shared by the Code 39 and Code 128 methods. The caller creates and disposes the
        /// generator; this method sets its layout and stamps the image.
        /// </summary>
        private void GenerateBarCode(BarcodeGenerator generator, Document pdfDocument, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY) 
        {
            // With auto sizing off, each bar is a fixed 3 pixels wide instead of the generator
            // picking the image size.
            generator.Parameters.AutoSizeMode = AutoSizeMode.None;
            generator.Parameters.Barcode.XDimension.Pixels = 3f;
            // 2-pixel margin on every side.
            generator.Parameters.Barcode.Padding.Left.Pixels = 2f;
            generator.Parameters.Barcode.Padding.Top.Pixels = 2f;
            generator.Parameters.Barcode.Padding.Right.Pixels = 2f;
            generator.Parameters.Barcode.Padding.Bottom.Pixels = 2f;
            generator.Parameters.Barcode.CodeTextParameters.Location = CodeLocation.None;
            var image = generator.GenerateBarCodeImage();
            using (var ms = new MemoryStream()) 
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                PdfFileMend fileMend = new PdfFileMend();
                fileMend.BindPdf(pdfDocument);
                // Save leaves the stream at its end, so it is rewound here or AddImage would find
                // no image data to read.
                ms.Position = 0;
                // Page 1 only, as with the QR code.
                fileMend.AddImage(ms, 1, lowerLeftX, lowerLeftY, upperRightX, upperRightY);
             }
        }
    }
}
