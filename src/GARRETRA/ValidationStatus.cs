namespace GARRETRA
{
    /// <summary>
    /// Outcome of verifying one signer or a whole document; Good is the all-good value.
    /// </summary>
    public enum ValidationStatus
    {
        /// <summary>
        /// Good is zero, so a new or default CertificateValidationForSignResult reads as Good until
        /// it is set.
        /// </summary>
        Good,
        Untrust,
        Fail
    }

    /// <summary>
    /// Status and message for one signer, as SignerCertificateValidationAndSignVerify returns it.
    /// </summary>
    public struct CertificateValidationForSignResult
    {
        public ValidationStatus status;
        public string message;
    }
}
