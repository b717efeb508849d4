/*
 * Holds the outcome of checking one certificate: a CertificateStatus value, a text for it, and a
 * nested record with the VAClient status and a revocation date.
 */
using System;
using PKTB;
namespace GARRETRA
{
    public class CertificateValidationResult
    {
        public enum CertificateStatus
        {
            Good,
            Expired,
            UsageNotMatched,
            OCSPCheckFailed,
            ChainValidationError,
            CRLCheckFailed,
            Exception
        }
        public class ValidationCheckClass
        {
            public VAClient.CertificateStatus ValidationCheckResult;
            public DateTime RevokedDate;
        }

        public CertificateStatus Status;
        public string StatusText;
        public ValidationCheckClass ValidationCheck;
        /// <summary>
        /// ValidationCheck is created here, so it is never null on a newly built result.
        /// </summary>
        public CertificateValidationResult()
        {
            ValidationCheck = new ValidationCheckClass();
        }
    }
}
