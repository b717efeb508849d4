// Stand-in for the Windows certificate selection dialog (and the token's) that PKTB shows: a small
// modal list of the certificates in one of the current user's Mono stores.
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace PKTB
{
    public class CertificatePicker : Form
    {
        private readonly X509Certificate2[] certificates;
        public readonly ListBox List = new ListBox { Dock = DockStyle.Fill };
        public readonly Button OkButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };

        private CertificatePicker(X509Certificate2[] certificates)
        {
            this.certificates = certificates;
            Text = "Certificates";
            StartPosition = FormStartPosition.CenterScreen;
            foreach (X509Certificate2 certificate in certificates)
                List.Items.Add(certificate.GetNameInfo(X509NameType.SimpleName, false) + " / " +
                    certificate.GetNameInfo(X509NameType.SimpleName, true) + " / " + certificate.NotAfter.ToString("yyyy-MM-dd"));
            List.DoubleClick += (sender, e) => OkButton.PerformClick();
            Controls.Add(List);
            Controls.Add(OkButton);
            AcceptButton = OkButton;
        }

        /// <summary>The chosen certificate, or null when the dialog is cancelled or nothing is chosen.</summary>
        public static X509Certificate2 Pick(string storeName)
        {
            var store = new X509Store(storeName, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2[] certificates = store.Certificates.Cast<X509Certificate2>().ToArray();
            store.Close();
            using (var picker = new CertificatePicker(certificates))
            {
                if (picker.ShowDialog() != DialogResult.OK || picker.List.SelectedIndex < 0)
                    return null;
                return certificates[picker.List.SelectedIndex];
            }
        }
    }
}
