using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Launcher;
using PKTB;

namespace GARRETRA.Tests
{
    /// <summary>The main window with documents dropped on it, and the dialogs of its jobs answered.</summary>
    internal static class Documents
    {
        public static MailForm Open(params string[] files)
        {
            // Empty, so the form starts without the test host's command line.
            Program.CommandLineArgs = new string[0];
            var form = new MailForm();
            // Any box the form opens at start-up is answered No.
            using (new Dialogs())
            {
                form.Show();
                // shown_raised is Mono's private Form flag. A drop handled before it is set would
                // reach a form that is not shown yet.
                Ui.WaitFor(() => Ui.Get<bool>(form, "shown_raised"));
            }
            // Calls the drop handler directly with a FileDrop data object, the same as files
            // dragged onto the box.
            Ui.Call(form, "tbInputFile_DragDrop", null,
                new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            return form;
        }

        /// <summary>Adds a signature from a PKCS#12 file through SignForm; the save question is answered as asked.</summary>
        public static Dialogs Sign(MailForm form, byte[] pfx, DialogResult save = DialogResult.No)
        {
            string path = Sandbox.File("signer.pfx", pfx);
            var dialogs = new Dialogs(dialog =>
            {
                if (!(dialog is SignForm))
                    return;
                Ui.Get<RadioButton>(dialog, "radioButtonFile").Checked = true;
                Ui.Get<Label>(dialog, "filePath").Text = path;
                Ui.Get<TextBox>(dialog, "password").Text = TestPki.Password;
                Ui.Click(dialog, "button1_Click");
                // A failed signature can leave the form open. Closing it lets the menu click
                // return.
                if (dialog.Visible)
                    dialog.Close();
            }, text => text == ResourceStrings.StringTable.GetString(14614) ? save : DialogResult.No);
            using (dialogs)
                Ui.Click(form, "SignToolStripMenuItem_Click");
            return dialogs;
        }

        /// <summary>Answers the certificate picker with the certificate of that name.</summary>
        public static void Pick(Form dialog, string name)
        {
            if (dialog is CertificatePicker picker)
            {
                // Matching the prefix together with " /" keeps "Signer" from also matching a
                // longer name. FindIndex gives -1 when no item matches.
                picker.List.SelectedIndex = picker.List.Items.Cast<string>().ToList().FindIndex(item => item.StartsWith(name + " /"));
                picker.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>Encrypts the loaded document for the store certificate of that name through EncryptForm.</summary>
        public static Dialogs Encrypt(MailForm form, string recipient)
        {
            var dialogs = new Dialogs(dialog =>
            {
                if (dialog is EncryptForm)
                {
                    Ui.Get<RadioButton>(dialog, "radioButtonCertStore").Checked = true;
                    Ui.Click(dialog, "button1_Click");
                    if (dialog.Visible)
                        dialog.Close();
                }
                // Called for every form because the picker is its own dialog opened from
                // EncryptForm. Pick ignores any other form.
                Pick(dialog, recipient);
            });
            using (dialogs)
                Ui.Click(form, "btnEncrypt_Click");
            return dialogs;
        }

        /// <summary>Waits for the verification that follows a signature (a good one opens the document: its box is answered).</summary>
        public static void WaitForVerification(MailForm form)
        {
            // The box that a good verification opens is answered No here.
            using (new Dialogs())
                if (!Ui.WaitFor(() => Ui.Get<PictureBox>(form, "pictureBoxFileSign").Visible))
                    throw new TimeoutException("The verification did not finish.");
        }
    }
}
