using System;
using System.Security.Cryptography.X509Certificates;

namespace Fenbeto.Econtent.Ecm.Library.IO.Entities
{
    /// <summary>
    /// Certificate and date of one signature
    /// </summary>
    public class SignaturesDetailsEntity
    {
        public SignaturesDetailsEntity(X509Certificate2 certificate, DateTime signDate)
        {
            Certificate = certificate;
            SignDate = signDate;
        }

        public X509Certificate2 Certificate { get; }
        public DateTime SignDate { get; }
    }
}
