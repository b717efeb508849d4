namespace GARRETRA
{
    /// <summary>
    /// Event-log source and the messages written under it.
    /// </summary>
    internal static class Strings
    {
        public const string MySource = "GARRETRA";
        /// <summary>
        /// Ends with a space because the exception message is appended directly after it.
        /// </summary>
        public const string ErrorReadingCertificateFile = "Error reading the certificate file: ";
    }
}
