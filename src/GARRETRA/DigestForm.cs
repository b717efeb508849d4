/*
 * Dialog showing MD5, SHA1 and SHA256 values in read-only boxes that outside code fills through
 * the public fields; one button closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GARRETRA
{
    public class DigestForm : Form
    {
        private global::System.ComponentModel.IContainer components = null;

        public TextBox tbSHA256;

        public TextBox tbSHA1;

        public TextBox tbMD5;

        private Label label5;

        private Label label4;

        private Label label3;

        private Button button4;

        public DigestForm()
        {
            this.InitializeComponent();
        }

        private void button4_Click(object sender, global::System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Frees the designer container only on an explicit Dispose, not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab order runs MD5, SHA1, SHA256, then the close button.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbSHA256 = new TextBox();
            this.tbSHA1 = new TextBox();
            this.tbMD5 = new TextBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.button4 = new Button();
            base.SuspendLayout();
            this.tbSHA256.ForeColor = Color.Black;
            this.tbSHA256.Location = new Point(64, 66);
            this.tbSHA256.Name = "tbSHA256";
            this.tbSHA256.ReadOnly = true;
            this.tbSHA256.RightToLeft = RightToLeft.No;
            this.tbSHA256.Size = new Size(421, 20);
            this.tbSHA256.TabIndex = 2;
            this.tbSHA1.ForeColor = Color.Black;
            this.tbSHA1.Location = new Point(64, 39);
            this.tbSHA1.Name = "tbSHA1";
            this.tbSHA1.ReadOnly = true;
            this.tbSHA1.RightToLeft = RightToLeft.No;
            this.tbSHA1.Size = new Size(421, 20);
            this.tbSHA1.TabIndex = 1;
            this.tbMD5.ForeColor = Color.Black;
            this.tbMD5.Location = new Point(64, 12);
            this.tbMD5.Name = "tbMD5";
            this.tbMD5.ReadOnly = true;
            this.tbMD5.RightToLeft = RightToLeft.No;
            this.tbMD5.Size = new Size(421, 20);
            this.tbMD5.TabIndex = 0;
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.Maroon;
            this.label5.Location = new Point(26, 15);
            this.label5.Name = "label5";
            this.label5.RightToLeft = RightToLeft.No;
            this.label5.Size = new Size(36, 13);
            this.label5.TabIndex = 49;
            this.label5.Text = "MD5 :";
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.Maroon;
            this.label4.Location = new Point(9, 69);
            this.label4.Name = "label4";
            this.label4.RightToLeft = RightToLeft.No;
            this.label4.Size = new Size(53, 13);
            this.label4.TabIndex = 48;
            this.label4.Text = "SHA256 :";
            this.label3.AutoSize = true;
            this.label3.ForeColor = Color.Maroon;
            this.label3.Location = new Point(21, 42);
            this.label3.Name = "label3";
            this.label3.RightToLeft = RightToLeft.No;
            this.label3.Size = new Size(41, 13);
            this.label3.TabIndex = 47;
            this.label3.Text = "SHA1 :";
            this.button4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button4.Location = new Point(210, 95);
            this.button4.Name = "button4";
            this.button4.Size = new Size(74, 23);
            this.button4.TabIndex = 3;
            this.button4.Text = "بستن";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += this.button4_Click;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(497, 130);
            base.Controls.Add(this.button4);
            base.Controls.Add(this.tbSHA256);
            base.Controls.Add(this.tbSHA1);
            base.Controls.Add(this.tbMD5);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.label4);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DigestForm";
            base.RightToLeft = RightToLeft.Yes;
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "جزئیات امضای فایل";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
