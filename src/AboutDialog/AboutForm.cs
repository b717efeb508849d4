using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GARRETRA.Properties;

namespace AboutDialog
{
    internal class AboutForm : Form
    {
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel;
        private PictureBox logoPictureBox;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Label labelCompanyName;
        private TextBox textBoxDescription;
        private Label labelCustomer;
        private Label labelDescription;
        private Button okButton;

        public AboutForm()
        {
            // InitializeComponent must run first, because the label fields are null until it
            // creates them; the texts it sets are only placeholders that are replaced below.
            InitializeComponent();
            labelProductName.Text = GetAssemblyTitle();
            // The version is inserted into a format string from the table, so that entry needs a
            // {0} placeholder to show it.
            labelVersion.Text = string.Format(ResourceStrings.StringTable.GetString(254), GetAssemblyVersion());
            labelCopyright.Text = GetAssemblyCopyright();
            labelCompanyName.Text = GetAssemblyCompany();
            labelCustomer.Text = ResourceStrings.StringTable.GetString(280);
            labelDescription.Text = ResourceStrings.StringTable.GetString(308);
            textBoxDescription.Text = ResourceStrings.StringTable.GetString(350);
            // Only a non-empty code replaces the default customer text set above.
            if (Launcher.Program.CustomerCode != "")
            {
                labelCustomer.Text = string.Format(ResourceStrings.StringTable.GetString(494), Launcher.Program.CustomerCode);
            }
        }

        /// <summary>
        /// Falls back to the assembly's file name without its extension when there is no
        /// AssemblyTitleAttribute or its title is empty; for example, a CodeBase ending in App.exe
        /// gives App.
        /// </summary>
        public string GetAssemblyTitle()
        {
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (customAttributes.Length > 0)
            {
                AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)customAttributes[0];
                if (assemblyTitleAttribute.Title != "")
                {
                    return assemblyTitleAttribute.Title;
                }
            }
            return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
        }

        /// <summary>
        /// Version.ToString gives all four parts, for example 1.2.0.0.
        /// </summary>
        public string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Returns an empty string rather than null when the attribute is missing; with inherit set
        /// to false, only attributes declared on this assembly count, and the first one found is
        /// used.
        /// </summary>
        public string GetAssemblyDescription()
        {
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (customAttributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyDescriptionAttribute)customAttributes[0]).Description;
        }

        public string GetAssemblyProduct()
        {
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (customAttributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyProductAttribute)customAttributes[0]).Product;
        }

        public string GetAssemblyCopyright()
        {
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (customAttributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
        }

        public string GetAssemblyCompany()
        {
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (customAttributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyCompanyAttribute)customAttributes[0]).Company;
        }

        /// <summary>
        /// Passes a string-table entry to Process.Start, which launches it through the shell; any
        /// exception from the start is not caught here.
        /// </summary>
        private void logoPictureBox_Click(object sender, EventArgs e)
        {
            Process.Start(ResourceStrings.StringTable.GetString(530));
        }

        /// <summary>
        /// Disposes the designer container only during explicit disposal, then lets Form dispose
        /// its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            labelCustomer = new Label();
            logoPictureBox = new PictureBox();
            labelProductName = new Label();
            labelVersion = new Label();
            labelCopyright = new Label();
            labelCompanyName = new Label();
            labelDescription = new Label();
            textBoxDescription = new TextBox();
            okButton = new Button();
            tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();

            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60f));
            tableLayoutPanel.Controls.Add(labelCustomer, 0, 5);
            tableLayoutPanel.Controls.Add(logoPictureBox, 0, 0);
            tableLayoutPanel.Controls.Add(labelProductName, 1, 0);
            tableLayoutPanel.Controls.Add(labelVersion, 1, 1);
            tableLayoutPanel.Controls.Add(labelCopyright, 1, 2);
            tableLayoutPanel.Controls.Add(labelCompanyName, 1, 3);
            tableLayoutPanel.Controls.Add(labelDescription, 1, 4);
            tableLayoutPanel.Dock = DockStyle.Top;
            tableLayoutPanel.Location = new System.Drawing.Point(9, 9);
            tableLayoutPanel.Name = ResourceStrings.StringTable.GetString(566);
            tableLayoutPanel.RowCount = 6;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66611f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66611f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66611f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66611f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66945f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66611f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel.Size = new System.Drawing.Size(417, 160);
            tableLayoutPanel.TabIndex = 0;

            labelCustomer.Dock = DockStyle.Fill;
            labelCustomer.Location = new System.Drawing.Point(172, 130);
            labelCustomer.Margin = new Padding(6, 0, 3, 0);
            labelCustomer.MaximumSize = new System.Drawing.Size(0, 17);
            labelCustomer.Name = ResourceStrings.StringTable.GetString(602);
            labelCustomer.Size = new System.Drawing.Size(242, 17);
            labelCustomer.TabIndex = 23;
            labelCustomer.Text = ResourceStrings.StringTable.GetString(630);
            labelCustomer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            logoPictureBox.Dock = DockStyle.Fill;
            logoPictureBox.Image = Resources.GetFifthBitmap();
            logoPictureBox.Location = new System.Drawing.Point(3, 3);
            logoPictureBox.Name = ResourceStrings.StringTable.GetString(648);
            tableLayoutPanel.SetRowSpan(logoPictureBox, 6);
            logoPictureBox.Size = new System.Drawing.Size(160, 154);
            logoPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            logoPictureBox.TabIndex = 12;
            logoPictureBox.TabStop = false;
            logoPictureBox.Click += logoPictureBox_Click;

            labelProductName.Dock = DockStyle.Fill;
            labelProductName.Location = new System.Drawing.Point(172, 0);
            labelProductName.Margin = new Padding(6, 0, 3, 0);
            labelProductName.MaximumSize = new System.Drawing.Size(0, 17);
            labelProductName.Name = ResourceStrings.StringTable.GetString(680);
            labelProductName.Size = new System.Drawing.Size(242, 17);
            labelProductName.TabIndex = 19;
            labelProductName.Text = ResourceStrings.StringTable.GetString(716);
            labelProductName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            labelVersion.Dock = DockStyle.Fill;
            labelVersion.Location = new System.Drawing.Point(172, 26);
            labelVersion.Margin = new Padding(6, 0, 3, 0);
            labelVersion.MaximumSize = new System.Drawing.Size(0, 17);
            labelVersion.Name = ResourceStrings.StringTable.GetString(744);
            labelVersion.Size = new System.Drawing.Size(242, 17);
            labelVersion.TabIndex = 0;
            labelVersion.Text = ResourceStrings.StringTable.GetString(772);
            labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            labelCopyright.Dock = DockStyle.Fill;
            labelCopyright.Location = new System.Drawing.Point(172, 52);
            labelCopyright.Margin = new Padding(6, 0, 3, 0);
            labelCopyright.MaximumSize = new System.Drawing.Size(0, 17);
            labelCopyright.Name = ResourceStrings.StringTable.GetString(790);
            labelCopyright.Size = new System.Drawing.Size(242, 17);
            labelCopyright.TabIndex = 21;
            labelCopyright.Text = ResourceStrings.StringTable.GetString(822);
            labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            labelCompanyName.Dock = DockStyle.Fill;
            labelCompanyName.Location = new System.Drawing.Point(172, 78);
            labelCompanyName.Margin = new Padding(6, 0, 3, 0);
            labelCompanyName.MaximumSize = new System.Drawing.Size(0, 17);
            labelCompanyName.Name = ResourceStrings.StringTable.GetString(844);
            labelCompanyName.Size = new System.Drawing.Size(242, 17);
            labelCompanyName.TabIndex = 22;
            labelCompanyName.Text = ResourceStrings.StringTable.GetString(880);
            labelCompanyName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            labelDescription.AutoSize = true;
            labelDescription.Dock = DockStyle.Fill;
            labelDescription.Location = new System.Drawing.Point(172, 104);
            labelDescription.Margin = new Padding(6, 0, 3, 0);
            labelDescription.MaximumSize = new System.Drawing.Size(0, 17);
            labelDescription.Name = ResourceStrings.StringTable.GetString(908);
            labelDescription.Size = new System.Drawing.Size(242, 17);
            labelDescription.TabIndex = 24;
            labelDescription.Text = ResourceStrings.StringTable.GetString(936);

            textBoxDescription.Location = new System.Drawing.Point(12, 175);
            textBoxDescription.Margin = new Padding(6, 3, 3, 3);
            textBoxDescription.Multiline = true;
            textBoxDescription.Name = ResourceStrings.StringTable.GetString(954);
            textBoxDescription.ReadOnly = true;
            textBoxDescription.RightToLeft = RightToLeft.Yes;
            textBoxDescription.ScrollBars = ScrollBars.Both;
            textBoxDescription.Size = new System.Drawing.Size(411, 72);
            textBoxDescription.TabIndex = 23;
            textBoxDescription.TabStop = false;
            textBoxDescription.Text = ResourceStrings.StringTable.GetString(994);

            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.Cancel;
            okButton.Location = new System.Drawing.Point(348, 255);
            okButton.Name = ResourceStrings.StringTable.GetString(1020);
            okButton.Size = new System.Drawing.Size(75, 22);
            okButton.TabIndex = 24;
            okButton.Text = ResourceStrings.StringTable.GetString(1040);

            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(435, 289);
            Controls.Add(tableLayoutPanel);
            Controls.Add(textBoxDescription);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = ResourceStrings.StringTable.GetString(1050);
            Padding = new Padding(9);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = ResourceStrings.StringTable.GetString(1070);

            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
