using System.Collections.Generic;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

namespace Fenbeto.Econtent.Ecm.Library.IO.Entities
{
    /// <summary>
    /// Validity of each signature of a file
    /// </summary>
    public class SignaturesValidatedFileEntity
    {
        public SignaturesValidatedFileEntity(List<DigitalSignatureStatus> signaturesStatus)
        {
            SignaturesStatus = signaturesStatus;
        }

        public List<DigitalSignatureStatus> SignaturesStatus { get; }
    }
}
