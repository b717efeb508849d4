using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Launcher;
using PKTB;

namespace GARRETRA
{
    /// <summary>
    /// Adds one signature to every loaded document with the signer's certificate from the token,
    /// the Windows store or a PKCS#12 file.
    /// </summary>
    public partial class SignForm : Form
    {
        /// <summary>
        /// True only when every loaded document was signed.
        /// </summary>
        public bool m_Signed = false;

        public SignForm()
        {
            InitializeComponent();
            filePath.Text = "";
        }

        /// <summary>
        /// The file branch is the fallback whenever neither the store nor the token is checked,
        /// including when no radio button is checked at all.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            X509Certificate2 signCert = null;
            if (radioButtonCertStore.Checked)
            {
                signCert = new Crypto().GetCertificateFromWindowsByUI(WinStoreType.All);
            }
            else if (radioButtonCertToken.Checked)
            {
                signCert = new Crypto().GetCertificateFromTokenByUI();
            }
            else
            {
                try
                {
                    // An empty path or a wrong password makes this constructor throw, and the
                    // catch below handles it.
                    signCert = new X509Certificate2(filePath.Text, password.Text);
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry(Strings.MySource, Strings.ErrorReadingCertificateFile + ex.Message, EventLogEntryType.Error);
                    // Only this exact message text gets a dialog. Every other read error is only
                    // logged, and the form stays open.
                    if (ex.Message == "The specified network password is not correct.")
                    {
                        MessageBox.Show("رمز فایل گواهی صحیح نمی باشد."
                                        , "خطا در برنامه امضای الکترونیک"
                                        , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.password.Focus();
                    }
                    return;
                }
            }
            // This is reached when the store or token picker gives back no certificate.
            if (signCert == null)
            {
                MessageBox.Show("گواهی انتخاب نشده است."
                                , "خطا در برنامه امضای الکترونیک"
                                , MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Only a certificate made for signing, valid, trusted and not revoked may sign.
            List<VAClient.KeyUsage> keyUsage = new List<VAClient.KeyUsage>();
            keyUsage.Add(VAClient.KeyUsage.DigitalSignature);
            keyUsage.Add(VAClient.KeyUsage.NonRepudiation);
            CertificateValidationResult validation = EncryptedSignedFormat.CertificateValidation(signCert, keyUsage);
            // Any status but Good stops here, before any document is touched.
            if (validation.Status != CertificateValidationResult.CertificateStatus.Good)
            {
                MessageBox.Show(validation.StatusText
                                , "خطا در برنامه امضای الکترونیک"
                                , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // If signing fails part way, documents signed earlier keep their new signer even
            // though the result is Abort.
            m_Signed = SignProfile(signCert);
            this.DialogResult = m_Signed ? DialogResult.OK : DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// Returns true only when every format in Program.EncryptedFormats got a signer; an empty
        /// list gives true.
        /// </summary>
        private bool SignProfile(X509Certificate2 cert)
        {
            try
            {
                Crypto crypto = new Crypto();
                foreach (EncryptedSignedFormat format in Program.EncryptedFormats)
                {
                    format.SetHashAlgorithm(HashAlg.SHA256);
                    // SignBeforeEncrypt reads the first three characters of the sign format.
                    if (string.IsNullOrEmpty(format.Sign.Format))
                        format.Sign.Format = format.FileFormat;
                    // The date uses the 24-hour format that SignInfo describes. Exporting as Cert
                    // keeps the private key out of the stored certificate.
                    format.Sign.Signer.Add(new Signer
                    {
                        date = SystemTools.ShellHelper.GetNetworkTime().ToString("yyyy-MM-dd HH:mm:ss"),
                        Certificate = cert.Export(X509ContentType.Cert),
                        Sign = crypto.Sign(format.Data.BinaryData, cert, format.GetHashAlgorithm())
                    });
                    format.Data.Signed = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(Strings.MySource, ex.Message, EventLogEntryType.Error);
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This is bound to the file radio's Click, so the dialog opens on every click, even when
        /// the radio is already checked. Cancelling keeps the previous path.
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
        /// This is wired to the token radio's CheckedChanged, so it runs only when the token choice
        /// turns on or off.
        /// </summary>
        private void radioButtonFile_CheckedChanged(object sender, EventArgs e)
        {
            password.Enabled = radioButtonFile.Checked;
            filePath.Enabled = radioButtonFile.Checked;
        }
    }
}
