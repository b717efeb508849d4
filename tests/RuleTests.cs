using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Launcher;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using PKTB;
using SystemTools;
using Xunit;
using static ResourceStrings.StringTable;
using BcKeyUsage = Org.BouncyCastle.Asn1.X509.KeyUsage;

namespace GARRETRA.Tests
{
    /// <summary>The rules that the jobs rest on: the envelope, the document kinds, signers, encryption.</summary>
    public class RuleTests
    {
        private static readonly TestPki Pki = new TestPki();
        private static readonly List<VAClient.KeyUsage> SigningUsages = new List<VAClient.KeyUsage> { VAClient.KeyUsage.DigitalSignature, VAClient.KeyUsage.NonRepudiation };

        private static EncryptedSignedFormat Document(byte[] content, string format = "txt")
        {
            var document = new EncryptedSignedFormat { FileFormat = format, FileName = "doc." + format };
            document.Data.BinaryData = content;
            return document;
        }

        [Fact]
        public void Envelope_ReadsBackWhatWasWrittenAndRefusesAChangedOrForeignFile()
        {
            EncryptedSignedFormat written = Document(Encoding.UTF8.GetBytes("envelope content"));
            written.Data.Signed = true;
            written.Sign.Signer.Add(new Signer { date = "2026-01-02 03:04:05", Certificate = new byte[] { 1 }, Sign = new byte[] { 2 } });
            string path = Sandbox.File("doc.env", new byte[0]);
            Assert.Equal(0, written.Write(path));

            var read = new EncryptedSignedFormat();
            Assert.Equal(0, read.Read(path));
            Assert.Equal(written.Data.BinaryData, read.Data.BinaryData);
            Assert.Equal(("doc.txt", "txt", true, "2026-01-02 03:04:05"), (read.FileName, read.FileFormat, read.Data.Signed, read.Sign.Signer.Single().date));

            File.WriteAllText(path, File.ReadAllText(path).Replace("2026-01-02", "2026-01-03"));
            Assert.Equal(2, new EncryptedSignedFormat().Read(path));
            Assert.Equal(1, new EncryptedSignedFormat().Read(Sandbox.File("plain.txt", Encoding.UTF8.GetBytes("not an envelope"))));
        }

        [Fact]
        public void DocumentKind_PdfAndSignedBeforeEncryption()
        {
            EncryptedSignedFormat document = Document(new byte[1], "pdf");
            Assert.Equal(FileType.pdf, document.GetFileType());
            Assert.Equal(FileType.etc, Document(new byte[1], "docx").GetFileType());

            document.Sign.Format = "pdf";
            document.Data.Signed = true;
            Assert.False(document.SignBeforeEncrypt());
            document.Data.Encrypted = true;
            Assert.True(document.SignBeforeEncrypt());
            document.Sign.Format = "RSSpdf";
            Assert.False(document.SignBeforeEncrypt());
        }

        [Fact]
        public void HashAlgorithm_NameReadsBackAsTheAlgorithmThatWasSet()
        {
            var document = new EncryptedSignedFormat();
            Assert.Equal(HashAlg.SHA256, document.GetHashAlgorithm());
            foreach (HashAlg algorithm in Enum.GetValues(typeof(HashAlg)))
            {
                document.SetHashAlgorithm(algorithm);
                Assert.Equal(algorithm, document.GetHashAlgorithm());
            }
        }

        [Fact]
        public void PdfSigners_AreReadFromTheSignaturesInTheFile()
        {
            X509Certificate2 signer = TestPki.Load(Pki.IssuePfx("Pdf Signer"));
            string contents = new string('0', 8192);
            string text = "%PDF-1.4\n1 0 obj\n<< /Type /Sig /ByteRange [0000000000 0000000000 0000000000 0000000000] /Contents <" + contents + "> >>\nendobj\n%%EOF\n";
            int gapStart = text.IndexOf("/Contents <") + 10, gapEnd = text.IndexOf('>', gapStart) + 1;
            text = text.Replace("[0000000000 0000000000 0000000000 0000000000]", $"[{0:D10} {gapStart:D10} {gapEnd:D10} {text.Length - gapEnd:D10}]");
            byte[] signed = Encoding.ASCII.GetBytes(text.Remove(gapStart, gapEnd - gapStart));
            var generator = new CmsSignedDataGenerator();
            generator.AddSigner(DotNetUtilities.GetRsaKeyPair((System.Security.Cryptography.RSA)signer.PrivateKey).Private,
                DotNetUtilities.FromX509Certificate(signer), CmsSignedGenerator.DigestSha256);
            generator.AddCertificates(Org.BouncyCastle.X509.Store.X509StoreFactory.Create("Certificate/Collection",
                new Org.BouncyCastle.X509.Store.X509CollectionStoreParameters(new[] { DotNetUtilities.FromX509Certificate(signer) })));
            string signature = Hex.ToHexString(generator.Generate(new CmsProcessableByteArray(signed), false).GetEncoded());
            EncryptedSignedFormat document = Document(Encoding.ASCII.GetBytes(text.Replace("<" + contents, "<" + signature + contents.Substring(signature.Length))), "pdf");

            SignInfo info = Assert.Single(document.GetSignerList());
            Assert.Equal(signer.Thumbprint, info.cert.Thumbprint);
            Assert.True(Math.Abs((DateTime.Parse(info.date) - DateTime.Now).TotalMinutes) < 5);
        }

        private static CertificateValidationForSignResult CheckSigner(X509Certificate2 certificate, DateTime signedDate)
        {
            return (CertificateValidationForSignResult)Ui.Call(new EncryptedSignedFormat(), "SignerCertificateValidationAndSignVerify", certificate, SigningUsages, signedDate);
        }

        [Fact]
        public void Signer_DateAndRevocationDecideTheStatus()
        {
            X509Certificate2 good = TestPki.Load(Pki.IssuePfx("Good Signer"));
            Assert.Equal(ValidationStatus.Good, CheckSigner(good, DateTime.Now).status);
            Assert.Equal(ValidationStatus.Fail, CheckSigner(good, good.NotBefore.AddDays(-1)).status);

            X509Certificate2 expired = TestPki.Load(Pki.IssuePfx("Expired Signer", notBefore: DateTime.UtcNow.AddDays(-9), notAfter: DateTime.UtcNow.AddDays(-2)));
            Assert.Equal(ValidationStatus.Good, CheckSigner(expired, DateTime.Now.AddDays(-5)).status);

            X509Certificate2 revoked = TestPki.Load(Pki.IssuePfx("Revoked Signer"));
            Pki.Revoke(revoked, DateTime.Now.AddHours(-1));
            Assert.Equal(ValidationStatus.Good, CheckSigner(revoked, DateTime.Now.AddHours(-2)).status);
            Assert.Equal(ValidationStatus.Fail, CheckSigner(revoked, DateTime.Now).status);

            X509Certificate2 wrongUsage = TestPki.Load(Pki.IssuePfx("Encipher Signer", BcKeyUsage.DigitalSignature | BcKeyUsage.KeyEncipherment));
            Assert.Equal(ValidationStatus.Untrust, CheckSigner(wrongUsage, DateTime.Now).status);
        }

        /// <summary>A document with that many signatures of one new signer.</summary>
        private static EncryptedSignedFormat SignedDocument(string signerName, int signatures = 1)
        {
            X509Certificate2 signer = TestPki.Load(Pki.IssuePfx(signerName));
            EncryptedSignedFormat document = Document(Encoding.UTF8.GetBytes("signed data"));
            document.SetHashAlgorithm(HashAlg.SHA256);
            document.Data.Signed = true;
            var signature = new Signer
            {
                date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Certificate = signer.RawData,
                Sign = new Crypto().Sign(document.Data.BinaryData, signer, HashAlg.SHA256)
            };
            document.Sign.Signer.AddRange(Enumerable.Repeat(signature, signatures));
            return document;
        }

        [Fact]
        public void Verify_FailsOnceTheSignedDataChanges()
        {
            EncryptedSignedFormat document = SignedDocument("Changed Data Signer");
            document.Data.BinaryData[0] ^= 1;
            ValidationStatus? result = null;
            document.SignVerifyAsync(status => result = status, null);
            Assert.True(Ui.WaitFor(() => result.HasValue));
            Assert.Equal(ValidationStatus.Fail, result);
        }

        [Fact]
        public void Verify_ASecondRunCancelsTheFirstAndGetsNoneOfItsResults()
        {
            EncryptedSignedFormat document = SignedDocument("Twice Verified Signer", 3);
            var firstRunBusy = new System.Threading.ManualResetEventSlim();
            document.SignVerifyAsync(null, (index, valid, result) => { firstRunBusy.Set(); System.Threading.Thread.Sleep(1500); });
            Assert.True(firstRunBusy.Wait(20000));

            var verified = new System.Collections.Concurrent.ConcurrentQueue<int>();
            var completed = new System.Collections.Concurrent.ConcurrentQueue<ValidationStatus>();
            document.SignVerifyAsync(completed.Enqueue, (index, valid, result) => verified.Enqueue(index));
            Assert.True(Ui.WaitFor(() => completed.Count > 0));
            System.Threading.Thread.Sleep(2000);

            Assert.Equal(new[] { 0, 1, 2 }, verified);
            Assert.Equal(ValidationStatus.Good, Assert.Single(completed));
        }

        [Fact]
        public void EncryptProfile_RefusesExpiredWrongUsageAndRevokedRecipients()
        {
            X509Certificate2 revoked = TestPki.Load(Pki.IssuePfx("Revoked Recipient"));
            Pki.Revoke(revoked, DateTime.Now.AddDays(-1));
            X509Certificate2[] refused =
            {
                TestPki.Load(Pki.IssuePfx("Expired Recipient", notBefore: DateTime.UtcNow.AddDays(-9), notAfter: DateTime.UtcNow.AddDays(-2))),
                TestPki.Load(Pki.IssuePfx("Signature Recipient", BcKeyUsage.DigitalSignature | BcKeyUsage.NonRepudiation)),
                revoked
            };
            byte[] content = Encoding.UTF8.GetBytes("to encrypt");
            Program.EncryptedFormats = new[] { Document(content) };
            using (var form = new EncryptForm())
            using (var dialogs = new Dialogs())
            {
                Assert.All(refused, certificate => Assert.False((bool)Ui.Call(form, "EncryptProfile", certificate)));
                Assert.Equal(3, dialogs.Messages.Distinct().Count());
            }
            Assert.False(Program.EncryptedFormats[0].Data.Encrypted);
            Assert.Equal(content, Program.EncryptedFormats[0].Data.BinaryData);

            using (var form = new EncryptForm())
                Assert.True((bool)Ui.Call(form, "EncryptProfile", TestPki.Load(Pki.IssuePfx("Encipher Recipient", BcKeyUsage.KeyEncipherment))));
            Assert.True(Program.EncryptedFormats[0].Data.Encrypted);
        }

        [Fact]
        public void EncryptionKey_PasswordAlphabetAndKeyLengths()
        {
            using (var form = new EncryptForm())
            {
                string password = form.CreatePassword(2000);
                Assert.Equal(2000, password.Length);
                Assert.All(password, c => Assert.Contains(c, "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ!$#@"));
                Assert.Equal("", form.CreatePassword(0));
                Assert.Equal(new[] { 128, 128, 192, 192, 256, 256 }, Enum.GetValues(typeof(SymmetricAlgorithms)).Cast<SymmetricAlgorithms>()
                    .OrderBy(a => a.ToString().Substring(7)).Select(a => (int)Ui.Call(form, "GetKeyLenByAln", a)));
            }
        }

        [Fact]
        public void ValuesByKey_AreTheValuesOfEachMatchingNameInEitherSeparator()
        {
            string text = "CN=Ali" + GetString(38744) + "O=Company" + GetString(38750) + "cn=Reza";
            Assert.Equal(new[] { "Ali", "Reza" }, ShellHelper.GetValuesByKey(text, "Cn"));
            Assert.Empty(ShellHelper.GetValuesByKey(text, "SN"));
        }
    }
}
