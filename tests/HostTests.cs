using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Launcher;
using Microsoft.Win32;
using SystemTools;
using Xunit;
using static ResourceStrings.StringTable;

namespace GARRETRA.Tests
{
    public class HostTests
    {
        public HostTests()
        {
            Sandbox.Ensure();
        }

        [Fact]
        public void Install_CopiesTheProgramAndWritesTheRegistryUpToTheFirstWindowsOnlyCall()
        {
            // Requires root, because a non-administrator install restarts itself elevated instead
            // of running.
            Assert.True(ShellHelper.IsAdministrator(), "the install step restarts a non-administrator elevated; run the tests as root");
            using (var form = new MailForm())
            using (var dialogs = new Dialogs())
            {
                Ui.Click(form, "InstallToolStripMenuItem_Click");

                Assert.StartsWith(GetString(8590), dialogs.Messages.Single());
            }
            // The install writes to the sandbox copy of the registry, through MONO_REGISTRY_PATH.
            Assert.True(File.Exists(Program.InstallPath));
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(GetString(8372)))
                Assert.Equal(GetString(8176), key.GetValue(""));
        }

        [Fact]
        public void Uninstall_RemovesThePluginKeysAndEnds()
        {
            Registry.ClassesRoot.CreateSubKey(GetString(8372)).Close();
            foreach (int key in new[] { 8722, 8768, 8176 })
                Registry.ClassesRoot.CreateSubKey(GetString(key) + "\\" + GetString(39042)).Close();
            // Flush writes the keys to the registry files before the separate process reads them.
            Registry.ClassesRoot.Flush();
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GARRETRA.exe");
            // The program runs in its own mono process. It inherits the sandbox variables set in
            // Sandbox's static constructor.
            var start = new ProcessStartInfo("mono", $"\"{program}\" {GetString(8714)}") { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                // Stderr is read before waiting, so a full pipe cannot deadlock. The wait is
                // capped at 60 seconds.
                string errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, errors);
            }
            string classesRoot = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "ClassesRoot");
            // Mono keeps each key as a folder under ClassesRoot, so a missing folder means the key
            // was removed.
            Assert.Empty(new[] { 8372, 8722, 8768, 8176 }.Where(key => Directory.Exists(Path.Combine(classesRoot, GetString(key)))));
        }

        [Fact]
        public void Clean_SetsTheOfficeOptionOfEachInstalledVersion()
        {
            Registry.CurrentUser.CreateSubKey(GetString(36922)).Close();
            using (var form = new MailForm())
            using (var dialogs = new Dialogs())
            {
                Ui.Click(form, "CleanToolStripMenuItem_Click");

                Assert.Equal(GetString(9556), dialogs.Messages.Single());
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetString(36992)))
                Assert.Equal(62, key.GetValue(GetString(37146)));
        }

        [Fact]
        public void About_ShowsTheAssemblyTitleAndCompany()
        {
            string[] shown = null;
            using (var form = new MailForm())
            using (new Dialogs(dialog =>
            {
                if (dialog is AboutDialog.AboutForm about)
                {
                    shown = new[] { Ui.Get<Label>(about, "labelProductName").Text, Ui.Get<Label>(about, "labelCompanyName").Text };
                    about.Close();
                }
            }))
                Ui.Click(form, "AboutToolStripMenuItem_Click");

            Assert.Equal(new[] { "GARRETRA", "GARRETRA" }, shown);
        }

        [Fact]
        public void MobileLookup_ShowsTheErrorWhenTheSignatureServiceFails()
        {
            // The lookup must fail: one message box, an empty list and no certificate.
            using (var form = new MobileSignForm(1))
            using (var dialogs = new Dialogs())
            {
                Ui.Get<TextBox>(form, "national_code_txt").Text = "0012345678";
                Ui.Click(form, "consept_button_Click");

                Assert.Single(dialogs.Messages);
                Assert.Empty(Ui.Get<ListBox>(form, "list_view").Items);
                Assert.Null(form.certificate);
            }
        }

        [Fact]
        public void QRViewer_HidesOnTheUsersCloseButLetsTheApplicationAndWindowsEnd()
        {
            using (var viewer = new QRViewerForm())
            {
                // A close by the user is cancelled. An application exit or a Windows shutdown must
                // go through.
                var user = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Ui.Call(viewer, "QRViewerForm_FormClosing", null, user);
                Assert.True(user.Cancel);
                foreach (CloseReason reason in new[] { CloseReason.ApplicationExitCall, CloseReason.WindowsShutDown })
                {
                    var end = new FormClosingEventArgs(reason, false);
                    Ui.Call(viewer, "QRViewerForm_FormClosing", null, end);
                    Assert.False(end.Cancel);
                }
            }
        }

        [Fact]
        public void NetworkTime_FallsBackToTheLocalClockWithoutTheTimeServers()
        {
            DateTime before = DateTime.Now;
            DateTime time = ShellHelper.GetNetworkTime();
            // Without the time servers, the result must lie between the two local readings taken
            // around the call.
            Assert.InRange(time, before, DateTime.Now);
        }
    }
}
