namespace GARRETRA
{
    partial class SignForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonFile;
        private System.Windows.Forms.RadioButton radioButtonCertStore;
        private System.Windows.Forms.RadioButton radioButtonCertToken;
        private System.Windows.Forms.Label filePath;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignForm));
            this.password = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.filePath = new System.Windows.Forms.Label();
            this.radioButtonFile = new System.Windows.Forms.RadioButton();
            this.radioButtonCertStore = new System.Windows.Forms.RadioButton();
            this.radioButtonCertToken = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // password
            // 
            this.password.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.password.Enabled = false;
            this.password.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.password.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.password.Location = new System.Drawing.Point(198, 74);
            this.password.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.password.Name = "password";
            this.password.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.password.Size = new System.Drawing.Size(118, 23);
            this.password.TabIndex = 3;
            this.password.Text = "";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(173, 144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 25);
            this.button1.TabIndex = 1;
            this.button1.Text = "Sign";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.filePath);
            this.groupBox1.Controls.Add(this.radioButtonFile);
            this.groupBox1.Controls.Add(this.password);
            this.groupBox1.Controls.Add(this.radioButtonCertStore);
            this.groupBox1.Controls.Add(this.radioButtonCertToken);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(427, 126);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Signer certificate";
            // 
            // filePath
            // 
            this.filePath.Location = new System.Drawing.Point(6, 100);
            this.filePath.Name = "filePath";
            this.filePath.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.filePath.Size = new System.Drawing.Size(387, 23);
            this.filePath.TabIndex = 35;
            this.filePath.Text = "";
            this.filePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioButtonFile
            // 
            this.radioButtonFile.AutoSize = true;
            this.radioButtonFile.Location = new System.Drawing.Point(322, 75);
            this.radioButtonFile.Name = "radioButtonFile";
            this.radioButtonFile.Size = new System.Drawing.Size(90, 17);
            this.radioButtonFile.TabIndex = 2;
            this.radioButtonFile.TabStop = true;
            this.radioButtonFile.Text = "From file";
            this.radioButtonFile.UseVisualStyleBackColor = true;
            this.radioButtonFile.Click += new System.EventHandler(this.buttonSelectCert_Click);
            // 
            // radioButtonCertStore
            // 
            this.radioButtonCertStore.AutoSize = true;
            this.radioButtonCertStore.Location = new System.Drawing.Point(286, 52);
            this.radioButtonCertStore.Name = "radioButtonCertStore";
            this.radioButtonCertStore.Size = new System.Drawing.Size(126, 17);
            this.radioButtonCertStore.TabIndex = 1;
            this.radioButtonCertStore.TabStop = true;
            this.radioButtonCertStore.Text = "Windows store";
            this.radioButtonCertStore.UseVisualStyleBackColor = true;
            // 
            // radioButtonCertToken
            // 
            this.radioButtonCertToken.AutoSize = true;
            this.radioButtonCertToken.Location = new System.Drawing.Point(286, 29);
            this.radioButtonCertToken.Name = "radioButtonCertToken";
            this.radioButtonCertToken.Size = new System.Drawing.Size(126, 17);
            this.radioButtonCertToken.TabIndex = 0;
            this.radioButtonCertToken.TabStop = true;
            this.radioButtonCertToken.Text = "Token";
            this.radioButtonCertToken.UseVisualStyleBackColor = true;
            this.radioButtonCertToken.CheckedChanged += new System.EventHandler(this.radioButtonFile_CheckedChanged);
            // 
            // SignForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 175);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SignForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sign";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
