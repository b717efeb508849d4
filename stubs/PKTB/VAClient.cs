// Stand-in for PKTB's validation-authority client. The CA's OCSP responder and CRL distribution
// points are servers this machine does not have: every answer comes from the certificate, the
// X509Chain of Mono's stores, and the CRL files (DER or PEM) in the folder that the environment
// variable PKTB_CRL_FOLDER names. A certificate that no CRL lists is good.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace PKTB
{
    public class VAClient
    {
        public enum KeyUsage
        {
            DigitalSignature = X509KeyUsageFlags.DigitalSignature,
            NonRepudiation = X509KeyUsageFlags.NonRepudiation,
            KeyEncipherment = X509KeyUsageFlags.KeyEncipherment
        }

        public enum CertificateStatus { Good, Revoked, Unknown }

        public enum CertificateValidationStatus
        {
            Good,
            OK = Good,
            PeriodValidationFailed,
            KeyUsageValidationFailed,
            ChainValidationFailed,
            IntgrityValidationFailed,
            OCSPValidationRevoked,
            OCSPValidationUnKnown,
            OCSPValidationException,
            CRLValidationRevoked,
            CRLAndOCSPValidationError,
            ValidationException
        }

        public class CertificateValidationClass
        {
            public CertificateValidationStatus certificateValidationStatus;
            public DateTime revocationTime;
        }

        /// <summary>True when every asked usage is in the certificate's key-usage extension and,
        /// where extendedKeyUsages is given, every OID in it is in the enhanced-key-usage extension.</summary>
        public bool ValidateCertificateByKeyUsage(X509Certificate2 certificate, List<KeyUsage> keyUsages, List<string> extendedKeyUsages)
        {
            var usage = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            if (usage == null || keyUsages.Any(u => (usage.KeyUsages & (X509KeyUsageFlags)u) == 0))
                return false;
            if (extendedKeyUsages == null)
                return true;
            var enhanced = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            return enhanced != null && extendedKeyUsages.All(oid => enhanced.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Any(o => o.Value == oid));
        }

        public List<Classes.OCSPResponseStatus> ValidateCertificateByOCSP(List<X509Certificate2> certificates, string responderUrl)
        {
            return certificates.Select(certificate =>
            {
                DateTime? revoked = RevocationTime(certificate);
                return new Classes.OCSPResponseStatus
                {
                    CertificateStatus = revoked.HasValue ? CertificateStatus.Revoked : CertificateStatus.Good,
                    RevocationTime = revoked ?? DateTime.MinValue
                };
            }).ToList();
        }

        public List<Classes.CRLRevocationStatus> ValidateCertificateByCRL(List<X509Certificate2> certificates, string crlUrl)
        {
            return certificates.Select(certificate =>
            {
                DateTime? revoked = RevocationTime(certificate);
                return new Classes.CRLRevocationStatus { IsValid = !revoked.HasValue, RevocationTime = revoked ?? DateTime.MinValue };
            }).ToList();
        }

        /// <summary>Validity period, key usage, chain, then revocation; the first failure is the answer.</summary>
        public CertificateValidationClass ValidateCertificateEntirely(X509Certificate2 certificate, List<KeyUsage> keyUsages)
        {
            var result = new CertificateValidationClass { certificateValidationStatus = CertificateValidationStatus.Good };
            try
            {
                DateTime now = DateTime.Now;
                if (now < certificate.NotBefore || now > certificate.NotAfter)
                    result.certificateValidationStatus = CertificateValidationStatus.PeriodValidationFailed;
                else if (!ValidateCertificateByKeyUsage(certificate, keyUsages, null))
                    result.certificateValidationStatus = CertificateValidationStatus.KeyUsageValidationFailed;
                else if (!BuildChain(certificate))
                    result.certificateValidationStatus = CertificateValidationStatus.ChainValidationFailed;
                else if (RevocationTime(certificate) is DateTime revoked)
                {
                    result.certificateValidationStatus = CertificateValidationStatus.CRLValidationRevoked;
                    result.revocationTime = revoked;
                }
            }
            catch (Exception)
            {
                result.certificateValidationStatus = CertificateValidationStatus.ValidationException;
            }
            return result;
        }

        private static bool BuildChain(X509Certificate2 certificate)
        {
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(certificate);
        }

        /// <summary>The revocation time of the certificate in a CRL of its issuer, or null.</summary>
        private static DateTime? RevocationTime(X509Certificate2 certificate)
        {
            string folder = Environment.GetEnvironmentVariable("PKTB_CRL_FOLDER");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            var bcCertificate = DotNetUtilities.FromX509Certificate(certificate);
            var parser = new X509CrlParser();
            foreach (string file in Directory.GetFiles(folder))
            {
                foreach (X509Crl crl in parser.ReadCrls(File.ReadAllBytes(file)))
                {
                    if (!crl.IssuerDN.Equivalent(bcCertificate.IssuerDN))
                        continue;
                    X509CrlEntry entry = crl.GetRevokedCertificate(bcCertificate.SerialNumber);
                    if (entry != null)
                        return entry.RevocationDate.ToLocalTime();
                }
            }
            return null;
        }
    }
}

namespace PKTB.Classes
{
    public class OCSPResponseStatus
    {
        public VAClient.CertificateStatus CertificateStatus;
        public DateTime RevocationTime;
    }

    public class CRLRevocationStatus
    {
        public bool IsValid;
        public DateTime RevocationTime;
    }
}
