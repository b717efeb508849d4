/*
 * Entry point of the launcher. Main checks a registry value for the required .NET Framework, runs
 * the activation check, and saves its result and customer code in static fields before starting
 * MailForm. The static path and version fields are computed once, when the class is first used.
 * EnsureAdministrator restarts the executable elevated and ends the current process.
 * CurrentDomainOnAssemblyResolve answers any assembly request from one embedded resource.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;
using SystemTools;
using ResourceStrings;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using GARRETRA;

namespace Launcher
{
    static class Program
    {
        public static string CustomerCode;

        public static string[] CommandLineArgs = null;

        /// <summary>
        /// Built from the executing assembly's name, e.g. an assembly named App gives "App.exe".
        /// </summary>
        private static string exeName = $@"{Assembly.GetExecutingAssembly().GetName().Name}.exe";

        public static string ExecutablePath = Process.GetCurrentProcess().MainModule.FileName;

        /// <summary>
        /// Only a path under the common Program Files folder with exeName appended; nothing is
        /// copied here.
        /// </summary>
        public static string InstallPath = $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)}\{exeName}";

        public static string AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public static bool IsActivated = false;

        public static EncryptedSignedFormat[] EncryptedFormats = null;

        public static Guid ProductId = Guid.Empty;

        public static string ConfigurationValue = StringTable.GetString(20750);

        [STAThread]
        static void Main(string[] my_args)
        {
            CommandLineArgs = my_args;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (IsRequiredFrameworkInstalled()) // بررسی
            {
                var actvationResult = new ActivateForm(2, StringTable.GetString(8176), ProductId);
                // The activation result and customer code are stored before Application.Run, so
                // they are set for any code running in the form's message loop.
                IsActivated = actvationResult.IsActive();
                CustomerCode = actvationResult.customerCode;

                Application.Run(new MailForm());

            }
            else
            {
                MessageBox.Show(StringTable.GetString(20022), "توجه", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }


        }

        public static void EnsureAdministrator(string arguments = "")
        {

            if (!ShellHelper.IsAdministrator())
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                // Removing "\" plus the file name from the full path leaves its folder, e.g.
                // C:\Apps\App.exe gives C:\Apps.
                startInfo.WorkingDirectory = Path.GetFullPath(ExecutablePath).Replace($@"\{Path.GetFileName(ExecutablePath)}", "");

                startInfo.FileName = ExecutablePath;

                // An empty argument string means the new process starts with no arguments.
                if (arguments != "")
                    startInfo.Arguments = arguments;

                // Shell verbs work only with UseShellExecute set to true, as it is above.
                startInfo.Verb = StringTable.GetString(20262);
                try
                {
                    Process.Start(startInfo);
                    // Exits only if Start succeeded. If it throws, for instance when elevation is
                    // refused, the message is shown and the caller continues without elevation.
                    Environment.Exit(0);
                }
                catch
                {
                    MessageBox.Show(StringTable.GetString(20276), StringTable.GetString(13484), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }


        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // در اینجا سعی بر این است که اگر کتابخانه‌هایی جداگانه به پروژه اتصال داده شده باشند در فایل باینری برنامه Embed گردند.

            Stream ms = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString(20584));

            // The buffer is sized from the stream length and filled by one Read call. The
            // requested name in args is ignored, so every request gets the same assembly.
            Byte[] buf = new byte[ms.Length];
            ms.Read(buf, 0, buf.Length);

            return Assembly.Load(buf);
        }

        /// <summary>
        /// بررسی نصب داتنت فریم ورک جدید
        /// </summary>
        private static bool IsRequiredFrameworkInstalled()
        {
            // The 32-bit registry view is opened whatever the bitness of the process.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(StringTable.GetString(20614)))
            {
                // A missing value converts to 0 and a missing key fails the null check, so both
                // report the framework as absent.
                if (ndpKey != null && Convert.ToInt32(ndpKey.GetValue(StringTable.GetString(20720))) >= 394254) //394254 minimum value for requirement framework
                {
                    //.NET requirement 4.6.1 installed
                    return true;
                }
                //.NET requirement not installed
                return false;
            }
        }
    }
}
