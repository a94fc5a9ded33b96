/*
 * Opens a PDF with PdfSharp, walks every page's annotations, keeps signature widgets whose /V
 * value resolves to a dictionary, decodes that dictionary's /Contents as CMS and yields the first
 * signer's certificate. Both overloads are iterators, so the document is opened only when
 * enumeration starts and disposed when it ends; the stream must stay readable until then. The
 * second overload pairs each certificate with the next name from signNameList in page and
 * annotation order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using global::PdfSharp.Pdf.IO;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business;

public class PdfSharpDigitalSignatureBiz : IPdfSharpDigitalSignatureBiz
{
    public IEnumerable<X509Certificate2> ExtractCertificates(Stream file)
    {
        using var document = PdfReader.Open(file);
        foreach (var page in document.Pages)
        {
            var signatureAnnotations = GetSignatureAnnotations(page);
            foreach (var annotation in signatureAnnotations)
                yield return GetSignatureX509Certificate(annotation);
        }
    }

    public IEnumerable<(X509Certificate2, string)> ExtractCertificates(Stream file,
        IList<string> signNameList)
    {
        using var document = PdfReader.Open(file);
        var indexSign = -1;
        foreach (var page in document.Pages)
        {
            var signatureAnnotations = GetSignatureAnnotations(page);
            foreach (var annotation in signatureAnnotations)
                yield return (GetSignatureX509Certificate(annotation), signNameList[++indexSign]);
        }
    }

    private IEnumerable<global::PdfSharp.Pdf.Annotations.PdfAnnotation> GetSignatureAnnotations(
        global::PdfSharp.Pdf.PdfPage page)
    {
        return page.Annotations.OfType<global::PdfSharp.Pdf.Annotations.PdfAnnotation>()
            .Where(annotation =>
                annotation.Elements.GetString("/Subtype") == "/Widget" && annotation.Elements.GetString("/FT") == "/Sig"
                && GetSignatureValue(annotation) != null);
    }

    private static global::PdfSharp.Pdf.PdfDictionary? GetSignatureValue(
        global::PdfSharp.Pdf.Annotations.PdfAnnotation annotation)
    {
        var item = annotation.Elements["/V"];
        // /V may be stored as an indirect reference, so it is resolved to the referenced object
        // before the dictionary cast.
        if (item is global::PdfSharp.Pdf.Advanced.PdfReference reference) item = reference.Value;
        return item as global::PdfSharp.Pdf.PdfDictionary;
    }

    private X509Certificate2 GetSignatureX509Certificate(global::PdfSharp.Pdf.Annotations.PdfAnnotation annotation)
    {
        // Not null here because GetSignatureAnnotations only passes annotations whose signature
        // value is a dictionary.
        var value = GetSignatureValue(annotation)!;
        var content = value.Elements.GetString("/Contents");
        var signedCms = new System.Security.Cryptography.Pkcs.SignedCms(); // Mono's X509Certificate2 doesn't read PKCS#7
        signedCms.Decode(ConvertToBytes(content));
        // Only the first signer's certificate is returned; any further signers in the same CMS
        // blob are ignored.
        return signedCms.SignerInfos[0].Certificate;
    }

    private byte[] ConvertToBytes(string text)
    {
        var length = text.Length;
        var bytes = new byte[length];

        for (var i = 0; i < length; i++) bytes[i] = (byte)text[i];

        return bytes;
    }
}
