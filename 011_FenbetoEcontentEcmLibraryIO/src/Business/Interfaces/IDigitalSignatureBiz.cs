using System.Security.Cryptography.X509Certificates;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces
{
    public interface IDigitalSignatureBiz
    {
        /// <summary>
        /// Check if the document has signature.
        /// </summary>
        /// <param name="fileFullPath">Full path of file.</param>
        /// <returns>The file has signature? (true/false).</returns>
        bool HasSignature(string fileFullPath);

        /// <summary>
        /// Get only certificate from PDF by  index (signature only).
        /// </summary>
        /// <param name="fileFullPath">Full path of file.</param>
        /// <param name="index">The index of certificate searched.</param>
        /// <returns>The certificate.</returns>
        X509Certificate2 GetCertificateByIndex(string fileFullPath, int index);
        /// <summary>
        /// Reports validity only, for the signatures found in the file at fileFullPath.
        /// </summary>
        SignaturesValidatedFileEntity GetSignaturesValidity(string fileFullPath);
        (System.Collections.Generic.IEnumerable<SignaturesDetailsEntity>, SignaturesValidatedFileEntity) GetSignaturesDetailsAndValidity(string fileFullPath);
    }
}
