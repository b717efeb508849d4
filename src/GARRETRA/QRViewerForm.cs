/*
 * A window that displays a QR image and its description. The caller fills its public picture box,
 * label and tokens and decides whether the notification button is shown. The button posts the
 * signing token with the access token and reports the outcome. A user's close hides the window and
 * can notify the owner through ClosedEvent.
 */
using System;
using ResourceStrings;
using System.Windows.Forms;
using ISG.DTO;
using SystemTools;
using Newtonsoft.Json;
using System.Net;

namespace GARRETRA
{
    public class QRViewerForm : Form
    {
        /// <summary>
        /// Raised from FormClosing for every close attempt, including a user close that only hides
        /// the window.
        /// </summary>
        public event Action ClosedEvent;
        public string m_ISGAccessToken;
        public string m_ISGSignatueToken;

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.PictureBox QrPictureBox;
        public System.Windows.Forms.Label lbDescription;
        public System.Windows.Forms.Button btnNotification;

        public QRViewerForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// A user's close only hides the form, so it can be shown again; it is never disposed this way,
        /// and DialogResult is set only when a listener is attached. Any other close (the application's
        /// end, Windows shutdown) goes through.
        /// </summary>
        private void QRViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
            this.Hide();
            if (ClosedEvent != null)
            {
                this.DialogResult = DialogResult.Cancel;
                ClosedEvent();
            }
        }

        private void btnNotification_Click(object sender, EventArgs e)
        {
            // The request body carries only the signing token. The access token goes to
            // PostJsonRequest as a separate argument.
            GeneralRequest req = new GeneralRequest() {SigningToken = m_ISGSignatueToken};
            
            var httpStatusCode = ShellHelper.PostJsonRequest(StringTable.GetString(30662), req, m_ISGAccessToken, out var response_, StringTable.GetString(30744));
            // Success needs both an OK status and Success in the body. Every other outcome falls
            // through to the single error message below.
            if (httpStatusCode == HttpStatusCode.OK)
            {
                var notificationResponse = JsonConvert.DeserializeObject<ISG.DTO.NotificationResponse>(response_);
                if (notificationResponse.Success)
                {
                    MessageBox.Show(StringTable.GetString(30756), "توجه", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            MessageBox.Show(StringTable.GetString(30796), StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// btnNotification starts hidden, so the notification request cannot be sent until a caller
        /// makes it visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.QrPictureBox = new System.Windows.Forms.PictureBox();
            this.lbDescription = new System.Windows.Forms.Label();
            this.btnNotification = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.QrPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // QrPictureBox
            // 
            this.QrPictureBox.Location = new System.Drawing.Point(2, 3);
            this.QrPictureBox.Name = StringTable.GetString(30848);
            this.QrPictureBox.Size = new System.Drawing.Size(178, 182);
            this.QrPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.QrPictureBox.TabIndex = 0;
            this.QrPictureBox.TabStop = false;
            // 
            // lbDescription
            // 
            this.lbDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDescription.Location = new System.Drawing.Point(189, 12);
            this.lbDescription.Name = StringTable.GetString(30860);
            this.lbDescription.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lbDescription.Size = new System.Drawing.Size(199, 141);
            this.lbDescription.TabIndex = 1;
            // 
            // btnNotification
            // 
            this.btnNotification.Location = new System.Drawing.Point(190, 156);
            this.btnNotification.Name = StringTable.GetString(30890);
            this.btnNotification.Size = new System.Drawing.Size(196, 23);
            this.btnNotification.TabIndex = 2;
            this.btnNotification.Text = StringTable.GetString(30924);
            this.btnNotification.UseVisualStyleBackColor = true;
            this.btnNotification.Visible = false;
            this.btnNotification.Click += new System.EventHandler(this.btnNotification_Click);
            // 
            // QRViewerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 187);
            this.Controls.Add(this.btnNotification);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.QrPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.GetString(30974);
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QRViewerForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.QrPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
