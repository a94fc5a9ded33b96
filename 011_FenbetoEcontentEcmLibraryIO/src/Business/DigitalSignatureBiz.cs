/*
 * Reports whether a PDF is signed, extracts signer certificates and grades each signature. Every
 * public method loads the file through IFileStorageBiz as an in-memory stream and binds the single
 * shared PdfFileSignature to it. It then reads signature names, certificates, dates and integrity
 * from that bound document, so the bind must come before any other call on that object.
 * Certificates come from Aspose first, and from IPdfSharpDigitalSignatureBiz when Aspose yields no
 * certificate stream. ValidateSignature grades each signature by combining an integrity result,
 * chain building without and with online revocation, and a check of the signing date against the
 * certificate's validity window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Aspose.Pdf.Facades;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

// ReSharper disable once CheckNamespace
namespace Fenbeto.Econtent.Ecm.Library.IO.Business
{
    public class DigitalSignatureBiz : IDigitalSignatureBiz
    {
        /// <summary>
        /// Stateful reader shared by all methods: each call rebinds it, and later calls on it read
        /// whichever document was bound last.
        /// </summary>
        private readonly PdfFileSignature _pdfFileSignature;
        private readonly IFileStorageBiz _fileStorageBiz;
        private readonly IPdfSharpDigitalSignatureBiz _pdfSharpDigitalSignatureBiz;

        public DigitalSignatureBiz(IFileStorageBiz fileStorageBiz,
            IPdfSharpDigitalSignatureBiz pdfSharpDigitalSignatureBiz)
        {
            _pdfFileSignature = new PdfFileSignature();
            _fileStorageBiz = fileStorageBiz;
            _pdfSharpDigitalSignatureBiz = pdfSharpDigitalSignatureBiz;
        }

        /// <summary>
        /// True when the bound document lists at least one signature name; an unsigned PDF gives an
        /// empty list and so false.
        /// </summary>
        public bool HasSignature(string fileFullPath)
        {
            using (Stream file = _fileStorageBiz.GetStream(fileFullPath))
            {
                _pdfFileSignature.BindPdf(file);
                return _pdfFileSignature.GetSignNames().Count > 0;
            }
        }

        public X509Certificate2 GetCertificateByIndex(string fileFullPath, int index)
        {
            using (Stream file = _fileStorageBiz.GetStream(fileFullPath))
            {
                _pdfFileSignature.BindPdf(file);
                // Picks the name at the zero-based position index; an index past the end yields
                // null.
                string sigName = _pdfFileSignature.GetSignNames().Where((x, i) => index == i).FirstOrDefault();
                // If Aspose gives no certificate stream for that name, the same in-memory stream
                // goes to the PdfSharp extractor, and its certificate at the same position is
                // used, or null if it has fewer.
                return GetCertificateBySignName(sigName) ?? GetCertificateByIndexAndByPdfSharp(file, index);
            }
        }

        public SignaturesValidatedFileEntity GetSignaturesValidity(string fileFullPath)
        {
            using (Stream file = _fileStorageBiz.GetStream(fileFullPath))
            {
                // GetCertificates also binds _pdfFileSignature to this file, which the
                // VerifySigned and GetDateTime calls below rely on.
                IEnumerable<(X509Certificate2, string)> certificates = GetCertificates(file);
                List<DigitalSignatureStatus> signaturesStatus = new List<DigitalSignatureStatus>();
                foreach ((X509Certificate2 cert, string sigName) in certificates)
                {
                    // A signature whose integrity check fails is reported as IsInvalidCertificate
                    // without examining its certificate; statuses are collected in signature
                    // order.
                    DigitalSignatureStatus status = _pdfFileSignature.VerifySigned(sigName)
                        ? ValidateSignature(cert, _pdfFileSignature.GetDateTime(sigName))
                        : DigitalSignatureStatus.IsInvalidCertificate;
                    signaturesStatus.Add(status);
                }

                return new SignaturesValidatedFileEntity(signaturesStatus);
            }
        }

        public (IEnumerable<SignaturesDetailsEntity>, SignaturesValidatedFileEntity) GetSignaturesDetailsAndValidity(string fileFullPath)
        {
            List<SignaturesDetailsEntity> signaturesDetails = new List<SignaturesDetailsEntity>();
            using (Stream file = _fileStorageBiz.GetStream(fileFullPath))
            {
                IEnumerable<(X509Certificate2, string)> certificates = GetCertificates(file);
                List<DigitalSignatureStatus> signaturesStatus = new List<DigitalSignatureStatus>();
                foreach ((X509Certificate2 certificate, string sigName) in certificates)
                {
                    DateTime signDate = _pdfFileSignature.GetDateTime(sigName);
                    DigitalSignatureStatus status = _pdfFileSignature.VerifySigned(sigName)
                        ? ValidateSignature(certificate, signDate)
                        : DigitalSignatureStatus.IsInvalidCertificate;
                    signaturesStatus.Add(status);
                    // Both lists are filled in the same loop, so entry i of the details and status
                    // i of the result describe the same signature.
                    signaturesDetails.Add(new SignaturesDetailsEntity(certificate, signDate));
                }
                
                return (signaturesDetails, new SignaturesValidatedFileEntity(signaturesStatus));
            }
        }
        
        /// <summary>
        /// Builds the chain at the current time with online revocation checks for every certificate
        /// in it. chainStatus receives each problem found, and the return value tells whether the
        /// build reported no error. A UrlRetrievalTimeout of 1000 ticks is 0.1 ms.
        /// </summary>
        public static bool CertificateIsValid(X509Certificate2 certificate, ref X509ChainStatus[] chainStatus)
        {
            X509Chain chain = new X509Chain();            
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1000L);
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            bool returnValue = chain.Build(certificate);
            chainStatus = chain.ChainStatus;
            return returnValue;
        }

        /// <summary>
        /// True when any status entry carries the Revoked flag; other problems in the array are
        /// ignored.
        /// </summary>
        public static bool IsRevoked(X509ChainStatus[] chainStatus) =>
            chainStatus.Where(x => x.Status == X509ChainStatusFlags.Revoked).Select(x => x).ToArray().Length > 0;

        /// <summary>
        /// Runs the online chain build of CertificateIsValid, ignores its boolean result and looks
        /// only for a Revoked entry in the statuses.
        /// </summary>
        public static bool IsRevoked(X509Certificate2 certificate)
        {
            X509ChainStatus[] chainStatus = new X509ChainStatus[]{};
            CertificateIsValid(certificate, ref chainStatus);
            
            return chainStatus.Where(x => x.Status == X509ChainStatusFlags.Revoked).Select(x => x).ToArray().Length > 0;
        }

        /// <summary>
        /// Pairs each signature's certificate with its name, in document order. As soon as one
        /// signature has no Aspose certificate stream, the pairs gathered so far are dropped and
        /// the PdfSharp extractor is asked for all of them, given the full list of names.
        /// </summary>
        private IEnumerable<(X509Certificate2, string)> GetCertificates(Stream file)
        {
            var certificates = new List<(X509Certificate2, string)>();

            _pdfFileSignature.BindPdf(file);
            
            IList<string> signNames = _pdfFileSignature.GetSignNames();
            foreach (string sigName in signNames)
            {
                Stream certStream = _pdfFileSignature.ExtractCertificate(sigName);
                if (certStream == null) { return _pdfSharpDigitalSignatureBiz.ExtractCertificates(file, signNames.ToArray()); }
                
                certificates.Add((ConvertCertStreamToX509Certificate(certStream), sigName));
            }

            return certificates;
        }

        private X509Certificate2 GetCertificateBySignName(string sigName)
        {
            Stream certStream = _pdfFileSignature.ExtractCertificate(sigName);
            if (certStream == null) { return null; }

            return ConvertCertStreamToX509Certificate(certStream);
        }

        private X509Certificate2 GetCertificateByIndexAndByPdfSharp(Stream file, int index)
        {
            return _pdfSharpDigitalSignatureBiz.ExtractCertificates(file)
                .Where((x, i) => index == i)
                .FirstOrDefault();
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure decides the result. An untrusted chain
        /// or a signing date outside NotBefore..NotAfter gives IsInvalidCertificate, then unknown
        /// revocation gives CannotCheckRevoke, then a revocation gives IsRevoked. A chain reporting
        /// both unknown revocation and Revoked therefore yields CannotCheckRevoke. Example: with a
        /// trusted chain, a signing date one day before NotBefore still returns
        /// IsInvalidCertificate.
        /// </summary>
        private DigitalSignatureStatus ValidateSignature(X509Certificate2 certificate, DateTime signDate)
        {
            if (!IsValidCertificate(certificate)) { return DigitalSignatureStatus.IsInvalidCertificate; }

            X509ChainStatus[] chainStatus = new X509ChainStatus[]{};
            BuildChainCertificate(certificate, ref chainStatus);

            if (signDate < certificate.NotBefore || signDate > certificate.NotAfter)
            {
                return DigitalSignatureStatus.IsInvalidCertificate;
            }

            if (CheckHasStatus(chainStatus, X509ChainStatusFlags.RevocationStatusUnknown))
            {
                return DigitalSignatureStatus.CannotCheckRevoke;
            }

            if (CheckHasStatus(chainStatus, X509ChainStatusFlags.Revoked)) { return DigitalSignatureStatus.IsRevoked; }

            return DigitalSignatureStatus.IsOk;
        }

        private bool CheckHasStatus(X509ChainStatus[] chainStatus, X509ChainStatusFlags chainStatusFlag)
        {
            return Array.Exists(chainStatus, x => x.Status == chainStatusFlag);
        }

        /// <summary>
        /// Tests chain trust without revocation lookups. A chain whose only problem is NotTimeValid
        /// still counts as valid, so a certificate that expired after signing passes here;
        /// ValidateSignature judges the signing time separately. A CryptographicException from
        /// Build yields false.
        /// </summary>
        private bool IsValidCertificate(X509Certificate2 certificate)
        {
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1000L);
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            try
            {
                var isChainOk = chain.Build(certificate);
                if (chain.ChainStatus.Length == 1 &&
                    chain.ChainStatus[0].Status == X509ChainStatusFlags.NotTimeValid) { return true; }

                return isChainOk;
            }
            catch (System.Security.Cryptography.CryptographicException) { return false; }
        }

        /// <summary>
        /// Uses the same online policy as CertificateIsValid; ValidateSignature needs only the
        /// statuses, so the Build result is not kept.
        /// </summary>
        private void BuildChainCertificate(X509Certificate2 certificate, ref X509ChainStatus[] chainStatus)
        {
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1000L);
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            chain.Build(certificate);
            chainStatus = chain.ChainStatus;
        }

        /// <summary>
        /// Reads the whole stream, sized by its Length, into a byte array and builds the
        /// certificate from it. The stream is disposed here, so callers must not use it afterwards.
        /// </summary>
        private X509Certificate2 ConvertCertStreamToX509Certificate(Stream cerStream)
        {
            byte[] derCert = new byte[cerStream.Length];
            cerStream.Read(derCert, 0, derCert.Length);
            X509Certificate2 certificate = new X509Certificate2(derCert);
            cerStream.Flush();
            cerStream.Dispose();
            return certificate;
        }
    }
}
