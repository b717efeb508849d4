/*
 * A dialog that fetches the signing certificates registered for a typed national code and hands
 * one back to the caller through the public certificate and nationalCode fields, with
 * DialogResult.OK. The button handler calls getCertificatesFromSignatureServer, which sends a GET
 * request, parses the JSON into CertListClass and decodes each Base64 entry into an
 * X509Certificate2. No certificates shows a notice, one is picked at once, and several fill the
 * list box. A double-click then picks by index, so certificate_list and the list box items must
 * stay in the same order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using SystemTools;
using Newtonsoft.Json;
using ResourceStrings;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Media;

namespace GARRETRA
{
    public class MobileSignForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// متغیر سرویس دهنده یا شماره برنامه مراجعه کننده
        /// </summary>
        private int applicationId;

        /// <summary>
        /// Set only just before the dialog closes with OK; it keeps its earlier value, null at
        /// first, when the user closes the dialog another way.
        /// </summary>
        public X509Certificate2 certificate = null;

        public string nationalCode = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label national_code_label;
        private System.Windows.Forms.TextBox national_code_txt;
        private System.Windows.Forms.Button consept_button;
        private System.Windows.Forms.ListBox list_view;
        private System.Windows.Forms.Label name_txt;
        private System.Windows.Forms.LinkLabel link_download;

        public MobileSignForm(int applicationId)
        {
            //
            // Required for Windows Form Designer support
            //
            this.applicationId = applicationId;

            InitializeComponent();

        }


        private void txtNationalCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key handled drops it, so only digits and control keys such as Backspace
            // reach the box.
            e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
        }

        /// <summary>
        /// Returns null on any failure (network error, non-OK status, bad JSON or bad Base64), after
        /// showing the error; only a successful lookup yields an array, which may be empty.
        /// </summary>
        private X509Certificate2[] getCertificatesFromSignatureServer(string national_code)
        {
            try
            {
                // The national code is appended directly to the base address held in the string
                // table, with no separator added here.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(StringTable.GetString(19268) + national_code);
                httpWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;

                httpWebRequest.Method = "GET";
                httpWebRequest.ContentType = "application/json;";

                WebResponse response = null;
                StreamReader reader = null;

                string sResponse = "";

                try
                {
                    response = (HttpWebResponse)httpWebRequest.GetResponse();
                    // If the status is not OK, sResponse stays empty, deserialization gives no
                    // object, and the dereference below throws into the outer catch.
                    if (((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
                    {
                        reader = new StreamReader(response.GetResponseStream());
                        sResponse = reader.ReadToEnd();
                    }

                    CertListClass response_aggregator = JsonConvert.DeserializeObject<CertListClass>(sResponse);

                    // The array keeps the server's order, so entry i of CertList becomes
                    // certificate_list[i] and later list item i.
                    X509Certificate2[] certificateList = new X509Certificate2[response_aggregator.CertList.Length];

                    // A bad Base64 string or unreadable certificate data throws here, which the
                    // outer catch reports before returning null.
                    for (int i = 0; i < certificateList.Length; i++)
                        certificateList[i] = new X509Certificate2(Convert.FromBase64String(response_aggregator.CertList[i]));

                    return certificateList;

                }
                catch (WebException ex)
                {
                    // The error body or message is read into sResponse and shown.
                    if (ex.Response != null)
                    {
                        // Reading the error body lets the server's own message be shown in place
                        // of the generic exception text.
                        using (WebResponse errRes = ex.Response)
                        {
                            using (StreamReader reader_error = new StreamReader(errRes.GetResponseStream()))
                            {
                                sResponse = reader_error.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        sResponse = ex.Message;
                    }
                    MessageBox.Show(sResponse, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                finally
                {
                    // Finish reading stream and server response
                    if (reader != null)
                        reader.Close();
                }


                // Reached only after a WebException has been reported.
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
        }
        
        /// <summary>
        /// Shared by the lookup button and the double-click handler, and replaced on every lookup,
        /// so it is null after a failed one.
        /// </summary>
        private X509Certificate2[] certificate_list = null;

        private void consept_button_Click(object sender, EventArgs e)
        {
            // Cleared first so that old entries never index into a newly fetched array.
            list_view.Items.Clear();


            certificate_list = getCertificatesFromSignatureServer(national_code_txt.Text);
            if (certificate_list != null)
            {
                if (certificate_list.Length == 0)
                {
                    MessageBox.Show("شماره کد ملی وارد شده به سرویس کاربران امضای الکترونیکی ثبت نام نکرده است.", "توجه", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // With exactly one certificate the list is skipped and the dialog returns at once.
                if (certificate_list.Length == 1)
                {
                    certificate = certificate_list[0];
                    nationalCode = national_code_txt.Text;
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                try
                {
                    // The label joins the CN and SN values of the first certificate's subject. Any
                    // exception while reading them leaves the label blank rather than stopping the
                    // listing.
                    name_txt.Text = ShellHelper.GetValuesByKey(certificate_list[0].SubjectName.Name, "CN")[0] + " " + ShellHelper.GetValuesByKey(certificate_list[0].SubjectName.Name, "SN")[0];
                }
                catch
                {
                    name_txt.Text = "";
                }
                foreach (X509Certificate2 pKI_UserCertificate in certificate_list)
                {
                    // Each item reads as subject CN, the issuer caption, then issuer CN. Items are
                    // added in array order, so SelectedIndex maps straight onto certificate_list.
                    list_view.Items.Add(ShellHelper.GetValuesByKey(pKI_UserCertificate.SubjectName.Name, "CN")[0] + (" صادر کننده: ") + ShellHelper.GetValuesByKey(pKI_UserCertificate.IssuerName.Name, "CN")[0]);
                }
            }
        }

        private void list_view_DoubleClick(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when a double-click lands on no item, so the guard skips that
            // case.
            if (certificate_list != null && list_view.SelectedIndex >= 0)
            {
                this.certificate = certificate_list[list_view.SelectedIndex];
                nationalCode = national_code_txt.Text;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Shape of the server's JSON: a success flag and an array of Base64 certificate strings.
        /// </summary>
        public class CertListClass
        {
            public bool IsSuccess;
            public string[] CertList;
        }

        private void link_download_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands the string-table address to the shell, which opens it with the default
            // handler.
            System.Diagnostics.Process.Start(StringTable.GetString(19496));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Control names and captions come from StringTable. The national code box accepts at most
        /// 10 characters, and the form is laid out right to left apart from the text box and list.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MobileSignForm));
            this.national_code_label = new System.Windows.Forms.Label();
            this.national_code_txt = new System.Windows.Forms.TextBox();
            this.consept_button = new System.Windows.Forms.Button();
            this.list_view = new System.Windows.Forms.ListBox();
            this.name_txt = new System.Windows.Forms.Label();
            this.link_download = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // national_code_label
            // 
            this.national_code_label.AutoSize = true;
            this.national_code_label.Location = new System.Drawing.Point(423, 14);
            this.national_code_label.Name = StringTable.GetString(3478);
            this.national_code_label.Size = new System.Drawing.Size(116, 13);
            this.national_code_label.TabIndex = 0;
            this.national_code_label.Text = StringTable.GetString(19552);
            // 
            // national_code_txt
            // 
            this.national_code_txt.Location = new System.Drawing.Point(319, 11);
            this.national_code_txt.MaxLength = 10;
            this.national_code_txt.Name = StringTable.GetString(19600);
            this.national_code_txt.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.national_code_txt.Size = new System.Drawing.Size(100, 20);
            this.national_code_txt.TabIndex = 1;
            this.national_code_txt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNationalCode_KeyPress);
            // 
            // consept_button
            // 
            this.consept_button.Location = new System.Drawing.Point(12, 39);
            this.consept_button.Name = StringTable.GetString(19628);
            this.consept_button.Size = new System.Drawing.Size(245, 23);
            this.consept_button.TabIndex = 2;
            this.consept_button.Text = StringTable.GetString(19654);
            this.consept_button.UseVisualStyleBackColor = true;
            this.consept_button.Click += new System.EventHandler(this.consept_button_Click);
            // 
            // list_view
            // 
            this.list_view.FormattingEnabled = true;
            this.list_view.Location = new System.Drawing.Point(2, 71);
            this.list_view.Name = StringTable.GetString(19732);
            this.list_view.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.list_view.Size = new System.Drawing.Size(542, 238);
            this.list_view.TabIndex = 3;
            this.list_view.DoubleClick += new System.EventHandler(this.list_view_DoubleClick);
            // 
            // name_txt
            // 
            this.name_txt.ForeColor = System.Drawing.Color.Blue;
            this.name_txt.Location = new System.Drawing.Point(19, 14);
            this.name_txt.Name = StringTable.GetString(19748);
            this.name_txt.Size = new System.Drawing.Size(295, 20);
            this.name_txt.TabIndex = 4;
            this.name_txt.Text = StringTable.GetString(19766);
            // 
            // link_download
            // 
            this.link_download.AutoSize = true;
            this.link_download.Location = new System.Drawing.Point(377, 49);
            this.link_download.Name = StringTable.GetString(19806);
            this.link_download.Size = new System.Drawing.Size(166, 13);
            this.link_download.TabIndex = 5;
            this.link_download.TabStop = true;
            this.link_download.Text = StringTable.GetString(19836);
            this.link_download.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_download_LinkClicked);
            // 
            // MobileSignForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 310);
            this.Controls.Add(this.link_download);
            this.Controls.Add(this.name_txt);
            this.Controls.Add(this.list_view);
            this.Controls.Add(this.consept_button);
            this.Controls.Add(this.national_code_txt);
            this.Controls.Add(this.national_code_label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(3854))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.GetString(19902);
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Text = StringTable.GetString(19934);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
