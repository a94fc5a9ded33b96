namespace Fenbeto.Econtent.Ecm.Library.IO.Enums
{
    public enum DigitalSignatureStatus
    {
        /// <summary>
        /// None is 0, so it is the value of an unset status.
        /// </summary>
        None,

        /// <summary>
        /// The certificate is not valid. 
        /// Possible errors:
        /// * Chain is uncomplete
        /// </summary>
        IsInvalidCertificate,

        /// <summary>
        /// Cannot check if certificate is revoked.
        /// </summary>
        CannotCheckRevoke,

        /// <summary>
        /// The certificate is revoked
        /// </summary>
        IsRevoked,
        IsOk,
    }
}
