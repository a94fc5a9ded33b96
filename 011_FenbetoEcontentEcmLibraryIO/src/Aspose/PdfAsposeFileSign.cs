/*
 * Signs a PDF in memory and writes it to a destination path. SignPdf checks its inputs, then
 * SignFile binds the source, signs page 1 with an external signature built from the certificate,
 * optionally dated by NTP time, and returns the saved bytes. Only after signing succeeds does
 * SignPdf create the destination folder, replace any existing file and write the bytes, returning
 * their count.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using Aspose.Pdf.Forms;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose;

public class PdfAsposeFileSign : IPdfAsposeFileSign
{
    public int SignPdf(X509Certificate2 certificate, string filePath, string pathDestiny, bool ntpServer)
    {
        if (certificate == null)
            throw new ArgumentNullException(nameof(certificate), "certificate cannot be null reference!");

        if (!File.Exists(filePath))
            throw new ArgumentException("File don't exist or not found! File path =  " + filePath);

        if (string.IsNullOrEmpty(pathDestiny))
            throw new ArgumentNullException(nameof(pathDestiny), "pathDestiny cannot be null reference!");

        var fileSigned = SignFile(filePath, certificate, null, null, ntpServer);

        if (!Directory.Exists(Path.GetDirectoryName(pathDestiny)))
            Directory.CreateDirectory(Path.GetDirectoryName(pathDestiny));

        // Deleting happens after signing, so a signing failure leaves an existing destination file
        // untouched.
        if (File.Exists(pathDestiny))
            File.Delete(pathDestiny);

        File.WriteAllBytes(pathDestiny, fileSigned);

        return fileSigned.Length;
    }

    private byte[] SignFile(string sourceDocument, X509Certificate2 certificateClient, string reason,
        string location, bool ntpServer)
    {
        using (var pdfFileSignature = new PdfFileSignature())
        {
            pdfFileSignature.BindPdf(new Document(sourceDocument));
            var esign = new ExternalSignature(certificateClient);
            if (ntpServer)
            {
                var ntpServerInterface = new NtpServerInterface();
                // The NTP time is converted to local time; without ntpServer the ExternalSignature
                // keeps its own default date.
                esign.Date = ntpServerInterface.GetNTPTime().ToLocalTime();
            }

            // Signs page 1 with the visibility flag false and an empty rectangle; reason and
            // location are null as passed by SignPdf.
            pdfFileSignature.Sign(1, reason, string.Empty, location, false, new System.Drawing.Rectangle(), esign);
            using (var memoryStream = new MemoryStream())
            {
                pdfFileSignature.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
