/*
 * Activates a desktop application against a remote SOAP service and later checks that the
 * activation still matches the machine. SystemInformation hashes a customer code plus processor,
 * volume, baseboard, OS and network-adapter data into a 20-byte SHA-1 fingerprint. Activate sends
 * that fingerprint, mixed with random padding, and the user's contact fields as an XML string,
 * then stores the returned signature and customer code under HKEY_CLASSES_ROOT. IsActive reads
 * both values back, recomputes the fingerprint and verifies the signature with the public key of a
 * certificate held in the resources. The two methods must feed the same customer code into
 * SystemInformation, or verification fails.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Management;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using GARRETRA.ActivationService;

namespace GARRETRA
{
    public class ActivateForm : Form
    {
        /// <summary>
        /// Sent as the AppId element of every activation request.
        /// </summary>
        private int applicationId;
        /// <summary>
        /// Subkey of HKEY_CLASSES_ROOT that holds the Signature and Customer values.
        /// </summary>
        private string registryPath;
        /// <summary>
        /// Path of the running executable, started again after a successful activation.
        /// </summary>
        private string exePath;
        /// <summary>
        /// Sent unchanged as the ActivationKey element.
        /// </summary>
        private Guid serialNumber;
        /// <summary>
        /// Set by IsActive from the registry and by Activate from the four code boxes, so it always
        /// reflects the last call made.
        /// </summary>
        public string customerCode;
        private IContainer components;
        private CheckBox Test;
        private Button btn_activate;
        private Label lbl_emailStar;
        private TextBox txt_email;
        private TextBox address_tb;
        private TextBox state_tb;
        private TextBox tel_tb;
        private Label lbl_email;
        private Label lbl_address;
        private Label lbl_state;
        private Label lbl_tel;
        private TextBox txt_name;
        private Label lbl_nameStar;
        private Label lbl_customer;
        private Label lbl_mobile;
        private TextBox mobile_tb;
        private Label lbl_zipcode;
        private TextBox zipcode_tb;
        private LinkLabel lnk_license;
        private TextBox txt_0;
        private TextBox txt_1;
        private TextBox txt_2;
        private TextBox txt_3;

        /// <summary>
        /// The values are stored before any activation or check runs; customerCode starts empty so
        /// it is never null.
        /// </summary>
        public ActivateForm(int applicationId, string registry, Guid guid)
        {
            InitializeComponent();
            customerCode = "";
            this.applicationId = applicationId;
            registryPath = registry;
            serialNumber = guid;
            exePath = Process.GetCurrentProcess().MainModule.FileName;
        }

        private void btn_activate_Click(object e, EventArgs o)
        {
            // Name, the first three code boxes and email are required; txt_3 is not checked and is
            // not part of the customer code.
            if (txt_name.Text == "" || txt_0.Text == "" || txt_1.Text == "" || txt_2.Text == "" || txt_email.Text == "")
            {
                MessageBox.Show("لطفا تمام موارد را با دقت بپر کنید");
                return;
            }
            if (!IsValidEmail(txt_email.Text))
            {
                MessageBox.Show("لطفا یک ایمیل معتبر وارد کنید ");
                return;
            }

            // On success a fresh copy of the same executable is started and this process exits.
            if (Activate())
            {
                MessageBox.Show("نرم افزار با موفقیت فعال و نصب شد ", "با موفقیت انجام شد", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Process.Start(exePath);
                Application.Exit();
            }
        }

        /// <summary>
        /// Returns false if the key is missing, the signature does not verify, or any step throws.
        /// Errors are written to the event log under the "GARRETRA" source instead of being shown to the
        /// user.
        /// </summary>
        public bool IsActive()
        {
            var result = false;
            try
            {
                // Opened read-only; a missing key means no activation has been stored.
                var key = Registry.ClassesRoot.OpenSubKey(registryPath);
                if (key == null)
                    return false; //not registered

                customerCode = (string)key.GetValue("Customer", "");
                // The fingerprint includes customerCode, so a changed code or changed hardware
                // gives a different hash and the signature no longer verifies.
                var serial = SystemInformation(customerCode);
                var signature = Convert.FromBase64String((string)key.GetValue("Signature", ""));
                //Certificate with public key 
                var x509 = new X509Certificate2(Properties.Resources.GetFirstBinary()); //read public key
                // The cast throws if the certificate key is not RSA; the catch block then returns
                // false.
                result = ((RSACryptoServiceProvider)x509.PublicKey.Key).VerifyData(serial, "SHA1", signature);
                key.Close();
                return result;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("GARRETRA", "شروع کار برنامه با خطا مواجه شد" + e.Message, EventLogEntryType.Error);
                return false;
            }
        }

        public bool Activate()
        {
            try
            {
                // Example: "ABCD" + "1111" + "2222" + "3333" gives the 16-character
                // "ABCD111122223333".
                customerCode = txt_name.Text + txt_0.Text + txt_1.Text + txt_2.Text;
                var requestSerial = Convert.ToBase64String(SystemInformation(customerCode));
                var sha1 = new SHA1Managed();
                var encoding = Encoding.UTF8;
                // Random padding: the GUID's hash code is turned into text, SHA-1 hashed and
                // base64 encoded, giving 28 characters.
                Guid newrand = Guid.NewGuid();
                int gen = newrand.GetHashCode();
                var randomSerial = Convert.ToBase64String(sha1.ComputeHash(encoding.GetBytes(gen.ToString())));

                var finalReqSerial = "";
                // Both strings are base64 of a 20-byte SHA-1 hash and so 28 characters long, which
                // keeps Substring(i, 1) in range; the result alternates request and padding
                // characters, 56 in all.
                for (var i = 0; i < requestSerial.Length; i++)
                {
                    finalReqSerial += requestSerial.Substring(i, 1) + randomSerial.Substring(i, 1);
                }
                // Slot 0 is the root name, and each pair of later slots is an element name
                // followed by its value.
                var reqstr = "<{0}><{1}>{2}</{1}><{3}>{4}</{3}><{5}>{6}</{5}><{7}>{8}</{7}><{9}>{10}</{9}><{11}>{12}</{11}><{13}>{14}</{13}><{15}>{16}</{15}><{17}>{18}</{17}><{19}>{20}</{19}><{21}>{22}</{21}></{0}>";
                // Element names are the base64 of their English names; free-text values go through
                // SecurityElement.Escape so that characters like < or & cannot break the XML.
                var requeststr = string.Format(reqstr, Convert.ToBase64String(encoding.GetBytes("RequestData"))
                    , Convert.ToBase64String(encoding.GetBytes("AppId")), applicationId,
                    Convert.ToBase64String(encoding.GetBytes("Customer")), SecurityElement.Escape(customerCode),
                    Convert.ToBase64String(encoding.GetBytes("Tel")), SecurityElement.Escape(tel_tb.Text),
                    Convert.ToBase64String(encoding.GetBytes("Mobile")), SecurityElement.Escape(mobile_tb.Text),
                    Convert.ToBase64String(encoding.GetBytes("State")), SecurityElement.Escape(state_tb.Text),
                    Convert.ToBase64String(encoding.GetBytes("Address")), SecurityElement.Escape(address_tb.Text),
                    Convert.ToBase64String(encoding.GetBytes("ZipCode")), SecurityElement.Escape(zipcode_tb.Text),
                    Convert.ToBase64String(encoding.GetBytes("Email")), SecurityElement.Escape(txt_email.Text),
                    Convert.ToBase64String(encoding.GetBytes("Test")), Test.Checked.ToString(),
                    Convert.ToBase64String(encoding.GetBytes("Request")), finalReqSerial,
                    Convert.ToBase64String(encoding.GetBytes("ActivationKey")), serialNumber
                    );
                var binding = new BasicHttpBinding();
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                var endPoint = new EndpointAddress("https://activation.example/Activate/Service.asmx");
                var objWebServices = new ServiceSoapClient(binding, endPoint);
                var resultXml = objWebServices.XmsRequest(requeststr);
                // The service answer arrives wrapped in a string element; stripping the wrapper
                // leaves a ResultData document.
                resultXml = resultXml.Replace("<string xmlns=\"http://tempuri.org/\">", "").Replace("<string>", "").Replace("</string>", "");
                var xml = new XmlDocument();
                xml.LoadXml(resultXml);
                var result = xml.SelectNodes("/ResultData/Error");
                // If no Error node is returned, indexing throws and the catch shows the exception
                // message.
                var messageText = result[0].InnerText;
                if (result[0].Attributes["type"].Value == "Succeed")
                {
                    // Opened writable, or created if this is the first activation.
                    var key = Registry.ClassesRoot.OpenSubKey(registryPath, true);
                    if (key == null)
                        key = Registry.ClassesRoot.CreateSubKey(registryPath);
                    var sig = xml.SelectNodes("/ResultData/Signature")[0].InnerText;
                    key.SetValue("Signature", sig);
                    // Stored with the signature so IsActive can rebuild the same fingerprint.
                    key.SetValue("Customer", customerCode);
                    key.Close();
                    return true;
                }
                else
                {
                    MessageBox.Show(messageText);
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Every value is appended in WMI enumeration order with | separators, so any change in
        /// value or order changes the final hash.
        /// </summary>
        public byte[] SystemInformation(string customer)
        {
            var pr = "Customer=" + customer + "|";
            // processor id

            var s = new ManagementObjectSearcher("root\\CIMV2", "SELECT ProcessorId FROM Win32_Processor");
            foreach (ManagementObject o in s.Get())
            {
                pr += "LocalCPU=" + (string)o["ProcessorId"];
            }
            pr += "|";
            // The first character of the base directory, e.g. "C:\App\" gives "C" and the query
            // key deviceid="C:".
            var d = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 1); // Drive letter
            var disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + d + ":\"");
            disk.Get();
            pr += "VolumeSerialNumber=" + disk["VolumeSerialNumber"].ToString() + "|";
            var moc = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            foreach (ManagementObject o in moc.Get())
            {
                pr += "Serial=" + o.GetPropertyValue("SerialNumber").ToString() + "|";
            }
            var mos = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            foreach (var mo in mos.Get())
            {
                foreach (var p in ((ManagementObject)mo).Properties)
                {
                    // Only these three OS properties are kept; null values are skipped.
                    if (p.Name == "SerialNumber" && p.Value != null)
                        pr += "LocalOS=" + p.Value.ToString() + "|";
                    else if (p.Name == "Caption" && p.Value != null)
                        pr += "LocalCPU=" + p.Value.ToString() + "|";
                    else if (p.Name == "OSArchitecture" && p.Value != null)
                        pr += "Architecture=" + p.Value.ToString() + "|";
                }
            }
            var mo2 = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");

            foreach (var o in mo2.Get())
            {
                // At most the first two addresses of each adapter are included.
                if (((string[])o["IPAddress"]).Length > 1)
                    pr += "IPAddress=" + ((string[])o["IPAddress"])[0] + "," + ((string[])o["IPAddress"])[1] + "|";
                else
                    pr += "IPAddress=" + ((string[])o["IPAddress"])[0] + "|";
            }
            var hash = new SHA1Managed();
            // Returns 20 bytes, the input to both the request and the signature check.
            return hash.ComputeHash(Encoding.UTF8.GetBytes(pr));
        }

        private bool IsValidEmail(string e)
        {
            try
            {
                var addr = new MailAddress(e);
                return addr.Address == e;
            }
            catch
            {
                return false;
            }
        }

        private void license_LinkClicked(object e, LinkLabelLinkClickedEventArgs o)
        {
            Process.Start("http://activation.example/SeconderyLicense");
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container's components before the base form is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the Test box starts checked, so requests send True unless the user
        /// clears it, and the form lays out right to left.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ActivateForm));
            Test = new CheckBox();
            btn_activate = new Button();
            lbl_emailStar = new Label();
            txt_email = new TextBox();
            address_tb = new TextBox();
            state_tb = new TextBox();
            tel_tb = new TextBox();
            lbl_email = new Label();
            lbl_address = new Label();
            lbl_state = new Label();
            lbl_tel = new Label();
            txt_name = new TextBox();
            lbl_nameStar = new Label();
            lbl_customer = new Label();
            lbl_mobile = new Label();
            mobile_tb = new TextBox();
            lbl_zipcode = new Label();
            zipcode_tb = new TextBox();
            lnk_license = new LinkLabel();
            txt_0 = new TextBox();
            txt_1 = new TextBox();
            txt_2 = new TextBox();
            txt_3 = new TextBox();
            SuspendLayout();
            // Test
            Test.AutoSize = true;
            Test.Checked = true;
            Test.CheckState = CheckState.Checked;
            Test.Location = new Point(78, 154);
            Test.Margin = new Padding(2);
            Test.Name = "Test";
            Test.Size = new Size(268, 17);
            Test.TabIndex = 10;
            Test.Text = "Test activation";
            Test.UseVisualStyleBackColor = true;
            // btn_activate
            btn_activate.Location = new Point(13, 183);
            btn_activate.Margin = new Padding(2);
            btn_activate.Name = "btn_activate";
            btn_activate.Size = new Size(76, 23);
            btn_activate.TabIndex = 11;
            btn_activate.Text = "Activate";
            btn_activate.UseVisualStyleBackColor = true;
            btn_activate.Click += new EventHandler(btn_activate_Click);
            // lbl_emailStar
            lbl_emailStar.AutoSize = true;
            lbl_emailStar.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbl_emailStar.ForeColor = Color.Red;
            lbl_emailStar.Location = new Point(11, 131);
            lbl_emailStar.Margin = new Padding(2, 0, 2, 0);
            lbl_emailStar.Name = "lbl_emailStar";
            lbl_emailStar.Size = new Size(15, 20);
            lbl_emailStar.TabIndex = 25;
            lbl_emailStar.Text = "*";
            // txt_email
            txt_email.Location = new Point(27, 130);
            txt_email.Margin = new Padding(2);
            txt_email.MaxLength = 100;
            txt_email.Name = "txt_email";
            txt_email.RightToLeft = RightToLeft.No;
            txt_email.Size = new Size(319, 20);
            txt_email.TabIndex = 9;
            // address_tb
            address_tb.Location = new Point(27, 85);
            address_tb.Margin = new Padding(2);
            address_tb.MaxLength = 12;
            address_tb.Name = "address_tb";
            address_tb.Size = new Size(114, 20);
            address_tb.TabIndex = 7;
            // state_tb
            state_tb.Location = new Point(232, 84);
            state_tb.Margin = new Padding(2);
            state_tb.MaxLength = 50;
            state_tb.Name = "state_tb";
            state_tb.Size = new Size(114, 20);
            state_tb.TabIndex = 6;
            // tel_tb
            tel_tb.Location = new Point(232, 61);
            tel_tb.Margin = new Padding(2);
            tel_tb.MaxLength = 50;
            tel_tb.Name = "tel_tb";
            tel_tb.Size = new Size(114, 20);
            tel_tb.TabIndex = 4;
            // lbl_email
            lbl_email.AutoSize = true;
            lbl_email.Location = new Point(350, 133);
            lbl_email.Margin = new Padding(2, 0, 2, 0);
            lbl_email.Name = "lbl_email";
            lbl_email.Size = new Size(80, 13);
            lbl_email.TabIndex = 20;
            lbl_email.Text = "Email:";
            // lbl_address
            lbl_address.AutoSize = true;
            lbl_address.Location = new Point(145, 88);
            lbl_address.Margin = new Padding(2, 0, 2, 0);
            lbl_address.Name = "lbl_address";
            lbl_address.Size = new Size(32, 13);
            lbl_address.TabIndex = 19;
            lbl_address.Text = "Address:";
            // lbl_state
            lbl_state.AutoSize = true;
            lbl_state.Location = new Point(349, 88);
            lbl_state.Margin = new Padding(2, 0, 2, 0);
            lbl_state.Name = "lbl_state";
            lbl_state.Size = new Size(42, 13);
            lbl_state.TabIndex = 18;
            lbl_state.Text = "State:";
            // lbl_tel
            lbl_tel.AutoSize = true;
            lbl_tel.Location = new Point(350, 64);
            lbl_tel.Margin = new Padding(2, 0, 2, 0);
            lbl_tel.Name = "lbl_tel";
            lbl_tel.Size = new Size(26, 13);
            lbl_tel.TabIndex = 17;
            lbl_tel.Text = "Tel:";
            // txt_name
            txt_name.Location = new Point(27, 13);
            txt_name.Margin = new Padding(2);
            txt_name.MaxLength = 4;
            txt_name.Name = "txt_name";
            txt_name.RightToLeft = RightToLeft.No;
            txt_name.Size = new Size(61, 20);
            txt_name.TabIndex = 0;
            // lbl_nameStar
            lbl_nameStar.AutoSize = true;
            lbl_nameStar.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbl_nameStar.ForeColor = Color.Red;
            lbl_nameStar.Location = new Point(12, 14);
            lbl_nameStar.Margin = new Padding(2, 0, 2, 0);
            lbl_nameStar.Name = "lbl_nameStar";
            lbl_nameStar.Size = new Size(15, 20);
            lbl_nameStar.TabIndex = 15;
            lbl_nameStar.Text = "*";
            // lbl_customer
            lbl_customer.AutoSize = true;
            lbl_customer.Location = new Point(349, 16);
            lbl_customer.Margin = new Padding(2, 0, 2, 0);
            lbl_customer.Name = "lbl_customer";
            lbl_customer.Size = new Size(75, 13);
            lbl_customer.TabIndex = 14;
            lbl_customer.Text = "Customer code:";
            // lbl_mobile
            lbl_mobile.AutoSize = true;
            lbl_mobile.Location = new Point(145, 64);
            lbl_mobile.Margin = new Padding(2, 0, 2, 0);
            lbl_mobile.Name = "lbl_mobile";
            lbl_mobile.Size = new Size(75, 13);
            lbl_mobile.TabIndex = 28;
            lbl_mobile.Text = "Mobile:";
            // mobile_tb
            mobile_tb.Location = new Point(27, 61);
            mobile_tb.Margin = new Padding(2);
            mobile_tb.MaxLength = 50;
            mobile_tb.Name = "mobile_tb";
            mobile_tb.Size = new Size(114, 20);
            mobile_tb.TabIndex = 5;
            // lbl_zipcode
            lbl_zipcode.AutoSize = true;
            lbl_zipcode.Location = new Point(350, 110);
            lbl_zipcode.Margin = new Padding(2, 0, 2, 0);
            lbl_zipcode.Name = "lbl_zipcode";
            lbl_zipcode.Size = new Size(36, 13);
            lbl_zipcode.TabIndex = 30;
            lbl_zipcode.Text = "Zip code:";
            // zipcode_tb
            zipcode_tb.Location = new Point(27, 107);
            zipcode_tb.Margin = new Padding(2);
            zipcode_tb.MaxLength = 512;
            zipcode_tb.Name = "zipcode_tb";
            zipcode_tb.Size = new Size(319, 20);
            zipcode_tb.TabIndex = 8;
            // lnk_license
            lnk_license.AutoSize = true;
            lnk_license.Location = new Point(201, 35);
            lnk_license.Margin = new Padding(2, 0, 2, 0);
            lnk_license.Name = "lnk_license";
            lnk_license.Size = new Size(148, 13);
            lnk_license.TabIndex = 12;
            lnk_license.TabStop = true;
            lnk_license.Text = "Get a license";
            lnk_license.LinkClicked += new LinkLabelLinkClickedEventHandler(license_LinkClicked);
            // txt_0
            txt_0.Location = new Point(91, 13);
            txt_0.Margin = new Padding(2);
            txt_0.MaxLength = 4;
            txt_0.Name = "txt_0";
            txt_0.RightToLeft = RightToLeft.No;
            txt_0.Size = new Size(61, 20);
            txt_0.TabIndex = 1;
            // txt_1
            txt_1.Location = new Point(155, 13);
            txt_1.Margin = new Padding(2);
            txt_1.MaxLength = 4;
            txt_1.Name = "txt_1";
            txt_1.RightToLeft = RightToLeft.No;
            txt_1.Size = new Size(61, 20);
            txt_1.TabIndex = 2;
            // txt_2
            txt_2.Location = new Point(219, 13);
            txt_2.Margin = new Padding(2);
            txt_2.MaxLength = 4;
            txt_2.Name = "txt_2";
            txt_2.RightToLeft = RightToLeft.No;
            txt_2.Size = new Size(61, 20);
            txt_2.TabIndex = 3;
            // txt_3
            txt_3.Enabled = false;
            txt_3.Location = new Point(284, 13);
            txt_3.Margin = new Padding(2);
            txt_3.MaxLength = 4;
            txt_3.Name = "txt_3";
            txt_3.RightToLeft = RightToLeft.No;
            txt_3.Size = new Size(61, 20);
            txt_3.TabIndex = 31;
            // ActivateForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(439, 216);
            Controls.Add(txt_3);
            Controls.Add(txt_2);
            Controls.Add(txt_1);
            Controls.Add(txt_0);
            Controls.Add(txt_email);
            Controls.Add(zipcode_tb);
            Controls.Add(lbl_zipcode);
            Controls.Add(mobile_tb);
            Controls.Add(lbl_mobile);
            Controls.Add(Test);
            Controls.Add(btn_activate);
            Controls.Add(lbl_emailStar);
            Controls.Add(address_tb);
            Controls.Add(state_tb);
            Controls.Add(tel_tb);
            Controls.Add(lbl_email);
            Controls.Add(lbl_address);
            Controls.Add(lbl_state);
            Controls.Add(lbl_tel);
            Controls.Add(txt_name);
            Controls.Add(lbl_nameStar);
            Controls.Add(lbl_customer);
            Controls.Add(lnk_license);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ActivateForm";
            RightToLeft = RightToLeft.Yes;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Activate";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
