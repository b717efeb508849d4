using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Launcher;
using PKTB;
using Xunit;
using static ResourceStrings.StringTable;

namespace GARRETRA.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Static, so one TestPki serves every test here, although xUnit builds a new instance of
        /// the class for each test.
        /// </summary>
        private static readonly TestPki Pki = new TestPki();
        /// <summary>
        /// New bytes for each test, so a hash, signature or plaintext match cannot come from a file
        /// left by another test.
        /// </summary>
        private readonly byte[] content = Encoding.UTF8.GetBytes("document " + Guid.NewGuid());

        public DocumentTests()
        {
            // The first touch of Sandbox runs its static constructor, which moves the registry,
            // the certificate stores and the working folder into the scratch folder before any
            // form exists.
            Sandbox.Ensure();
        }

        [Fact]
        public void OpenFiles_ReadsEachDroppedFileAndSetsTheButtons()
        {
            string one = Sandbox.File("one.txt", content);
            using (MailForm form = Documents.Open(one))
            {
                Assert.Equal(content, Program.EncryptedFormats.Single().Data.BinaryData);
                Assert.Equal("one.txt", Ui.Get<LinkLabel>(form, "linkLabelFileName").Text);
                Assert.True(Ui.Get<Button>(form, "btnEncrypt").Enabled);
                Assert.False(Ui.Get<Button>(form, "btnDecrypt").Enabled);
            }
            // With two documents, encryption is off but signing stays on, and dgSign holds one
            // item per file.
            using (MailForm form = Documents.Open(one, Sandbox.File("two.txt", new byte[] { 2 })))
            {
                Assert.Equal(new[] { "one.txt", "two.txt" }, Program.EncryptedFormats.Select(f => f.FileName));
                Assert.Equal(2, Ui.Get<ContextMenuStrip>(form, "dgSign").Items.Count);
                Assert.False(Ui.Get<Button>(form, "btnEncrypt").Enabled);
                Assert.True(Ui.Get<Button>(form, "btnAddSign").Enabled);
            }
        }

        [Fact]
        public void AddSignature_AddsASignerWithCertificateDateAndSignature()
        {
            using (MailForm form = Documents.Open(Sandbox.File("sign.txt", content)))
            {
                Documents.Sign(form, Pki.IssuePfx("Signer"));

                EncryptedSignedFormat document = Program.EncryptedFormats.Single();
                Signer signer = Assert.Single(document.Sign.Signer);
                var certificate = new X509Certificate2(signer.Certificate);
                Assert.Equal("CN=Signer", certificate.Subject);
                Assert.True(document.Data.Signed);
                // signer.date is parsed with the current culture and compared with local time.
                // Five minutes leaves room for a slow run.
                Assert.True(Math.Abs((DateTime.Parse(signer.date) - DateTime.Now).TotalMinutes) < 5);
                // The signature is checked over the raw document bytes with SHA-256 and the
                // signer's certificate.
                Assert.True(new Crypto().Verify(content, certificate, signer.Sign, HashAlg.SHA256));
                Assert.True(Ui.Get<Button>(form, "btnApply").Visible);
            }
        }

        [Fact]
        public void AddSignature_RefusesACertificateWithoutTheSigningKeyUsages()
        {
            using (MailForm form = Documents.Open(Sandbox.File("refuse.txt", content)))
            {
                // This certificate has only KeyEncipherment, so the signature must be refused: no
                // signer is added and Signed stays false.
                Dialogs dialogs = Documents.Sign(form, Pki.IssuePfx("Encipher only", Org.BouncyCastle.Asn1.X509.KeyUsage.KeyEncipherment));

                Assert.Empty(Program.EncryptedFormats.Single().Sign.Signer);
                Assert.False(Program.EncryptedFormats.Single().Data.Signed);
                // The message text is compared word for word, so any change to that wording fails
                // this test.
                Assert.Equal("인증서의 용도가 서명용이 아닌 다른용도 입니다.", dialogs.Messages.Single());
            }
        }

        [Fact]
        public void VerifySignatures_ShowsEachSignerAndTheResultHereAndInSignDetailForm()
        {
            using (MailForm form = Documents.Open(Sandbox.File("verify.txt", content)))
            {
                Documents.Sign(form, Pki.IssuePfx("Verified"));
                // Verification ends after Sign returns. Reading dgSign any earlier would miss its
                // result.
                Documents.WaitForVerification(form);

                ToolStripItem signer = Ui.Get<ContextMenuStrip>(form, "dgSign").Items[0];
                Assert.Equal(GetString(12826), signer.ToolTipText);
                // The item's Tag carries the signer certificate.
                Assert.EndsWith("CN=Verified", ((X509Certificate2)signer.Tag).Subject);
                Assert.Equal(GetString(12858), Ui.Get<Label>(form, "lblAddVerifyCheck").Text);

                // Starts at Fail, so a detail form that never opens or never finishes still fails
                // the assertion.
                ValidationStatus detail = ValidationStatus.Fail;
                using (new Dialogs(dialog =>
                {
                    if (!(dialog is SignDetailForm signDetail))
                        return;
                    Ui.Click(signDetail, "button1_Click");
                    // btnStart coming back enabled is taken as the end of the detail form's own
                    // verification run.
                    Ui.WaitFor(() => Ui.Get<Button>(signDetail, "btnStart").Enabled);
                    detail = signDetail.VerifyStatus;
                    signDetail.Close();
                }))
                    Ui.Call(Ui.Get<PictureBox>(form, "pictureBoxFileSign"), "OnClick", EventArgs.Empty);
                Assert.Equal(ValidationStatus.Good, detail);
            }
        }

        [Fact]
        public void Save_WritesTheSignedEnvelopeBesideTheDocument()
        {
            string file = Sandbox.File("save.txt", content);
            using (MailForm form = Documents.Open(file))
            {
                // Yes to the save question is what writes the envelope file.
                Documents.Sign(form, Pki.IssuePfx("Saver"), DialogResult.Yes);

                var saved = new EncryptedSignedFormat();
                // The path is the document's folder, two resource strings and the base name
                // without its extension. Read must return 0 for it.
                Assert.Equal(0, saved.Read(Path.GetDirectoryName(file) + GetString(164) + "save" + GetString(8372)));
                Assert.Equal(content, saved.Data.BinaryData);
                Assert.Single(saved.Sign.Signer);
                // After saving, btnApply is hidden again, unlike after the unsaved signature in
                // the test above.
                Assert.False(Ui.Get<Button>(form, "btnApply").Visible);
            }
        }

        [Fact]
        public void Digest_ShowsMd5Sha1AndSha256OfTheDocument()
        {
            using (MailForm form = Documents.Open(Sandbox.File("digest.txt", content)))
            {
                string[] shown = null;
                using (new Dialogs(dialog =>
                {
                    if (dialog is DigestForm digest)
                    {
                        shown = new[] { digest.tbMD5.Text, digest.tbSHA1.Text, digest.tbSHA256.Text };
                        digest.Close();
                    }
                }))
                    Ui.Click(form, "digestToolStripMenuItem_Click");

                // The order MD5, SHA-1, SHA-256 must match tbMD5, tbSHA1, tbSHA256. GetString(194)
                // is stripped from BitConverter's hex before comparing.
                Assert.Equal(new HashAlgorithm[] { MD5.Create(), SHA1.Create(), SHA256.Create() }
                    .Select(hash => BitConverter.ToString(hash.ComputeHash(content)).Replace(GetString(194), "")), shown);
            }
        }

        [Fact]
        public void Report_ListsTheDocumentItsHashesAndEachSignersStatus()
        {
            using (MailForm form = Documents.Open(Sandbox.File("report.txt", content)))
            {
                Documents.Sign(form, Pki.IssuePfx("Reported"));
                Documents.WaitForVerification(form);
                string report = null;
                using (new Dialogs(dialog =>
                {
                    if (dialog is ReportForm reportForm)
                    {
                        report = reportForm.rtbReport.Text;
                        reportForm.Close();
                    }
                }))
                    Ui.Click(form, "btnReport_Click");

                string sha256 = BitConverter.ToString(SHA256.Create().ComputeHash(content)).Replace(GetString(194), "");
                Assert.Contains(GetString(15638) + sha256, report);
                Assert.Contains(GetString(2860) + GetString(12826), report);
                Assert.EndsWith(GetString(15794), report);
            }
        }

        [Fact]
        public void Report_PrintsEveryLineOverAsManyPagesAsItNeedsAndCentresACentredLine()
        {
            using (var report = new ReportForm())
            using (var page = new Bitmap(600, 400))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                // The first line is centred and the 99 lines after it are left-aligned, so the
                // report has 100 lines.
                report.rtbReport.SelectionAlignment = HorizontalAlignment.Center;
                report.rtbReport.SelectedText = "centred title of the report\n";
                report.rtbReport.SelectionAlignment = HorizontalAlignment.Left;
                report.rtbReport.SelectedText = string.Join("\n", Enumerable.Range(1, 99).Select(i => "line " + i));
                var margins = new Rectangle(100, 50, 400, 300);
                // Font.Height is taken as the print handler's line step. For example, at 13 pixels
                // a 300-pixel margin fits 23 lines, so 100 lines need 5 pages.
                int lineHeight = report.rtbReport.Font.Height, pages = 0;
                PrintPageEventArgs print;
                // Calls the handler the way PrintDocument does, until HasMorePages is false. The
                // cap of 50 stops a handler that never finishes.
                do
                {
                    graphics.Clear(Color.White);
                    print = new PrintPageEventArgs(graphics, margins, new Rectangle(0, 0, 600, 400), null);
                    Ui.Call(report, "printDocument1_PrintPage", null, print);
                    if (pages++ == 0)
                    {
                        // These are the columns with a dark pixel in the first line's band. The
                        // midpoint of the first and last is the title's centre, which should be
                        // near 300, the middle of the 100 to 500 margin.
                        int[] inked = Enumerable.Range(0, 600).Where(x => Enumerable.Range(margins.Top, lineHeight).Any(y => page.GetPixel(x, y).R < 128)).ToArray();
                        Assert.InRange((inked.First() + inked.Last()) / 2, 285, 315);
                    }
                }
                while (print.HasMorePages && pages < 50);

                // Ceiling of 100 lines over lines per page: (100 + n - 1) / n.
                Assert.Equal((100 + margins.Height / lineHeight - 1) / (margins.Height / lineHeight), pages);
            }
        }

        [Fact]
        public void Encrypt_StaysBehindTheLicenceCheck()
        {
            using (MailForm form = Documents.Open(Sandbox.File("locked.txt", content)))
            using (var dialogs = new Dialogs())
            {
                // IsActivated is false here because the tests that set it reset it in finally. The
                // click must show just the licence message.
                Ui.Click(form, "btnEncrypt_Click");
                Assert.Equal(GetString(13588), dialogs.Messages.Single());
                Assert.False(Program.EncryptedFormats[0].Data.Encrypted);
            }
        }

        [Fact]
        public void Encrypt_WrapsKeyAndIvForTheRecipientAndEncryptsTheData()
        {
            byte[] pfx = Pki.IssuePfx("Recipient");
            // The certificate and its key go into the "My" store under HOME, which is inside the
            // sandbox.
            Sandbox.ImportToStore("My", pfx, TestPki.Password, TestPki.Load(pfx).RawData);
            // This is a static flag. The finally resets it, and the assembly-wide ban on parallel
            // tests keeps it from reaching another running test.
            Program.IsActivated = true;
            try
            {
                using (MailForm form = Documents.Open(Sandbox.File("secret.txt", content)))
                {
                    Documents.Encrypt(form, "Recipient");

                    EncryptedSignedFormat document = Program.EncryptedFormats.Single();
                    Encrypt recipient = document.Confidant.Encrypt.Single();
                    Assert.True(document.Data.Encrypted);
                    // The ciphertext must differ from the content, and the recipient entry keeps
                    // the certificate's DER bytes.
                    Assert.NotEqual(content, document.Data.BinaryData);
                    Assert.Equal(TestPki.Load(pfx).RawData, recipient.Certificate);
                    Assert.True(Ui.Get<Button>(form, "btnDecrypt").Enabled);
                }
            }
            finally
            {
                Program.IsActivated = false;
            }
        }

        [Fact]
        public void Decrypt_WritesThePlainFileWithTheMatchingStoreCertificate()
        {
            byte[] pfx = Pki.IssuePfx("Decrypter");
            Sandbox.ImportToStore("My", pfx, TestPki.Password, TestPki.Load(pfx).RawData);
            string file = Sandbox.File("plain.txt", content);
            Program.IsActivated = true;
            try
            {
                using (MailForm form = Documents.Open(file))
                {
                    Dialogs encryption = Documents.Encrypt(form, "Decrypter");
                    // If encryption did not happen, the messages are shown in the failure text.
                    Assert.True(Program.EncryptedFormats[0].Data.Encrypted, string.Join(" | ", encryption.Messages));
                    using (var decryption = new Dialogs(dialog => Documents.Pick(dialog, "Decrypter")))
                    {
                        // The picker is answered with the Decrypter certificate, and the last
                        // message names the output path.
                        Ui.Click(form, "Decrypt2FileToolStripMenuItem_Click");
                        Assert.Equal(GetString(15048) + Environment.NewLine + Path.GetDirectoryName(file) + GetString(164) + "plain.txt", decryption.Messages.Last());
                    }
                }
                // The plain file is written back beside the document under its own name. It is
                // checked after the form is disposed.
                Assert.Equal(content, File.ReadAllBytes(Path.GetDirectoryName(file) + GetString(164) + "plain.txt"));
            }
            finally
            {
                Program.IsActivated = false;
            }
        }
    }
}
