using System.Security.Cryptography.X509Certificates;

namespace GARRETRA
{
    /// <summary>
    /// One signer of a document: its certificate and its signing date ("yyyy-MM-dd HH:mm:ss").
    /// </summary>
    public class SignInfo
    {
        public X509Certificate2 cert;
        /// <summary>
        /// Stored as text with no time zone. This fixed-width format sorts as strings in time
        /// order.
        /// </summary>
        public string date;
    }

    public enum FileType
    {
        pdf,
        etc
    }
}
