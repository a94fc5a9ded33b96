// Stands in for Aspose.Pdf.Facades (PdfFileMend, PdfFileSignature) and Aspose.Pdf.Forms (Signature,
// ExternalSignature) as 011 calls them: images stamped on a page, PDF signatures made, listed and read.
// PDFsharp 6.2.4 writes the PDF and its signature field; the PKCS#7 (CMS) signature is made and read with
// System.Security.Cryptography.Pkcs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Aspose.Pdf.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;

namespace Aspose.Pdf.Forms
{
    public abstract class Signature
    {
        internal X509Certificate2 Certificate;

        public DateTime Date { get; set; } = DateTime.Now;
    }

    /// <summary>A signature made with a certificate that holds its private key.</summary>
    public class ExternalSignature : Signature
    {
        public ExternalSignature(X509Certificate2 certificate) { Certificate = certificate; }
    }
}

namespace Aspose.Pdf.Facades
{
    public class PdfFileMend
    {
        private Document _document;

        public void BindPdf(Document document) { _document = document; }

        /// <summary>Draws an image on a page (numbered from 1) in the rectangle given in PDF points from the lower left.</summary>
        public bool AddImage(Stream imageStream, int pageNum, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY)
        {
            imageStream.Position = 0;
            var page = _document.Pdf.Pages[pageNum - 1];
            using (var image = XImage.FromStream(imageStream))
            using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                graphics.DrawImage(image, lowerLeftX, page.Height.Point - upperRightY, upperRightX - lowerLeftX, upperRightY - lowerLeftY);
            return true;
        }
    }

    public class PdfFileSignature : IDisposable
    {
        private PdfDocument _pdf;
        private byte[] _bytes;

        public void BindPdf(Document document) { _pdf = document.Pdf; _bytes = null; }

        public void BindPdf(Stream input)
        {
            var copy = new MemoryStream();
            input.CopyTo(copy);
            _bytes = copy.ToArray();
            _pdf = PdfReader.Open(new MemoryStream(_bytes), PdfDocumentOpenMode.Import);
        }

        /// <summary>Names of the signed signature fields.</summary>
        public IList<string> GetSignNames() => SignatureFields().Select(f => f.Elements.GetString("/T")).ToList();

        /// <summary>The signer's certificate (DER) of a signature, or null.</summary>
        public Stream ExtractCertificate(string signName)
        {
            var cms = ReadSignature(signName);
            return cms?.SignerInfos.Count > 0 ? new MemoryStream(cms.SignerInfos[0].Certificate.RawData) : null;
        }

        /// <summary>The signing time that the signature holds, else the signature dictionary's /M.</summary>
        public DateTime GetDateTime(string signName)
        {
            var cms = ReadSignature(signName);
            var time = cms?.SignerInfos.Count > 0
                ? cms.SignerInfos[0].SignedAttributes.Cast<CryptographicAttributeObject>()
                    .SelectMany(a => a.Values.Cast<AsnEncodedData>()).OfType<Pkcs9SigningTime>().FirstOrDefault()
                : null;
            if (time != null) return time.SigningTime.ToLocalTime();
            return SignatureValue(signName)?.Elements.GetDateTime("/M", DateTime.MinValue) ?? DateTime.MinValue;
        }

        /// <summary>Whether the signature matches the bytes that its /ByteRange covers (of the stream bound).</summary>
        public bool VerifySigned(string signName)
        {
            var cms = ReadSignature(signName);
            var range = SignatureValue(signName)?.Elements.GetArray("/ByteRange");
            if (cms == null || range == null || _bytes == null) return false;
            var content = new MemoryStream();
            for (var i = 0; i + 1 < range.Elements.Count; i += 2)
                content.Write(_bytes, range.Elements.GetInteger(i), range.Elements.GetInteger(i + 1));
            var signed = new SignedCms(new ContentInfo(content.ToArray()), true);
            signed.Decode(cms.Encode());
            try { signed.CheckSignature(true); return true; }
            catch (CryptographicException) { return false; }
        }

        /// <summary>Signs the page (numbered from 1) when the document is saved.</summary>
        public void Sign(int page, string SigReason, string SigContact, string SigLocation, bool visible,
            System.Drawing.Rectangle annotRect, Signature sig)
        {
            var options = new DigitalSignatureOptions
            {
                PageIndex = page - 1, Reason = SigReason ?? string.Empty, ContactInfo = SigContact ?? string.Empty,
                Location = SigLocation ?? string.Empty,
                Rectangle = visible ? new XRect(annotRect.X, annotRect.Y, annotRect.Width, annotRect.Height) : new XRect(0, 0, 0, 0)
            };
            DigitalSignatureHandler.ForDocument(_pdf, new CmsSigner(sig), options);
        }

        public void Save(Stream output) => _pdf.Save(output, false);

        public void Dispose() { }

        private IEnumerable<PdfDictionary> SignatureFields()
        {
            var fields = (_pdf.Internals.Catalog.Elements.GetObject("/AcroForm") as PdfDictionary)?.Elements.GetArray("/Fields");
            if (fields == null) return Enumerable.Empty<PdfDictionary>();
            return fields.Elements.Select(i => (i as PdfSharp.Pdf.Advanced.PdfReference)?.Value as PdfDictionary)
                .Where(f => f != null && f.Elements.GetName("/FT") == "/Sig" && f.Elements.ContainsKey("/V"));
        }

        private PdfDictionary SignatureValue(string signName) =>
            SignatureFields().FirstOrDefault(f => f.Elements.GetString("/T") == signName)?.Elements.GetDictionary("/V");

        private SignedCms ReadSignature(string signName)
        {
            var contents = SignatureValue(signName)?.Elements.GetValue("/Contents") as PdfString;
            if (contents == null) return null;
            var cms = new SignedCms();
            cms.Decode(contents.Value.Select(c => (byte)c).ToArray());
            return cms;
        }

        /// <summary>Makes the detached PKCS#7 signature that PDFsharp puts in /Contents.</summary>
        private class CmsSigner : IDigitalSigner
        {
            private readonly Signature _signature;

            public CmsSigner(Signature signature) { _signature = signature; }

            public string CertificateName => _signature.Certificate.GetNameInfo(X509NameType.SimpleName, false);

            public async Task<int> GetSignatureSizeAsync() => (await GetSignatureAsync(new MemoryStream(new byte[1]))).Length + 64;

            public Task<byte[]> GetSignatureAsync(Stream stream)
            {
                var content = new byte[stream.Length];
                for (int read, offset = 0; offset < content.Length && (read = stream.Read(content, offset, content.Length - offset)) > 0;) offset += read;
                var cms = new SignedCms(new ContentInfo(content), true);
                var signer = new System.Security.Cryptography.Pkcs.CmsSigner(_signature.Certificate)
                {
                    DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"),
                    IncludeOption = X509IncludeOption.WholeChain
                };
                signer.SignedAttributes.Add(new Pkcs9SigningTime(_signature.Date.ToUniversalTime()));
                cms.ComputeSignature(signer, true);
                return Task.FromResult(cms.Encode());
            }
        }
    }
}
