using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Launcher;
using Microsoft.Win32;
using Xunit;
using static ResourceStrings.StringTable;

namespace GARRETRA.Tests
{
    public class StartTests
    {
        public StartTests()
        {
            Sandbox.Ensure();
        }

        [Fact]
        public void Start_OpensTheMainWindowBehindTheLicenceCheckWithTheCommandLineFile()
        {
            byte[] content = Encoding.UTF8.GetBytes("start");
            string file = Sandbox.File("start.txt", content);
            MailForm main = null;
            using (new Dialogs(form => { if (form is MailForm mail) { main = mail; mail.Close(); } }))
                Ui.Call(typeof(Program), "Main", new object[] { new[] { file } });

            Assert.NotNull(main);
            Assert.False(Program.IsActivated);
            Assert.EndsWith(Program.AssemblyVersion, main.Text);
            Assert.Equal(content, Program.EncryptedFormats.Single().Data.BinaryData);
        }

        [Fact]
        public void Activate_RefusesEmptyFieldsAndABadAddressAndTheLicenceStaysOff()
        {
            var form = new ActivateForm(2, GetString(8176), Guid.Empty);
            using (var dialogs = new Dialogs())
            {
                Ui.Click(form, "btn_activate_Click");
                foreach (string box in new[] { "txt_name", "txt_0", "txt_1", "txt_2" })
                    Ui.Get<TextBox>(form, box).Text = "1234";
                Ui.Get<TextBox>(form, "txt_email").Text = "Name <user@example.com>";
                Ui.Click(form, "btn_activate_Click");
                Ui.Get<TextBox>(form, "txt_email").Text = "user@example.com";
                Ui.Click(form, "btn_activate_Click");

                Assert.Equal(new[] { "لطفا تمام موارد را با دقت بپر کنید", "لطفا یک ایمیل معتبر وارد کنید " }, dialogs.Messages.Take(2));
                Assert.Equal(3, dialogs.Messages.Count);
            }
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(GetString(8176)))
            {
                key.SetValue("Customer", "1234123412341234");
                key.SetValue("Signature", Convert.ToBase64String(new byte[256]));
            }
            Assert.False(form.IsActive());
        }
    }
}
