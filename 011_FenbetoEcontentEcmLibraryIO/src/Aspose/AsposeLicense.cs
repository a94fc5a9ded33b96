/*
 * Reads an embedded resource as Base64 text, decodes it once, and applies the same bytes as the
 * license for the Words, Cells, Slides, Pdf, Imaging and BarCode components, in that order.
 * IsLicensed reports only the Pdf component's state, so after a failed SetLicense it is true only
 * if the failure came after the Pdf step.
 */
using System;
using System.IO;
using System.Reflection;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose;

public static class AsposeLicense
{
    public static bool IsLicensed => global::Aspose.Pdf.Document.IsLicensed;

    public static void SetLicense()
    {
        try
        {
            var resource = "Fenbeto.Econtent.Ecm.Library.IO.Aspose.License.Aspose.Total.lic";
            var license = string.Empty;

            // If the resource name is not embedded, GetManifestResourceStream returns null and the
            // StreamReader constructor throws, which the catch below rewraps.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                using (var reader = new StreamReader(stream))
                    license = reader.ReadToEnd();

            var bytes = Convert.FromBase64String(license);

            // Each component gets a fresh MemoryStream over the shared bytes, because SetLicense
            // reads its stream forward and a reused stream would already be at its end.
            using (var stream = new MemoryStream(bytes))
            {
                var wordsLicense = new global::Aspose.Words.License();
                wordsLicense.SetLicense(stream);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var cellsLicense = new global::Aspose.Cells.License();
                cellsLicense.SetLicense(stream);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var slidesLicense = new global::Aspose.Slides.License();
                slidesLicense.SetLicense(stream);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var pdfLicense = new global::Aspose.Pdf.License();
                pdfLicense.SetLicense(stream);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var imagingLicense = new global::Aspose.Imaging.License();
                imagingLicense.SetLicense(stream);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var barCodeLicense = new global::Aspose.BarCode.License();
                barCodeLicense.SetLicense(stream);
            }
        }
        catch (Exception ex)
        {
            // Any failure stops the remaining components from being licensed and surfaces as a
            // plain Exception with the same message, the original kept as InnerException.
            throw new Exception(ex.Message.ToString(), ex);
        }
    }
}
