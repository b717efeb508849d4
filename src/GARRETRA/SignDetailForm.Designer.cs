using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARRETRA
{
    /// <summary>
    /// تایید امضاهای دسته جمعی
    /// </summary>
    public class SignDetailForm : Form
    {
        /// <summary>
        /// وضعیت سند
        /// </summary>
        public ValidationStatus VerifyStatus = ValidationStatus.Fail;
        private string[] statuses;
        private System.ComponentModel.IContainer components = null;
        private RichTextBox rtbSigner;
        private Button btnStart;
        private ProgressBar progressBar1;

        public SignDetailForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// load
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void SignDetailForm_Load(object e, EventArgs o)
        {
            if (!Launcher.Program.EncryptedFormats[0].Data.Signed)
            {
                this.btnStart.Enabled = false;
                return;
            }
            rtbSigner.Clear();
            statuses = new string[Launcher.Program.EncryptedFormats[0].Sign.Signer.Count];
            for (int i = 0; i < Launcher.Program.EncryptedFormats[0].Sign.Signer.Count; i++)
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Launcher.Program.EncryptedFormats[0].Sign.Signer[i].Certificate);
                rtbSigner.SelectionColor = Color.Black;
                rtbSigner.SelectedText = (i + 1).ToString() + "- ";
                rtbSigner.SelectionColor = Color.DarkBlue;
                rtbSigner.SelectedText = cert.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
                rtbSigner.SelectionColor = Color.Black;
                rtbSigner.SelectedText = "(";
                rtbSigner.SelectionColor = Color.DarkBlue;
                rtbSigner.SelectedText = Launcher.Program.EncryptedFormats[0].Sign.Signer[i].date + ")";
                AddLink(ref rtbSigner, "نمایش گواهینامه", Convert.ToBase64String(Launcher.Program.EncryptedFormats[0].Sign.Signer[i].Certificate));
                rtbSigner.SelectedText = Environment.NewLine;
                rtbSigner.SelectionColor = Color.Black;
                rtbSigner.SelectedText = "وضعیت: ";
                rtbSigner.SelectionColor = Color.Red;
                rtbSigner.SelectedText = "تایید نشده";
                statuses[i] = "تایید نشده";
                rtbSigner.SelectedText = Environment.NewLine;
            }
        }
        /// <summary>
        /// add links
        /// </summary>
        /// <param name="r"></param>
        /// <param name="name"></param>
        /// <param name="data"></param>
        private void AddLink(ref RichTextBox r, string name, string data)
        {
            LinkLabel l = new LinkLabel();
            l.Text = name;
            l.LinkClicked += linkLabel1_LinkClicked;
            LinkLabel.Link lk = new LinkLabel.Link();
            lk.LinkData = data;
            l.Links.Add(lk);
            l.AutoSize = true;
            l.RightToLeft = r.RightToLeft;
            r.SelectedText = l.Text;
            l.Location = r.GetPositionFromCharIndex(r.TextLength);
            r.Controls.Add(l);
            r.SelectionStart = r.TextLength;
        }
        /// <summary>
        /// linkLabel1_LinkClicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 x509 =
                new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(e.Link.LinkData.ToString()));
            System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate(x509);
        }

        /// <summary>
        /// run sign validation
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void button1_Click(object e, EventArgs o)
        {
            Launcher.Program.EncryptedFormats[0].SignVerifyAsync(VerifyCompleted, Progress);
            this.progressBar1.Enabled = true;
            this.progressBar1.Visible = true;
            this.btnStart.Enabled = false;
        }

        /// <summary>
        /// validation progress
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        /// <param name="t"></param>
        private void Progress(int n, bool v, CertificateValidationForSignResult t)
        {
            try
            {
                if (this.rtbSigner.InvokeRequired)
                {
                    this.rtbSigner.Invoke(new Action<int, bool, CertificateValidationForSignResult>(Progress), new object[] { n, v, t });
                }
                else
                {
                    rtbSigner.Clear();
                    while (rtbSigner.Controls.Count > 0) rtbSigner.Controls.RemoveAt(0);
                    for (int i = 0; i < Launcher.Program.EncryptedFormats[0].Sign.Signer.Count; i++)
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Launcher.Program.EncryptedFormats[0].Sign.Signer[i].Certificate);
                        rtbSigner.SelectionColor = Color.Black;
                        rtbSigner.SelectedText = (i + 1).ToString() + "- ";
                        rtbSigner.SelectionColor = Color.DarkBlue;
                        rtbSigner.SelectedText = cert.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
                        rtbSigner.SelectionColor = Color.Black;
                        rtbSigner.SelectedText = "(";
                        rtbSigner.SelectionColor = Color.DarkBlue;
                        rtbSigner.SelectedText = Launcher.Program.EncryptedFormats[0].Sign.Signer[i].date + ")";
                        AddLink(ref rtbSigner, "نمایش گواهینامه", Convert.ToBase64String(Launcher.Program.EncryptedFormats[0].Sign.Signer[i].Certificate));
                        rtbSigner.SelectedText = Environment.NewLine;
                        rtbSigner.SelectionColor = Color.Black;
                        rtbSigner.SelectedText = "وضعیت: ";
                        if(i == n)
                        {
                            if(t.status == ValidationStatus.Fail)
                            {
                                statuses[i] = t.message + ": امضاء نامعتبر است";
                                rtbSigner.SelectionColor = Color.Red;
                                rtbSigner.SelectedText = statuses[i];
                            }
                            else
                            {
                                statuses[i] = t.message;
                                string m;
                                if(v == true) { 
                                    statuses[i] += ": اعتبار امنیتی گواهی قابل احراز است.";
                                    m = statuses[i];
                                    if(t.status == ValidationStatus.Untrust)
                                    {
                                        rtbSigner.SelectionColor = Color.DarkGreen;
                                        statuses[i] = "گوا" + statuses[i];
                                    }
                                    else
                                    {
                                        rtbSigner.SelectionColor = Color.Green;
                                        statuses[i] = "امض" + statuses[i];
                                    }
                                }
                                else
                                {
                                    statuses[i] += ": اعتبار امنیتی گواهی قابل احراز نیست.";
                                    m = statuses[i];
                                    rtbSigner.SelectionColor = Color.Red;
                                }
                                rtbSigner.SelectedText = m;
                            }
                        }
                        else if(i == n +1)
                        {
                            rtbSigner.SelectionColor = Color.Red;
                            rtbSigner.SelectedText = "در حال بررسی ...";
                        }
                        else
                        {
                            var d = statuses[i].Substring(0, 3);
                            switch (d)
                            {
                                case "امض":
                                    rtbSigner.SelectionColor = Color.Green;
                                    rtbSigner.SelectedText = statuses[i].Substring(3, statuses[i].Length - 3);
                                    break;
                                case "گوا":
                                    rtbSigner.SelectionColor = Color.DarkGreen;
                                    rtbSigner.SelectedText = statuses[i].Substring(3, statuses[i].Length - 3);
                                    break;
                                default:
                                    rtbSigner.SelectionColor = Color.Red;
                                    rtbSigner.SelectedText = statuses[i];
                                    break;
                            }
                        }
                        rtbSigner.SelectedText = Environment.NewLine;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// verification completed
        /// </summary>
        /// <param name="s"></param>
        private void VerifyCompleted(ValidationStatus s)
        {
            try
            {
                if (this.progressBar1.InvokeRequired)
                {
                    this.progressBar1.Invoke(new Action<ValidationStatus>(VerifyCompleted), new object[] { s });
                }
                else
                {
                    VerifyStatus = s;
                    this.progressBar1.Enabled = false;
                    this.progressBar1.Visible = false;
                    PictureBox p = new PictureBox();
                    switch (s)
                    {
                        case ValidationStatus.Good:
                            p.Image = Properties.Resources.GetEighthBitmap();
                            rtbSigner.SelectedText = " تایید شده";
                            rtbSigner.SelectionColor = Color.Green;
                            break;
                        case ValidationStatus.Untrust:
                            p.Image = Properties.Resources.GetNinthBitmap();
                            rtbSigner.SelectedText = " تایید شده با اشکال";
                            rtbSigner.SelectionColor = Color.Red;
                            break;
                        default:
                            p.Image = Properties.Resources.GetSeventhBitmap();
                            rtbSigner.SelectedText = " تایید نشده";
                            rtbSigner.SelectionColor = Color.Red;
                            break;
                    }
                    p.AutoSize = true;
                    p.RightToLeft = rtbSigner.RightToLeft;
                    rtbSigner.SelectedText = ": کلیک نمایید";
                    p.Location = rtbSigner.GetPositionFromCharIndex(rtbSigner.TextLength);
                    rtbSigner.Controls.Add(p);
                    this.btnStart.Enabled = true;
                }
            }
            catch { }
        }
        /// <summary>
        /// close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignDetailForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Launcher.Program.EncryptedFormats[0].SignVerifyCancelAsync();
        }

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// layout
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignDetailForm));
            this.rtbSigner = new RichTextBox();
            this.btnStart = new Button();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            // 
            // rtbSigner
            // 
            this.rtbSigner.BackColor = System.Drawing.Color.White;
            this.rtbSigner.Location = new Point(0x2, 0x1);
            this.rtbSigner.Name = "rtbSigner";
            this.rtbSigner.ReadOnly = true;
            this.rtbSigner.Size = new Size(400, 318);

            this.rtbSigner.TabIndex = 0;
            this.rtbSigner.Text = "";
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnStart.FlatStyle = FlatStyle.System;
            this.btnStart.Location = new Point(166, 334);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(80, 25);
            this.btnStart.TabIndex = 44;
            this.btnStart.Text = "شروع";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.button1_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new Point(0x2, 0x140);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(400, 10);
            this.progressBar1.Style = ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 45;
            this.progressBar1.Visible = false;
            // 
            // SignDetailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(403, 367);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.rtbSigner);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SignDetailForm";
            this.RightToLeft = RightToLeft.Yes;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "تایید امضاها";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SignDetailForm_FormClosing);
            this.Load += new EventHandler(this.SignDetailForm_Load);
            this.ResumeLayout(false);
        }
    }
}
