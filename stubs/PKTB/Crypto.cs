// Stand-in for the PKTB crypto library, which no registry serves. Each member does its real work
// with .NET and BouncyCastle: digests, RSA PKCS#1 signatures, CMS enveloped data, AES, and the
// CMS signatures inside PDF files. The Windows certificate dialog and the token are replaced by
// CertificatePicker over Mono's certificate stores ("My", and "Token" for the token).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace PKTB
{
    public enum HashAlg { SHA1, SHA256, SHA384, SHA512 }

    public enum WinStoreType { All }

    public enum SymmetricAlgorithms { AES_CBC128, AES_ECB128, AES_CBC192, AES_ECB192, AES_CBC256, AES_ECB256 }

    public enum InputConfigType { XML }

    public class SignerInfo
    {
        public X509Certificate2 SigningCertificate { get; set; }
        public DateTime SignDate { get; set; }
    }

    public class Crypto
    {
        /// <summary>The certificate the last picker call returned; CmsDecrypt uses its private key.</summary>
        private X509Certificate2 pickedCertificate;

        public byte[] GetDigest(byte[] data, HashAlg hashAlg)
        {
            using (HashAlgorithm hash = HashAlgorithm.Create(hashAlg.ToString()))
                return hash.ComputeHash(data);
        }

        public byte[] Sign(byte[] data, X509Certificate2 certificate, HashAlg hashAlg)
        {
            var signer = SignerUtilities.GetSigner(hashAlg + "withRSA");
            signer.Init(true, PrivateKey(certificate));
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        public bool Verify(byte[] data, X509Certificate2 certificate, byte[] signature, HashAlg hashAlg)
        {
            var signer = SignerUtilities.GetSigner(hashAlg + "withRSA");
            signer.Init(false, DotNetUtilities.FromX509Certificate(certificate).GetPublicKey());
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(signature);
        }

        public SignerInfo[] PDFExtractSignerInfo(byte[] pdf)
        {
            var signers = new List<SignerInfo>();
            foreach (CmsSignedData signedData in PdfSignatures(pdf))
            {
                foreach (Org.BouncyCastle.Cms.SignerInformation signer in signedData.GetSignerInfos().GetSigners())
                {
                    var certificate = SignerCertificate(signedData, signer);
                    var signingTime = signer.SignedAttributes?[PkcsObjectIdentifiers.Pkcs9AtSigningTime];
                    signers.Add(new SignerInfo
                    {
                        SigningCertificate = new X509Certificate2(certificate.GetEncoded()),
                        SignDate = signingTime == null ? DateTime.MinValue
                            : Org.BouncyCastle.Asn1.Cms.Time.GetInstance(signingTime.AttrValues[0]).Date.ToLocalTime()
                    });
                }
            }
            return signers.ToArray();
        }

        /// <summary>True when the PDF holds at least one signature and every one of them verifies.</summary>
        public bool PDFVerify(byte[] pdf)
        {
            var signatures = PdfSignatures(pdf).ToList();
            return signatures.Count > 0 && signatures.All(signedData =>
                signedData.GetSignerInfos().GetSigners().Cast<Org.BouncyCastle.Cms.SignerInformation>().All(signer =>
                    signer.Verify(SignerCertificate(signedData, signer))));
        }

        private static Org.BouncyCastle.X509.X509Certificate SignerCertificate(CmsSignedData signedData, Org.BouncyCastle.Cms.SignerInformation signer)
        {
            return signedData.GetCertificates("Collection").GetMatches(signer.SignerID).Cast<Org.BouncyCastle.X509.X509Certificate>().First();
        }

        /// <summary>
        /// Each /ByteRange [a b c d] of the file names the signed bytes; the gap between them holds
        /// the /Contents hex string, a detached CMS SignedData over those bytes.
        /// </summary>
        private static IEnumerable<CmsSignedData> PdfSignatures(byte[] pdf)
        {
            string text = Encoding.GetEncoding(28591).GetString(pdf);
            foreach (Match match in Regex.Matches(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]"))
            {
                int[] range = Enumerable.Range(1, 4).Select(i => int.Parse(match.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
                byte[] signedBytes = pdf.Skip(range[0]).Take(range[1]).Concat(pdf.Skip(range[2]).Take(range[3])).ToArray();
                string contents = text.Substring(range[0] + range[1], range[2] - range[0] - range[1]).Trim().TrimStart('<').TrimEnd('>');
                yield return new CmsSignedData(new CmsProcessableByteArray(signedBytes), Hex.Decode(contents));
            }
        }

        public byte[] CmsEncrypt(byte[] data, X509Certificate2 recipient)
        {
            var generator = new CmsEnvelopedDataGenerator();
            generator.AddKeyTransRecipient(DotNetUtilities.FromX509Certificate(recipient));
            return generator.Generate(new CmsProcessableByteArray(data), CmsEnvelopedGenerator.Aes256Cbc).GetEncoded();
        }

        public byte[] CmsDecrypt(byte[] data)
        {
            if (pickedCertificate == null)
                throw new InvalidOperationException("No certificate has been chosen for decryption.");
            var certificate = DotNetUtilities.FromX509Certificate(pickedCertificate);
            var recipientId = new RecipientID { Issuer = certificate.IssuerDN, SerialNumber = certificate.SerialNumber };
            RecipientInformation recipient = new CmsEnvelopedData(data).GetRecipientInfos().GetFirstRecipient(recipientId);
            if (recipient == null)
                throw new CryptographicException("The data is not encrypted for the chosen certificate.");
            return recipient.GetContent(PrivateKey(pickedCertificate));
        }

        public byte[] SymmetricEncrypt(byte[] key, SymmetricAlgorithms algorithm, byte[] data, byte[] iv)
        {
            return Symmetric(key, algorithm, data, iv, true);
        }

        public byte[] SymmetricDecrypt(byte[] key, SymmetricAlgorithms algorithm, byte[] data, byte[] iv)
        {
            return Symmetric(key, algorithm, data, iv, false);
        }

        /// <summary>AES in the named mode and key size; the first block of iv is the IV.</summary>
        private static byte[] Symmetric(byte[] key, SymmetricAlgorithms algorithm, byte[] data, byte[] iv, bool encrypt)
        {
            string name = algorithm.ToString();
            if (key.Length * 8 != int.Parse(name.Substring(7), CultureInfo.InvariantCulture))
                throw new CryptographicException("The key does not fit " + name + ".");
            using (Aes aes = Aes.Create())
            {
                aes.Mode = name.Contains("ECB") ? CipherMode.ECB : CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = iv.Take(aes.BlockSize / 8).ToArray();
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public X509Certificate2 GetCertificateFromWindowsByUI(WinStoreType storeType)
        {
            return pickedCertificate = CertificatePicker.Pick(StoreName.My.ToString());
        }

        public X509Certificate2 GetCertificateFromTokenByUI()
        {
            return pickedCertificate = CertificatePicker.Pick("Token");
        }

        public string UnicodeToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>Reads the time back from a token that TSAClient.SignTst issued.</summary>
        public DateTime TstExtractTime(string token)
        {
            var document = new XmlDocument();
            document.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(token)));
            return XmlConvert.ToDateTime(document.SelectSingleNode("/TimeStampToken/GenTime").InnerText, XmlDateTimeSerializationMode.Local);
        }

        private static Org.BouncyCastle.Crypto.AsymmetricKeyParameter PrivateKey(X509Certificate2 certificate)
        {
            return DotNetUtilities.GetRsaKeyPair((RSA)certificate.PrivateKey).Private;
        }
    }
}
