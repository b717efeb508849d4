/*
 * Lets the user pick a recipient certificate from a token, the Windows store or a
 * password-protected file, then encrypts the shared document held in Program.EncryptedFormats[0].
 * The Encrypt button handler gets the certificate, asks for confirmation when the data is signed,
 * and calls EncryptProfile. EncryptProfile validates the certificate through VAClient and,
 * depending on the status, stops or lets the user decide. On success a random password is turned
 * into an AES-256 key, the key and a random IV are wrapped for the certificate, and the binary
 * data is replaced by its ciphertext. The form reports the outcome through DialogResult, OK or
 * Abort, and then closes itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

using Launcher;
using PKTB;

namespace GARRETRA
{
    public partial class EncryptForm : Form

    {
        public EncryptForm()
        {
            InitializeComponent();
            filePath.Text = "";
       }

        /// <summary>
        /// The checked radio button picks the certificate source, and the file route is used when
        /// neither token nor store is checked. Every early return leaves the form open, so the user
        /// can change the choice and try again.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            X509Certificate2 encryptCert = null;
            if (radioButtonCertStore.Checked)
            {
                Crypto crypto = new Crypto();
                encryptCert = crypto.GetCertificateFromWindowsByUI(WinStoreType.All);
            }
            else if (radioButtonCertToken.Checked)
            {
                Crypto crypto = new Crypto();
                encryptCert = crypto.GetCertificateFromTokenByUI();
            }
            else
            {
                try
                {
                    // Loads the chosen file with the typed password; an empty path or a wrong
                    // password throws and ends up in the catch.
                    encryptCert = new X509Certificate2(filePath.Text, password.Text);
                }
                catch(Exception ex)
                {
                    EventLog.WriteEntry(Strings.MySource, Strings.ErrorReadingCertificateFile + ex.Message, EventLogEntryType.Error);
                    // Only when the exception text matches that password error is the user warned
                    // and focus moved to the password box. Any other load failure is just logged
                    // before returning.
                    if(ex.Message == "The specified network password is not correct.")
                    {
                        MessageBox.Show("رمز فایل گواهی صحیح نمی باشد."
                                        , "خطا در برنامه امضای الکترونیک"
                                        , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.password.Focus();
                    }                
                    return;
                }
            }
            // All three sources reach this check; a null certificate means nothing was picked, so
            // the user is told and the form stays open.
            if (encryptCert == null)
            {
                MessageBox.Show("گواهی انتخاب نشده است."
                                , "خطا در برنامه امضای الکترونیک"
                                , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // When the data is already signed the user must confirm, since the prompt says
            // encryption clears its signature information. Answering No leaves the form open and
            // the data untouched.
            if (Program.EncryptedFormats[0].Data.Signed)
            {
                 if (MessageBox.Show("با رمزنگاری، اطلاعات امضای این فایل پاک خواهند شد." + Environment.NewLine
                                    + "امكان ادامه هست؟"
                                    + Environment.NewLine + Environment.NewLine + "در صورت پاسخ منفی عملیات متوقف خواهد شد.", 
                                        "برنامه امضای الکترونیک", 
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
            // DialogResult tells the caller whether Program.EncryptedFormats[0] now holds
            // encrypted data: OK on success, Abort after any refusal or error.
            if (EncryptProfile(encryptCert))
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Abort;
            }
            this.Close();
        }
        /// <summary>
        /// Validates the certificate, then encrypts Program.EncryptedFormats[0] in place and
        /// returns true. False means the user has already been shown why, either by a message box
        /// here or by the one in the catch.
        /// </summary>
        private bool EncryptProfile(X509Certificate2 cert)
        {
            try
            {
                // The recipient certificate is required to carry the KeyEncipherment key usage, which
                // wrapping the key needs, and the validation result decides whether encryption proceeds.
                List<VAClient.KeyUsage> requiredUsages = new List<VAClient.KeyUsage>();
                requiredUsages.Add(VAClient.KeyUsage.KeyEncipherment);
                VAClient vaClient = new VAClient();
                VAClient.CertificateValidationClass certValRes = vaClient.ValidateCertificateEntirely(cert, requiredUsages);

                // Only a non-OK status enters the switch; cases that break go on to encryption
                // after the user agreed, and all others return false.
                if (certValRes.certificateValidationStatus != VAClient.CertificateValidationStatus.OK)
                {
                    switch (certValRes.certificateValidationStatus)
                    {
                        case VAClient.CertificateValidationStatus.PeriodValidationFailed:
                            MessageBox.Show("گواهی شما منقضی شده و از اعتبار ساقط است. در صورت نیاز به پشتیبانی با مایکروسافتدات تماس بگیرید." + "\r\n"
                                            , "خطا در برنامه امضای الکترونیک"
                                            , MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        case VAClient.CertificateValidationStatus.KeyUsageValidationFailed:
                            MessageBox.Show("کاربری گواهی برای رمزنگاری معتبر نیست. در صورت نیاز به پشتیبانی با مایکروسافتدات تماس بگیرید." + "\r\n"
                                , "خطا در برنامه امضای الکترونیک"
                                , MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        // An OCSP check that could not be carried out is not fatal: Yes continues
                        // to encryption, No aborts.
                        case VAClient.CertificateValidationStatus.OCSPValidationException:
                            if (MessageBox.Show("در اعتبار سنجی گواهی از طریق پروتکل بررسی آنلاین گواهی اشکال به وجود آمد. آیا امکان ادامه ایجاد امضا را دارید؟"+
                                                "\r\n" +
                                                "در صورت ادامه، این اعتبارسنجی در مرحله اعتبارسنجی امضا انجام خواهد شد و از سمت دریافت کننده پیگیری می شود."
                                                , "برنامه امضای الکترونیک"
                                                ,MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                return false;
                            }
                            break;
                        case VAClient.CertificateValidationStatus.OCSPValidationUnKnown:
                            MessageBox.Show("در سرویس استعلام آنلاین گواهی از گواهی ارائه شده مورد استعلام قرار گرفته و گواهی مفقود اعلام می شود. در صورت نیاز به پشتیبانی با مایکروسافتدات تماس بگیرید." + "\r\n"
                                            , "خطا در برنامه امضای الکترونیک",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                            return false;
                        case VAClient.CertificateValidationStatus.OCSPValidationRevoked:
                             MessageBox.Show("گواهی شما از سمت مرجع صادر کننده باطل گردیده است. برای استفاده از این برنامه می توانید با مراجعه مجدد به سایت مرجع صدورگواهی یک گواهی دیگر صادر کنید."
                                            , "خطا در برنامه امضای الکترونیک",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                            return false;
                        case VAClient.CertificateValidationStatus.CRLValidationRevoked:
                            MessageBox.Show("گواهی شما از سمت مرجع صادر کننده باطل گردیده است. برای استفاده از این برنامه می توانید با مراجعه مجدد به سایت مرجع صدورگواهی یک گواهی دیگر صادر کنید."
                                            , "خطا در برنامه امضای الکترونیک",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                            return false;
                        // Chain and integrity failures share one path. A local X509Chain is built
                        // only to write its result and each ChainStatus entry to the event log,
                        // and that result does not change the outcome, which the user's Yes or No
                        // decides; if Build throws, the prompt is still shown.
                        case VAClient.CertificateValidationStatus.ChainValidationFailed:
                        case VAClient.CertificateValidationStatus.IntgrityValidationFailed:
                            X509Chain chain = new X509Chain();
                            try
                            {
                                bool rsut = chain.Build(cert);
                                EventLog.WriteEntry(Strings.MySource, "chain validation failed result : " + string.Format("{0}", rsut), EventLogEntryType.Warning);
                                if(rsut == false)
                                {
                                    foreach (var status in chain.ChainStatus)
                                    {
                                        EventLog.WriteEntry(Strings.MySource, "chain validation failed result : " + string.Format("{0} , Info {1}", status.Status, status.StatusInformation), EventLogEntryType.Warning);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry(Strings.MySource, "Exception in chain builder : " + ex.Message, EventLogEntryType.Error);
                            }
                            if (MessageBox.Show("زنجیره گواهی شما امضا نشده است. آیا مایل به ادامه مسیر هستید"+
                                                "در صورت ادامه امکان دریافت کننده امضا در باز کردن فایل امضا شده شما وجود خواهد داشت."
                                            , "برنامه امضای الکترونیک"
                                            , MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                return false;
                            }
                            break;
                        default:
                            MessageBox.Show("در اعتبار سنجی گواهی شما اشکال به وجود آمده است. در صورت نیاز به پشتیبانی با مایکروسافتدات تماس بگیرید."+ "\r\n"
                                            , "خطا در برنامه امضای الکترونیک"
                                            , MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                            return false;
                    }
                }
                Crypto crypto =  new Crypto();

                // The 32-character random password only feeds key derivation and is not stored;
                // the derived key is what gets wrapped and saved.
                string generatedPassword = CreatePassword(32);

                byte[] pass = Encoding.ASCII.GetBytes(generatedPassword);
                byte[] salt = Encoding.ASCII.GetBytes("SaltCrypting64");
                SymmetricAlgorithms symmetricAlgorithms = SymmetricAlgorithms.AES_CBC256;
                // GetKeyLenByAln gives 256 bits for AES_CBC256, so 256 / 8 = 32 bytes are drawn
                // from PBKDF2 (Rfc2898DeriveBytes, HMAC-SHA1 by default) over the password with
                // the salt above and 1000 iterations.
                var key256 = new Rfc2898DeriveBytes(pass, salt, 1000).GetBytes(GetKeyLenByAln(symmetricAlgorithms) / 8);

                byte[] iv = generateIvRandom256();

                // A new Confidant replaces any earlier one, so earlier recipient entries are
                // discarded and this run adds a single one.
                Program.EncryptedFormats[0].Confidant = new Confidant();

                
                // The entry stores the certificate exported as X509ContentType.Cert, which is the
                // public certificate without a private key, plus the AES key and the IV, each
                // passed through crypto.CmsEncrypt with that certificate.
                Program.EncryptedFormats[0].Confidant.Encrypt.Add(new Encrypt
                                                            {
                                                                Certificate = cert.Export(X509ContentType.Cert),
                                                                Key = crypto.CmsEncrypt(key256, cert),
                                                                InitializationVector = crypto.CmsEncrypt(iv, cert)
                                                            });
                // The data must be encrypted under the same key and IV that were wrapped above, or
                // the stored entry would not match the ciphertext.
                Program.EncryptedFormats[0].Data.BinaryData = crypto.SymmetricEncrypt(key256, symmetricAlgorithms, Program.EncryptedFormats[0].Data.BinaryData, iv);
                Program.EncryptedFormats[0].Data.Encrypted = true;
                // For signed data the signature format string gets a prefix, so a format "F"
                // becomes "RSSF"; unsigned data keeps its format.
                if (Program.EncryptedFormats[0].Data.Signed)
                {
                    Program.EncryptedFormats[0].Sign.Format = "RSS" + Program.EncryptedFormats[0].Sign.Format;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from validation, key wrapping or encryption ends here: it is
                // logged and shown as is, Encrypted is reset to false, and false is returned.
                EventLog.WriteEntry(Strings.MySource, Strings.ErrorReadingCertificateFile + ex.Message, EventLogEntryType.Error);
                
                MessageBox.Show(ex.Message);
                Program.EncryptedFormats[0].Data.Encrypted = false;

                return false;
            }
        }
        /// <summary>
        /// Builds length characters. For each one it draws 4 random bytes, reads them as a uint and
        /// takes that modulo the 54-character alphabet, which leaves out lowercase l and uppercase
        /// I; a value of 1000 gives 1000 % 54 = 28, the character 'D'. A length of 0 or less yields
        /// an empty string.
        /// </summary>
        public string CreatePassword(int length)
        {
            const string valid = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ!$#@";
            StringBuilder res = new StringBuilder();
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                while (0 < length--)
                {
                    rng.GetBytes(buffer);
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    res.Append(valid[(int)(value % (uint)valid.Length)]);
                }
            }
            return res.ToString();
        }
        /// <summary>
        /// Returns 32 bytes from the cryptographic RNG; the same array is passed to
        /// SymmetricEncrypt and, wrapped, is stored in the Encrypt entry.
        /// </summary>
        private static byte[] generateIvRandom256()
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] iv = new byte[32];
                rng.GetBytes(iv);

                return iv;
            }
        }
        /// <summary>
        /// Maps an algorithm to its key size in bits, ignoring the mode, so CBC and ECB of one size
        /// give the same length. Callers divide by 8 to get bytes, and any unlisted algorithm gives
        /// 0.
        /// </summary>
        private int GetKeyLenByAln(SymmetricAlgorithms algType)
        {
            switch (algType)
            {
                case SymmetricAlgorithms.AES_CBC128:
                case SymmetricAlgorithms.AES_ECB128:
                    return 128;
                case SymmetricAlgorithms.AES_CBC192:
                case SymmetricAlgorithms.AES_ECB192:
                    return 192;
                case SymmetricAlgorithms.AES_CBC256:
                case SymmetricAlgorithms.AES_ECB256:
                    return 256;
                default:
                    return 0;
            }
        }

        public void EncryptData(X509Certificate2 cert)
        {
        }

        /// <summary>
        /// Wired to the file radio button's Click. It enables the password box and opens a dialog
        /// for .pfx, .pkb or .p12 files; cancelling leaves the previous path in filePath.
        /// </summary>
        private void buttonSelectCert_Click(object sender, EventArgs e)
        {
            this.password.Enabled = true;
            openFileDialog1.Filter = "Certificate File|*.pfx;*.pkb;*.p12";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.filePath.Text = openFileDialog1.FileName;
                this.password.Focus();
            }
        }

        /// <summary>
        /// Wired to the token radio button's CheckedChanged. It sets both controls from
        /// radioButtonFile.Checked, so they are enabled only while the file option is checked.
        /// </summary>
        private void radioButtonFile_CheckedChanged(object sender, EventArgs e)
        {
            password.Enabled = radioButtonFile.Checked;
            filePath.Enabled = radioButtonFile.Checked;
        }
    }
}
