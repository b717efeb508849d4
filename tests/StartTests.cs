using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Launcher;
using Xunit;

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
    }
}
