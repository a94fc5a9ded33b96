using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces
{
    /// <summary>
    /// Both overloads read the certificates from a PDF supplied as a stream. The second pairs each
    /// certificate with a name from signNameList.
    /// </summary>
    public interface IPdfSharpDigitalSignatureBiz
    {
        /// <summary>
        /// Obtaining the signature certificate.
        /// </summary>
        /// <param name="file">PDF file</param>
        /// <returns>List of signature certificate.</returns>
        System.Collections.Generic.IEnumerable<X509Certificate2> ExtractCertificates(System.IO.Stream file);

        /// <summary>
        /// Obtaining the signature certificate.
        /// </summary>
        /// <param name="file">PDF file</param>
        /// <returns>List of signature certificate with signature name.</returns>
        System.Collections.Generic.IEnumerable<(X509Certificate2, string)> ExtractCertificates(
            System.IO.Stream file, IList<string> signNameList);
    }
}
