/*
 * Main window of a desktop tool that loads one or more documents, shows whether each is signed or
 * encrypted, and lets the user sign, verify signers, encrypt, decrypt, save and view digests.
 * Loading is driven by the input text box: every change to its text rebuilds
 * Launcher.Program.EncryptedFormats, the shared array the other handlers read, mostly through
 * element 0. Verification runs through SignVerifyAsync, and its progress and final callbacks are
 * marshalled back to the UI thread to fill the dgSign context menu and the status labels. On load
 * the form handles command-line verbs, checks its registry registration and starts three threads
 * for a remote message query, a certificate check and an update check, while a one-second timer
 * later shows any fetched messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using PKTB;
using ISG.DTO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using ResourceStrings;

namespace GARRETRA
{
    /// <summary>
    /// Keeps UI state between handlers in its fields. The visibility of btnApply doubles as the
    /// unsaved-changes flag that is checked on close and when picking a new file.
    /// </summary>
    public class MailForm : Form
    {
        /// <summary>
        /// Runs th1_main, the remote query whose result is stored in msgs for timer1_Tick to
        /// display.
        /// </summary>
        Thread th1;
        /// <summary>
        /// Runs th2_main, the silent check for missing certificates.
        /// </summary>
        Thread th2;
        /// <summary>
        /// Runs th3_main, the silent update check, which only speaks up when a different server
        /// version is found or a download fails.
        /// </summary>
        Thread th3;

        /// <summary>
        /// TryLoadConfig must succeed on this reader before ReadNodeText, GetNewerEntries or
        /// DownloadUpdates are used; both update paths in this form load it first.
        /// </summary>
        XmlConfigUpdate.XmlConfigReader updateConfig;
        /// <summary>
        /// Temporary copies written by linkLabelFileName_LinkClicked so an external program can
        /// open a document; SignForm_FormClosed deletes them and ignores failures.
        /// </summary>
        List<string> tempFiles;

        /// <summary>
        /// Replaced by a new SignDetailForm each time lblViewSignInfo_LinkClicked runs, and
        /// disposed after that dialog closes.
        /// </summary>
        SignDetailForm dtlFrm;
        /// <summary>
        /// Set to true by vrfFrm__FinalSignVerify only when the result arrives from another thread,
        /// and reset by clearData; lblViewSignInfo_LinkClicked uses it to decide whether the detail
        /// form's status must stand in as the final result.
        /// </summary>
        bool verifyCompleted;
        /// <summary>
        /// A single progress window reused by every verification; it is shown when verification
        /// starts and hidden on completion, on clearData and when the detail view opens.
        /// </summary>
        VerifyingForm vrfFrm;
        /// <summary>
        /// Paths picked by dialog, drag and drop or the command line. After loading, entry i
        /// matches Launcher.Program.EncryptedFormats[i]; null means nothing is selected and the
        /// loader returns early.
        /// </summary>
        string[] inputFiles;

        /// <summary>
        /// Response document written by th1_main on its worker thread and by
        /// CheckForMigrationSoftwareInstallation, and read by timer1_Tick; the timer shows
        /// notifications from whichever document is stored at the time of its tick. Null means
        /// there is nothing to show.
        /// </summary>
        XmlDocument msgs;

        /// <summary>
        /// Number of timer ticks left before polling stops. With the one-second interval the timer
        /// checks msgs on at most 10 ticks, about ten seconds, then stops even if nothing arrived.
        /// </summary>
        int msgCount = 10;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem OptionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userGuideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateCheckToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem AboutToolStripMenuItem;
        /// <summary>
        /// Wired to btnAppend_Click, which opens the file picker.
        /// </summary>
        private System.Windows.Forms.Button btnClearForm;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbInputFile;
        private System.Windows.Forms.ToolStripMenuItem CheckUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem InstallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UninstallToolStripMenuItem;
        /// <summary>
        /// Its Click runs SignToolStripMenuItem_Click, and its EnabledChanged copies the enabled
        /// state onto the Sign menu item.
        /// </summary>
        private System.Windows.Forms.Button btnAddSign;
        private System.Windows.Forms.Button btnEncrypt;
        private System.Windows.Forms.GroupBox gb_verify;
        /// <summary>
        /// Multiselect is on, so FileNames can hold several paths that are loaded as one batch.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog inputDocumentDialog;
        /// <summary>
        /// Status line for signing and verification. Its VisibleChanged drives the file-name link,
        /// the encryption label and the encryption icon, and a mouse click on it pops up dgSign.
        /// </summary>
        private System.Windows.Forms.Label lblAddVerifyCheck;
        private System.Windows.Forms.Label lblPropertyFileName;
        /// <summary>
        /// Clicking the link opens a temporary copy of a single document; its MouseClick pops up
        /// dgSign when several documents are loaded.
        /// </summary>
        private System.Windows.Forms.LinkLabel linkLabelFileName;
        /// <summary>
        /// Clicking the signature icon opens the signature detail view through
        /// lblViewSignInfo_LinkClicked.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxFileSign;
        /// <summary>
        /// Visible while changes are held in memory but not yet written; FormClosing and
        /// btnAppend_Click both check it.
        /// </summary>
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.SaveFileDialog saveDocumentDialog;
        private System.Windows.Forms.Label lblPropertyFileEncrypted;
        private System.Windows.Forms.Button btnDecrypt;
        private System.Windows.Forms.ToolStripMenuItem operationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem digestToolStripMenuItem;
        private System.Windows.Forms.PictureBox pictureBoxFileEncrypt;
        /// <summary>
        /// Used as a list of signers. Verification fills it with one item per signer, then appends
        /// a separator and two action items; btnReport_Click relies on those three trailing items.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip dgSign;
        /// <summary>
        /// A Button despite its name; it opens the report through btnReport_Click and becomes
        /// visible only after a verification finishes.
        /// </summary>
        private System.Windows.Forms.Button llblDigest;
        private System.Windows.Forms.ToolStripMenuItem SignToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RefreshVerifiedCertificateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EncryptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DecryptToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.GroupBox groupBoxInfo;
        private System.Windows.Forms.LinkLabel lblIncidentHint;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.PictureBox pictureBoxAboutUs;
        private System.Windows.Forms.PictureBox pictureBoxIncidentHint;
        private System.Windows.Forms.PictureBox pictureBoxUserGuide;
        private System.Windows.Forms.LinkLabel lblUserGuide;
        /// <summary>
        /// Enabled in InitializeComponent with a 1000 ms interval, so it starts polling msgs as
        /// soon as the form is built.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripMenuItem CleanToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem requestSoftwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addVerifyCheckToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registerVerifyCheckToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem subjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem subjectRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem subjectToolStripMenuItem1;

        /// <summary>
        /// Creates the update reader, the temp-file list and the two helper forms before
        /// InitializeComponent builds the controls. No document is loaded until SignForm_Load or a
        /// later file choice sets tbInputFile.Text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MailForm()
        {
            this.updateConfig = new XmlConfigUpdate.XmlConfigReader("");
            this.tempFiles = new List<string>();
            dtlFrm = new SignDetailForm();
            vrfFrm = new VerifyingForm();
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void userGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes a string-table value to the shell, which opens it with the program registered
            // for it.
            Process.Start(StringTable.GetString(8130));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void activateCheckToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This verb is the same one SignForm_Load recognises as a first command-line argument,
            // and in that case it calls this handler directly.
            Launcher.Program.EnsureAdministrator(StringTable.GetString(8168));
            // The activation dialog receives the current ProductId, so it must already be
            // resolved; SignForm_Load reads it from the registry before any user action.
            ActivateForm activateForm = new ActivateForm(2, StringTable.GetString(8176), Launcher.Program.ProductId);
            activateForm.ShowDialog();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which may first offer to save pending changes.
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateScriptFile()
        {
            // The file lives in the TEMP folder and is written only when it is absent. An existing
            // file is returned as it is, and uninstall_plugin deletes it.
            string filePath = System.Environment.GetEnvironmentVariable("TEMP") + @"\eSignObjInit.js";
            if (!File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Create);
                // Writes the AppIcon resource into the stream, which is closed before the path is
                // handed to registration.
                GARRETRA.Properties.Resources.AppIcon.Save(fs);
                fs.Close();
                fs.Dispose();
            }
            return filePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InstallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The empty verb tells EnsureAdministrator no follow-up action is needed after
                // elevation.
                Launcher.Program.EnsureAdministrator("");

                // A new id is generated only when none exists, so registration below always
                // receives a non-empty ProductId.
                if (Launcher.Program.ProductId == System.Guid.Empty)
                    Launcher.Program.ProductId = Guid.NewGuid();

                // Copies the running executable over the installed one when it runs from
                // elsewhere; the copy overwrites an existing file.
                if (Launcher.Program.ExecutablePath != Launcher.Program.InstallPath)
                    File.Copy(Launcher.Program.ExecutablePath, Launcher.Program.InstallPath, true);

                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8230) + Launcher.Program.AssemblyVersion + StringTable.GetString(8284), EventLogEntryType.Information);
                // GenerateScriptFile is called here and again below; the second call finds the
                // file already present and returns the same path.
                SystemTools.ShellHelper.RegistryHelper.RegisterComServer(StringTable.GetString(8372), StringTable.GetString(8176), StringTable.GetString(8384), this.GenerateScriptFile(), Launcher.Program.InstallPath, Launcher.Program.ProductId);
                SystemTools.ShellHelper.RegisterShellCommand(StringTable.GetString(8452), Launcher.Program.InstallPath, this.GenerateScriptFile());
                // Both event-log entries bracket the registration steps; any exception skips the
                // closing entry and is shown to the user instead.
                SystemTools.ShellHelper.MinimizeAllWindows();
                SystemTools.ShellHelper.SetOfficeOptions();
                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8230) + Launcher.Program.AssemblyVersion + StringTable.GetString(8490), EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                // Install failures reach the user only through this message box. No event-log
                // entry records them.
                MessageBox.Show(StringTable.GetString(8590) + ex.Message, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UninstallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uninstall proceeds only on an explicit Yes, because uninstall_plugin ends the
            // process.
            if (MessageBox.Show(StringTable.GetString(8646), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                this.uninstall_plugin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void uninstall_plugin()
        {
            // Elevation uses the uninstall verb, which SignForm_Load recognises on the command
            // line and sends back into this method.
            Launcher.Program.EnsureAdministrator(StringTable.GetString(8714));
            try
            {
                // Each delete throws when its key is absent; that jumps to the catch and skips the
                // remaining deletions and file removals.
                Registry.ClassesRoot.DeleteSubKey(StringTable.GetString(8372));
                Registry.ClassesRoot.DeleteSubKeyTree(StringTable.GetString(8722));
                Registry.ClassesRoot.DeleteSubKeyTree(StringTable.GetString(8768));
                Registry.ClassesRoot.DeleteSubKeyTree(StringTable.GetString(8176));
                SystemTools.ShellHelper.MinimizeAllWindows();

                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8824), EventLogEntryType.Information);

                // Removes the script written by GenerateScriptFile and then the installed
                // executable; File.Delete does not throw when a file is missing.
                File.Delete(System.Environment.GetEnvironmentVariable("TEMP") + @"\eSignObjInit.js");
                File.Delete(Launcher.Program.InstallPath);

                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8892), EventLogEntryType.Information);

                return;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(StringTable.GetString(1362), ex.Message, EventLogEntryType.Error);
                return;
            }
            finally
            {
                // The finally block runs after both the success and the failure path, writes a
                // last event-log entry and ends the process with exit code 0, so callers never
                // regain control.
                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8942), EventLogEntryType.Error);
                System.Environment.Exit(0);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing true makes every outcome visible, including "already current" and "config
            // not loaded".
            this.UpdateToolStripMenuItem_Click(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void th3_main()
        {
            // Passing false keeps the startup check quiet unless a different version is found or
            // an error message comes from start_exe.
            this.UpdateToolStripMenuItem_Click(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateToolStripMenuItem_Click(bool report_if_not_new)
        {
            try
            {
                // Loads the remote update description; when it fails, the user hears about it only
                // in the interactive mode.
                if (this.updateConfig.TryLoadConfig(StringTable.GetString(8986)))
                {
                    string serverVersion = this.updateConfig.ReadNodeText();
                    // Any difference between the two version strings counts as an update, because
                    // they are compared as plain text rather than ordered.
                    if (serverVersion != Launcher.Program.AssemblyVersion)
                    {
                        // The list of newer entries is appended to a string-table prefix and shown
                        // in the confirmation prompt.
                        string versionFileName = StringTable.GetString(9016) + this.updateConfig.GetNewerEntries(Launcher.Program.AssemblyVersion);
                        if (MessageBox.Show(StringTable.GetString(9046) + serverVersion + StringTable.GetString(9074) + versionFileName + StringTable.GetString(9100), StringTable.GetString(9172), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The update verb matches the branch in SignForm_Load that repeats the
                            // download after elevation without asking again.
                            Launcher.Program.EnsureAdministrator(StringTable.GetString(9184));
                            if (this.start_exe())
                            {
                                // start_exe has already launched the executable again, so this
                                // process exits at once.
                                Environment.Exit(0);
                            }
                        }
                    }
                    else if (report_if_not_new)
                    {
                        MessageBox.Show(StringTable.GetString(9192), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else if (report_if_not_new)
                {
                    MessageBox.Show(StringTable.GetString(9246), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Errors are always written to the event log, but shown to the user only in the
                // interactive mode.
                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8230) + Launcher.Program.AssemblyVersion + StringTable.GetString(9384) + ex.Message, EventLogEntryType.Error);
                if (report_if_not_new)
                {
                    MessageBox.Show(ex.Message, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool start_exe()
        {
            try
            {
                // Nothing is launched unless DownloadUpdates reports success.
                if (this.updateConfig.DownloadUpdates())
                {
                    Process exe = new Process();
                    exe.StartInfo.UseShellExecute = true;
                    // The working directory is the executable's full path with a string-table
                    // piece plus the file name removed, leaving its folder.
                    exe.StartInfo.WorkingDirectory = Path.GetFullPath(Launcher.Program.ExecutablePath).Replace(StringTable.GetString(164) + Path.GetFileName(Launcher.Program.ExecutablePath), "");
                    exe.StartInfo.FileName = Launcher.Program.ExecutablePath;
                    exe.Start();
                    // True tells callers to end the current process, because a new instance has
                    // just been started.
                    return true;
                }
                else
                {
                    MessageBox.Show(StringTable.GetString(9422), StringTable.GetString(4792), MessageBoxButtons.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(StringTable.GetString(9488) + ex.Message, StringTable.GetString(4792), MessageBoxButtons.OK);
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutDialog.AboutForm eboutBox = new AboutDialog.AboutForm();
            eboutBox.ShowDialog();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void optionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // False means results and errors are shown, unlike the silent run on th2.
            this.OptionToolStripMenuItem_Click(false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void digestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns quietly when the first document has no data. A null EncryptedFormats
                // throws instead, and the empty catch below also ends the handler quietly.
                if (Launcher.Program.EncryptedFormats[0].Data == null)
                    return;
                DigestForm df = new DigestForm();
                SHA1Managed sha1 = new SHA1Managed();
                // For an encrypted document these digests cover the encrypted bytes, since
                // Decrypt2FileToolStripMenuItem_Click decrypts this same buffer.
                df.tbSHA1.Text = BitConverter.ToString(sha1.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "");
                SHA256Managed sha256 = new SHA256Managed();
                df.tbSHA256.Text = BitConverter.ToString(sha256.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "");
                MD5 md5 = MD5.Create();
                df.tbMD5.Text = BitConverter.ToString(md5.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "");
                df.ShowDialog();
            }
            catch
            { }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The boolean returned by SetOfficeOptions chooses between the two messages.
            if (SystemTools.ShellHelper.SetOfficeOptions())
                MessageBox.Show(StringTable.GetString(9556));
            else
                MessageBox.Show(StringTable.GetString(9610));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MenuItemsAdd_Click(object sender, EventArgs e)
        {
            // The code is sent to CheckForMigrationSoftwareInstallation, where it becomes part of
            // the request; an empty result covers both failure and a negative server answer.
            string extFile = CheckForMigrationSoftwareInstallation(5000);
            if (extFile == "")
            {
                MessageBox.Show(StringTable.GetString(9764));
                return;
            }
            // The server's reply text is handed straight to the shell to open.
            System.Diagnostics.Process.Start(extFile);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuItemsreg_Click(object sender, EventArgs e)
        {
            // Same flow as MenuItemsAdd_Click with code 5001 and a shared failure message.
            string extFile = CheckForMigrationSoftwareInstallation(5001);
            if (extFile == "")
            {
                MessageBox.Show(StringTable.GetString(9846));
                return;
            }
            System.Diagnostics.Process.Start(extFile);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuSubject_Click(object sender, EventArgs e)
        {
            // Same flow with code 5002.
            string extFile = CheckForMigrationSoftwareInstallation(5002);
            if (extFile == "")
            {
                MessageBox.Show(StringTable.GetString(9846));
                return;
            }
            System.Diagnostics.Process.Start(extFile);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuSubreg_Click(object sender, EventArgs e)
        {
            // Same flow with code 5003.
            string extFile = CheckForMigrationSoftwareInstallation(5003);
            if (extFile == "")
            {
                MessageBox.Show(StringTable.GetString(9846));
                return;
            }
            System.Diagnostics.Process.Start(extFile);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuSubject1_Click(object sender, EventArgs e)
        {
            // Same flow with code 5004.
            string extFile = CheckForMigrationSoftwareInstallation(5004);
            if (extFile == "")
            {
                MessageBox.Show(StringTable.GetString(9846));
                return;
            }
            System.Diagnostics.Process.Start(extFile);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkRegistry()
        {
            // The product key is opened read-only and must carry two named values.
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(StringTable.GetString(8176), false);
            // Registration counts as complete only when that key has both values and three further
            // keys exist under HKEY_CLASSES_ROOT.
            if (key == null || key.GetValue(StringTable.GetString(9926)) == null || key.GetValue(StringTable.GetString(9938)) == null ||
                Registry.ClassesRoot.OpenSubKey(StringTable.GetString(8722), false) == null ||
                Registry.ClassesRoot.OpenSubKey(StringTable.GetString(8768), false) == null ||
                Registry.ClassesRoot.OpenSubKey(StringTable.GetString(8372), false) == null)
            {
                return false;
            }
            // The key is closed only on the success path; the early false return leaves it to the
            // runtime.
            if (key != null)
            {
                key.Close();
                key = null;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SignForm_Load(object sender, EventArgs e)
        {
            // Queries network time at the start of loading; the value is not kept here.
            SystemTools.ShellHelper.GetNetworkTime();

            try
            {
                // Appends a string-table separator and the assembly version to the designer title.
                this.Text = this.Text + StringTable.GetString(9950) + Launcher.Program.AssemblyVersion;
                lblAddVerifyCheck.Text = "";
                // Activation is offered only while the program is not activated.
                activateCheckToolStripMenuItem.Enabled = !Launcher.Program.IsActivated;
                lblAddVerifyCheck.Visible = false;

                // The first argument selects an action. Each verb is compared against a
                // string-table value, and any other argument longer than three characters is
                // treated as a file path.
                if (Launcher.Program.CommandLineArgs.Length > 0)
                {

                    // Either of these two verbs shows a message and ends the process before the
                    // window appears.
                    if (Launcher.Program.CommandLineArgs[0] == StringTable.GetString(9972) || Launcher.Program.CommandLineArgs[0] == StringTable.GetString(9980))
                    {
                        MessageBox.Show(StringTable.GetString(9988));
                        Environment.Exit(0);
                    }
                    else if (Launcher.Program.CommandLineArgs[0] == StringTable.GetString(8168))
                    {
                        this.activateCheckToolStripMenuItem_Click(null, null);
                        // Arguments are cleared once the activation verb has been consumed.
                        Launcher.Program.CommandLineArgs = new string[0];
                    }
                    else if (Launcher.Program.CommandLineArgs[0] == StringTable.GetString(8714))
                    {
                        // uninstall_plugin ends the process in its finally block, so the Exit call
                        // after it is not reached.
                        this.uninstall_plugin();
                        Environment.Exit(0);
                    }
                    else if (Launcher.Program.CommandLineArgs[0] == StringTable.GetString(9184))
                    {
                        // This is the elevated continuation of UpdateToolStripMenuItem_Click: the
                        // config is loaded and the download starts without another prompt.
                        Launcher.Program.EnsureAdministrator(StringTable.GetString(9184));
                        if (this.updateConfig.TryLoadConfig(StringTable.GetString(8986)))
                        {
                            if (this.start_exe())
                            {
                                Environment.Exit(0);
                            }
                        }
                        Launcher.Program.CommandLineArgs = new string[0];
                    }
                    else if (Launcher.Program.CommandLineArgs[0] == StringTable.GetString(10478))
                    {
                        // The second argument names a folder, and its top-level files become the
                        // batch. A missing second argument throws, which the outer catch logs,
                        // skipping the registry and install steps below.
                        this.inputFiles = Directory.GetFiles(Launcher.Program.CommandLineArgs[1]);
                        if (this.inputFiles.Length == 0)
                            this.inputFiles = null;
                    }
                    else if (Launcher.Program.CommandLineArgs[0].Length > 3)
                        this.inputFiles = Launcher.Program.CommandLineArgs;

                }

                // ProductId is resolved before the threads start, because th1_main skips its
                // request when the id is empty.
                RegistryKey pluginKey = Registry.ClassesRoot.OpenSubKey(StringTable.GetString(8176));
                if (pluginKey != null)
                {
                    if (pluginKey.GetValue(StringTable.GetString(9938)) != null)
                    {
                        // Guid.Parse throws on a malformed value; the catch logs it and skips the
                        // registration checks that follow.
                        Launcher.Program.ProductId = Guid.Parse(pluginKey.GetValue(StringTable.GetString(9938)).ToString());
                    }
                    else
                    {
                        // A generated id is used for this run only; nothing here writes it back to
                        // the key.
                        Launcher.Program.ProductId = Guid.NewGuid();
                    }
                    pluginKey.Close();
                }

                if (!this.checkRegistry())
                {
                    DialogResult result = DialogResult.Yes;
                    // Administrators install without being asked. Other users get a prompt, since
                    // installing triggers elevation.
                    if (!SystemTools.ShellHelper.IsAdministrator())
                    {
                        result = MessageBox.Show(StringTable.GetString(10486), StringTable.GetString(4716), MessageBoxButtons.YesNo);
                    }
                    if (result == DialogResult.Yes)
                    {
                        InstallToolStripMenuItem_Click(null, null);
                        // After an install attempt the Install item is disabled; declining
                        // disables Uninstall instead, because there is nothing registered to
                        // remove.
                        InstallToolStripMenuItem.Enabled = false;
                    }
                    else
                        UninstallToolStripMenuItem.Enabled = false;
                }
                else
                    InstallToolStripMenuItem.Enabled = false;

                // When registration is in place and the program runs from another location, the
                // installed copy is refreshed if it is missing or its ProductVersion differs from
                // this assembly's version.
                if (!InstallToolStripMenuItem.Enabled && Launcher.Program.ExecutablePath != Launcher.Program.InstallPath)
                {
                    if ((!File.Exists(Launcher.Program.InstallPath) || FileVersionInfo.GetVersionInfo(Launcher.Program.InstallPath).ProductVersion != Launcher.Program.AssemblyVersion))
                        this.InstallToolStripMenuItem_Click(null, null);
                }

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(10700) + ex.Message, EventLogEntryType.Error);
            }
            // The threads start after the try block, so they run even when startup steps failed.
            th1 = new Thread(new ThreadStart(this.th1_main));
            th1.Name = StringTable.GetString(10756);
            th1.Start();

            th2 = new Thread(new ThreadStart(this.th2_main));
            th2.Name = StringTable.GetString(10808);
            th2.Start();


            th3 = new Thread(new ThreadStart(this.th3_main));
            th3.Name = StringTable.GetString(10874);
            th3.Start();

            if (this.inputFiles != null)
            {
                // Setting the text raises TextChanged, which runs rbFileEncrypted_CheckedChanged
                // and loads the documents. Several files show their count plus a string-table
                // suffix instead of a path.
                this.tbInputFile.Text = this.inputFiles.Length == 1 ? this.inputFiles[0] : this.inputFiles.Length.ToString() + StringTable.GetString(10916);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SignForm_FormClosed(object sender, FormClosedEventArgs e)
        {

            // Deletes each temporary copy and ignores files that are still locked or already gone.
            foreach (string s in this.tempFiles)
            {
                try
                {
                    File.Delete(s);
                }
                catch { }
            }
            this.tempFiles.Clear();

            if (Launcher.Program.EncryptedFormats != null)
            {
                // Cancels any verification still running, so no callback reaches controls that are
                // being destroyed.
                for (int i = 0; i < Launcher.Program.EncryptedFormats.Length; i++)
                {
                    Launcher.Program.EncryptedFormats[i].SignVerifyCancelAsync();
                }
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SignForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt appears only while unsaved changes exist. Answering No closes without
            // saving, and cancelling the Save As dialog keeps the window open.
            if (btnApply.Visible == true && MessageBox.Show(StringTable.GetString(10950), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                e.Cancel = !this.Save2File(true);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void th2_main()
        {
            // Runs the certificate check in silent mode on its own thread.
            this.OptionToolStripMenuItem_Click(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionToolStripMenuItem_Click(bool silence)
        {

            // GetMissingCertificates returns null on failure, which is different from an empty
            // list meaning nothing is missing.
            CertificateTools.CertificateUpdater ipk = new CertificateTools.CertificateUpdater();

            List<CertificateTools.CertificateUpdater.CertificateEntry> CertificateList = ipk.GetMissingCertificates();

            if (CertificateList == null)
            {
                if (!silence)
                {
                    MessageBox.Show(StringTable.GetString(11044), StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return;
            }

            // Drops entries whose name contains a string-table value. After RemoveAt the index
            // steps back so the entry that moved into that slot is checked: for [A, B, C] with B
            // matching, i goes 1, then 0 after the decrement, then 1 again, which is now C.
            for (int i = 0; i < CertificateList.Count; i++)
            {
                if (CertificateList[i].Name.Contains(StringTable.GetString(11194)))
                {
                    CertificateList.RemoveAt(i);
                    i--;
                }
            }

            if (CertificateList.Count > 0)
            {
                // The install prompt appears even in silent mode; silence only suppresses the
                // failure and "nothing missing" messages.
                if (MessageBox.Show(StringTable.GetString(11234), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    foreach (CertificateTools.CertificateUpdater.CertificateEntry csp in CertificateList)
                    {
                        ipk.InstallCertificate(csp);
                    }
                    MessageBox.Show(StringTable.GetString(11386));
                }
            }
            else
            {
                if (!silence)
                {
                    MessageBox.Show(StringTable.GetString(11454), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tbInputFile_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only file drops carry a string array; any other payload leaves the current selection
            // unchanged.
            if (files != null)
            {
                this.inputFiles = files;
                // Setting the text triggers loading. Dropping the same single file again leaves
                // the text unchanged, so no TextChanged fires and nothing reloads.
                if (files.Length == 1)
                    this.tbInputFile.Text = files[0];
                else
                {
                    this.tbInputFile.Text = files.Length.ToString() + StringTable.GetString(10916);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tbInputFile_DragEnter(object sender, DragEventArgs e)
        {
            // Wired to DragOver rather than DragEnter. It accepts only file drops, which is what
            // allows the DragDrop event to fire.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblAddVerifyCheck_VisibleChanged(object sender, EventArgs e)
        {
            // Keeps the file-name link, the encryption label and its icon shown or hidden together
            // with the status line.
            this.linkLabelFileName.Visible = this.lblPropertyFileEncrypted.Visible = this.lblAddVerifyCheck.Visible;
            this.pictureBoxFileEncrypt.Visible = this.lblAddVerifyCheck.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void clearData()
        {
            // Returns at once when no document is loaded.
            if (Launcher.Program.EncryptedFormats == null)
                return;
            // Resets verification state and the buttons, hides the progress window, cancels and
            // cleans the loaded format at index 0 and empties dgSign, then drops the shared array
            // so later handlers see no document.
            for (int i = 0; i < Launcher.Program.EncryptedFormats.Length; i++)
            {
                this.verifyCompleted = false;
                Launcher.Program.EncryptedFormats[0].SignVerifyCancelAsync();
                this.vrfFrm.Hide();
                this.lblAddVerifyCheck.Text = "";
                this.lblAddVerifyCheck.Visible = false;
                this.btnEncrypt.Enabled = this.btnAddSign.Enabled = this.btnDecrypt.Enabled = false;
                this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = false;
                this.pictureBoxFileSign.Visible = false;
                this.btnApply.Visible = this.llblDigest.Visible = false;
                Launcher.Program.EncryptedFormats[0].Clean();
                this.dgSign.Items.Clear();

            }
            Launcher.Program.EncryptedFormats = null;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbFileEncrypted_CheckedChanged(object sender, EventArgs e)
        {
            // Every text change starts from a clean state, including the empty text
            // btnAppend_Click sets first.
            this.clearData();

            if (tbInputFile.Text == "")
                return;
            if (this.inputFiles == null)
                return;
            // A single path must exist on disk. For several files the box holds a count, not a
            // path, so no existence check is possible here.
            if (this.inputFiles.Length == 1 && !File.Exists(tbInputFile.Text))
                return;

            int cntSigned = 0;

            // The new array is shared through Launcher.Program at once, so other handlers see
            // partly filled entries if they run during this loop.
            EncryptedSignedFormat[] formats = Launcher.Program.EncryptedFormats = new EncryptedSignedFormat[this.inputFiles.Length];
            btnAddSign.Enabled = true;
            lblAddVerifyCheck.Visible = true;
            lblAddVerifyCheck.ForeColor = System.Drawing.Color.Blue;

            for (int i = 0; i < formats.Length; i++)
            {
                formats[i] = new EncryptedSignedFormat();
                // The extension is lowercased and a string-table piece is removed from it; the
                // result is compared with the container extension below and is also kept as
                // FileFormat for plain files.
                string ext = Path.GetExtension(this.inputFiles[i]).ToLower().Replace(StringTable.GetString(11500), "");

                if (ext == StringTable.GetString(11506))
                {
                    // Container files are parsed by Read. The result 2 produces a message naming
                    // the file, and any other non-zero result a generic one; either way everything
                    // is cleared, so one bad file cancels the whole batch.
                    int result = formats[i].Read(this.inputFiles[i]);
                    if (result != 0)
                    {
                        if (result == 2)
                            MessageBox.Show(Path.GetFileName(this.inputFiles[i]) + StringTable.GetString(11516), StringTable.GetString(11708), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        else
                            MessageBox.Show(StringTable.GetString(11722), StringTable.GetString(11708), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.clearData();
                        return;
                    }
                }
                else
                {
                    formats[i].FileFormat = ext;
                    formats[i].FileName = Path.GetFileName(this.inputFiles[i]);
                    formats[i].Data = new Data();
                    // Plain files are read whole into memory and start as neither signed nor
                    // encrypted.
                    formats[i].Data.BinaryData = File.ReadAllBytes(this.inputFiles[i]);
                    // Signatures embedded in a PDF are carried over as Signer entries holding the
                    // signing date and the DER certificate with empty signature bytes, and the
                    // document is marked signed.
                    if (formats[i].GetFileType() == FileType.pdf)
                    {
                        List<SignInfo> list = formats[i].GetSignerList();
                        if (list.Count > 0)
                        {
                            formats[i].Data.Signed = true;
                            formats[i].Sign.Format = StringTable.GetString(11822);
                            foreach (SignInfo info in list)
                            {
                                formats[i].Sign.Signer.Add(new Signer() { date = info.date, Sign = new byte[] { },
                                    Certificate = info.cert.Export(X509ContentType.Cert)
                                });
                            }
                        }
                    }
                }


                // A single document gets the detailed view; with several, each file becomes an
                // item in dgSign instead.
                if (inputFiles.Length == 1)
                {
                    this.linkLabelFileName.Text = formats[i].FileName;

                    if (formats[i].Data.Signed == true)
                    {
                        this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Blue;
                        this.lblAddVerifyCheck.Text = string.Format(StringTable.GetString(11840), formats[i].Sign.Signer.Count.ToString());
                        // Signatures placed before encryption are not verified here, and adding
                        // signatures is blocked; otherwise verification starts right away.
                        if (!formats[i].SignBeforeEncrypt())
                        {
                            this.btnAddSign.Enabled = this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = true;
                            this.lblPropertyFileEncrypted_LinkClicked(null, null);
                        }
                        else
                        {
                            this.btnAddSign.Enabled = this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = false;

                            this.lblAddVerifyCheck.Text += StringTable.GetString(11912);
                        }
                    }
                    else
                    {
                        this.lblAddVerifyCheck.Text = StringTable.GetString(12030);
                        this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Black;
                    }

                    // The encrypt and decrypt buttons are mutually exclusive, following the
                    // encryption flag.
                    this.btnEncrypt.Enabled = !formats[i].Data.Encrypted;
                    this.btnDecrypt.Enabled = formats[i].Data.Encrypted;

                    if (formats[i].Data.Encrypted)
                    {
                        this.pictureBoxFileEncrypt.Image = GARRETRA.Properties.Resources.GetFirstBitmap();
                        this.lblPropertyFileEncrypted.ForeColor = System.Drawing.Color.Black;
                        this.lblPropertyFileEncrypted.Text = StringTable.GetString(12070);
                    }
                    else
                    {
                        this.pictureBoxFileEncrypt.Image = GARRETRA.Properties.Resources.GetTenthBitmap();
                        this.lblPropertyFileEncrypted.ForeColor = System.Drawing.Color.Blue;
                        this.lblPropertyFileEncrypted.Text = StringTable.GetString(12138);
                    }
                }
                else
                {
                    this.dgSign.Items.Add(Path.GetFileName(this.inputFiles[i]));
                    if (formats[i].Data.Signed == true)
                    {
                        this.dgSign.Items[this.dgSign.Items.Count - 1].ToolTipText = StringTable.GetString(12184) + formats[i].Sign.Signer.Count.ToString() + StringTable.GetString(12216);
                        cntSigned++;
                        // Any one file of the batch that was signed before encryption disables
                        // adding signatures for the whole batch and takes over the status text.
                        if (formats[i].SignBeforeEncrypt())
                        {
                            this.btnAddSign.Enabled = this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = false;
                            this.lblAddVerifyCheck.Text = StringTable.GetString(12254);
                        }
                    }
                }
            }

            if (this.inputFiles.Length > 1)
            {
                this.linkLabelFileName.Text = this.inputFiles.Length.ToString() + StringTable.GetString(12412);
                this.btnEncrypt.Enabled = false;
                this.btnDecrypt.Enabled = false;
                this.pictureBoxFileEncrypt.Visible = false;
                // The summary is written only when no file set a status text. For example, three
                // files with two signed give the count 2, a string-table piece, then 3.
                if (this.lblAddVerifyCheck.Text == "")
                {
                    this.lblAddVerifyCheck.Text = cntSigned.ToString() + StringTable.GetString(12456) + this.inputFiles.Length.ToString() + StringTable.GetString(12478);
                    this.lblPropertyFileEncrypted.Text = "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblPropertyFileEncrypted_LinkClicked(object sender, EventArgs e)
        {
            // Verification is skipped for documents signed before encryption.
            if (Launcher.Program.EncryptedFormats[0].SignBeforeEncrypt())
                return;

            this.llblDigest.Visible = false;
            // Old signer items are removed before new ones arrive, so dgSign never holds results
            // from two runs.
            this.dgSign.Items.Clear();

            // With no signers there is nothing to verify; the status line says so and the progress
            // window stays hidden.
            if (Launcher.Program.EncryptedFormats[0].Sign.Signer.Count == 0)
            {
                this.lblAddVerifyCheck.Text = StringTable.GetString(12512);
                this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Black;
                return;
            }

            this.vrfFrm.lblVerifing.Text = StringTable.GetString(12560);
            this.vrfFrm.progressBar.Visible = true;
            this.vrfFrm.progressBar.Value = 0;
            // One step per signer; vrfFrm_ProgressChanged adds one step per callback.
            this.vrfFrm.progressBar.Maximum = Launcher.Program.EncryptedFormats[0].Sign.Signer.Count;
            // Puts the progress window's right edge on the form's right edge, just below the form.
            // Example: form at (100,100) with size 629×350 and a 300-pixel-wide window gives
            // (100+629-300, 100+350) = (429, 450).
            this.vrfFrm.Location = this.Location + this.Size - new System.Drawing.Size(this.vrfFrm.Size.Width, 0);
            this.vrfFrm.Show();


            // The verification library calls the final callback once with the overall status and
            // the progress callback once per signer, possibly from a worker thread.
            Launcher.Program.EncryptedFormats[0].SignVerifyAsync(new Action<ValidationStatus>(this.vrfFrm__FinalSignVerify), new Action<int, bool, CertificateValidationForSignResult>(this.vrfFrm_ProgressChanged));
        }

        /// <summary>
        /// Called once for each verified signer; each call adds one dgSign item carrying the
        /// signer's certificate, an icon and a tooltip for its result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void vrfFrm_ProgressChanged(int idx, bool crlRslt, CertificateValidationForSignResult vsr)
        {
            try
            {
                // When called from a worker thread, the call is repeated on the progress bar's UI
                // thread with the same arguments and the worker call returns.
                if (this.vrfFrm.progressBar.InvokeRequired)
                {
                    vrfFrm.progressBar.Invoke(new Action<int, bool, CertificateValidationForSignResult>(vrfFrm_ProgressChanged), new object[] { idx, crlRslt, vsr });
                    return;
                }
                this.vrfFrm.progressBar.Value += 1;
                this.vrfFrm.lblVerifing.Text = StringTable.GetString(12610) + (idx + 1).ToString() + StringTable.GetString(12654) + Launcher.Program.EncryptedFormats[0].Sign.Signer.Count.ToString() + StringTable.GetString(12666);

                // idx indexes the signer list of document 0, which also supplies the certificate
                // shown later by showCertDetail.
                X509Certificate2 cert = new X509Certificate2(Launcher.Program.EncryptedFormats[0].Sign.Signer[idx].Certificate);
                System.Drawing.Image img;
                // A failed revocation check or a Fail status gets the failure icon, Untrust gets
                // the warning icon, and anything else the success icon.
                if (crlRslt == false || vsr.status == ValidationStatus.Fail)
                    img = GARRETRA.Properties.Resources.GetSeventhBitmap();
                else if (vsr.status == ValidationStatus.Untrust)
                    img = GARRETRA.Properties.Resources.GetNinthBitmap();
                else
                    img = GARRETRA.Properties.Resources.GetEighthBitmap();

                string subName = cert.GetNameInfo(X509NameType.SimpleName, false);
                // The display name starts as the certificate's simple name. When a first subject
                // attribute exists it replaces that name, with a second attribute appended after a
                // separator; otherwise a third attribute is tried as the replacement.
                string[] items = SystemTools.ShellHelper.GetValuesByKey(cert.SubjectName.Name, StringTable.GetString(12678));
                if (items != null && items.Length > 0)
                {
                    subName = items[0];
                    items = SystemTools.ShellHelper.GetValuesByKey(cert.SubjectName.Name, StringTable.GetString(12684));
                    if (items != null && items.Length > 0)
                    {
                        subName += StringTable.GetString(12692) + items[0];
                    }
                }
                else
                {
                    items = SystemTools.ShellHelper.GetValuesByKey(cert.SubjectName.Name, StringTable.GetString(12698));
                    if (items != null && items.Length > 0)
                        subName = items[0];
                }

                // Item text is the 1-based position, a separator, the signing date in Persian
                // calendar form, another separator and the name.
                subName = (idx + 1).ToString() + StringTable.GetString(12706) + SystemTools.ShellHelper.ToPersianDateString(Launcher.Program.EncryptedFormats[0].Sign.Signer[idx].date) + StringTable.GetString(2860) + subName;
                dgSign.Items.Add(subName, img);
                int j = dgSign.Items.Count - 1;
                dgSign.Items[j].Tag = cert;
                // The tooltip follows the same three cases as the icon. btnReport_Click compares
                // these tooltips with the success text to judge overall validity.
                if (crlRslt == false || vsr.status == ValidationStatus.Fail)
                    dgSign.Items[j].ToolTipText = StringTable.GetString(12714);
                else if (vsr.status == ValidationStatus.Untrust)
                    dgSign.Items[j].ToolTipText = StringTable.GetString(12752);
                else
                    dgSign.Items[j].ToolTipText = StringTable.GetString(12826);
                dgSign.Items[j].Click += new EventHandler(this.showCertDetail);
            }
            catch { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void vrfFrm__FinalSignVerify(ValidationStatus validationResult)
        {
            try
            {
                // verifyCompleted is set only on this cross-thread path, before the call is
                // repeated on the UI thread.
                if (this.InvokeRequired)
                {
                    this.verifyCompleted = true;
                    this.Invoke(new Action<ValidationStatus>(vrfFrm__FinalSignVerify), new object[] { validationResult });
                    return;
                }
                vrfFrm.Hide();
                if (validationResult == ValidationStatus.Good)
                {
                    this.pictureBoxFileSign.Image = GARRETRA.Properties.Resources.GetEighthBitmap();
                    this.lblAddVerifyCheck.Text = string.Format(StringTable.GetString(12858),
                        Launcher.Program.EncryptedFormats[0].Sign.Signer.Count.ToString());
                    this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Green;

                    // On a good result for a plain document, the document opens automatically only
                    // if the signature icon was still hidden, which is the case on the first
                    // verification after loading.
                    if ((!pictureBoxFileSign.Visible) && !Launcher.Program.EncryptedFormats[0].Data.Encrypted)
                        this.linkLabelFileName_LinkClicked(null, null);

                }
                else if (validationResult == ValidationStatus.Untrust)
                {
                    this.pictureBoxFileSign.Image = GARRETRA.Properties.Resources.GetNinthBitmap();
                    this.lblAddVerifyCheck.Text = string.Format(StringTable.GetString(12978),
                        Launcher.Program.EncryptedFormats[0].Sign.Signer.Count.ToString());
                    this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.DarkGreen;
                }
                else
                {
                    this.pictureBoxFileSign.Image = GARRETRA.Properties.Resources.GetSeventhBitmap();
                    this.lblAddVerifyCheck.Text = string.Format(StringTable.GetString(13176),
                        Launcher.Program.EncryptedFormats[0].Sign.Signer.Count.ToString());
                    this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Red;
                }

                // The signature icon and the report button become visible whatever the result.
                pictureBoxFileSign.Visible = true;
                this.llblDigest.Visible = true;

                // These three trailing items, a separator, re-verify and report, are the ones
                // btnReport_Click leaves out of the signer list.
                this.dgSign.Items.Add(new ToolStripSeparator());
                this.dgSign.Items.Add(StringTable.GetString(13308), null, this.lblPropertyFileEncrypted_LinkClicked);
                this.dgSign.Items.Add(StringTable.GetString(13346), null, this.btnReport_Click);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnAppend_Click(object sender, EventArgs e)
        {
            // With unsaved changes and a Yes answer, this click saves via Save As instead of
            // opening the picker; the user must click again to choose a file.
            if (btnApply.Visible == true && MessageBox.Show(StringTable.GetString(13386), StringTable.GetString(13484), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
            {
                this.btnApply_Click(sender, e);
            }
            else
            {
                // An empty filter lets every file type be picked.
                this.inputDocumentDialog.Filter = "";
                if (this.inputDocumentDialog.ShowDialog() == DialogResult.OK)
                {
                    // Clearing the text first means that re-picking the same single file still
                    // raises TextChanged when the path is set again.
                    tbInputFile.Text = "";
                    this.inputFiles = this.inputDocumentDialog.FileNames;
                    if (this.inputDocumentDialog.FileNames.Length == 1)
                        this.tbInputFile.Text = this.inputDocumentDialog.FileName;
                    else
                    {
                        this.tbInputFile.Text = this.inputDocumentDialog.FileNames.Length.ToString() + StringTable.GetString(10916);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tbInputFile_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Wired to the file-name link's MouseClick; with several documents the click shows
            // dgSign instead of opening a file.
            if (Launcher.Program.EncryptedFormats.Length > 1)
                this.btnReport_MouseClick(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void linkLabelFileName_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only a single loaded document can be opened.
            if (Launcher.Program.EncryptedFormats.Length > 1)
                return;

            if (Launcher.Program.EncryptedFormats[0].Data.Encrypted)
            {
                MessageBox.Show(StringTable.GetString(13496));
                return;
            }

            try
            {
                // GetTempFileName creates a unique temporary file, and a new name is built from it
                // by adding the same string-table piece the loader strips from extensions,
                // followed by FileFormat, so the copy carries the original extension.
                string tempFile = Path.GetTempFileName() + StringTable.GetString(11500) + Launcher.Program.EncryptedFormats[0].FileFormat;
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
                // Recorded before writing, so the file is still deleted on close if the write or
                // the launch fails.
                this.tempFiles.Add(tempFile);
                File.WriteAllBytes(tempFile, Launcher.Program.EncryptedFormats[0].Data.BinaryData);
                System.Diagnostics.Process.Start(tempFile);
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnEncrypt_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the Encrypt menu item in step with the button.
            this.EncryptToolStripMenuItem.Enabled = this.btnEncrypt.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnEncrypt_Click(object sender, EventArgs e)
        {
            // Encryption requires activation; without it the user is only offered the activation
            // dialog.
            if (Launcher.Program.IsActivated == false)
            {
                if (MessageBox.Show(StringTable.GetString(13588), StringTable.GetString(13484), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.activateCheckToolStripMenuItem_Click(null, null);
                }
            }
            else
            {
                // Encryption works on exactly one document; with a batch the button is disabled.
                if (Launcher.Program.EncryptedFormats.Length != 1)
                {
                    MessageBox.Show(StringTable.GetString(13770), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.btnEncrypt.Enabled = false;
                    return;
                }

                if (Launcher.Program.EncryptedFormats[0].Data.Encrypted)
                {
                    MessageBox.Show(StringTable.GetString(13902), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.btnEncrypt.Enabled = false;
                    return;
                }

                EncryptForm ef = new EncryptForm();
                // Processing goes on only when EncryptForm returns OK. The UI updates further down
                // treat document 0 as encrypted from then on.
                if (ef.ShowDialog() == DialogResult.OK)
                {

                    if (MessageBox.Show(StringTable.GetString(14020), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Saving writes the container next to the input file, without a dialog.
                        if (this.Save2File(false))
                        {
                            this.btnApply.Visible = false;
                            if (MessageBox.Show(StringTable.GetString(14134), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Environment.Exit(0);
                            }
                            else
                                this.tbInputFile.Text = Path.GetDirectoryName(this.tbInputFile.Text) + @"\" + Path.GetFileNameWithoutExtension(this.tbInputFile.Text) + StringTable.GetString(8372);

                        }
                        else
                        {
                            // A failed or declined save leaves btnApply visible so the change can
                            // still be written later or on close.
                            this.btnApply.Visible = true;
                        }

                    }
                    else
                    {
                        this.btnApply.Visible = true;
                    }


                    // A document signed before encryption keeps signing disabled; otherwise
                    // signing is allowed and re-verification follows the signed flag.
                    if (Launcher.Program.EncryptedFormats[0].SignBeforeEncrypt())
                    {
                        this.btnAddSign.Enabled = this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = false;
                    }
                    else
                    {
                        this.btnAddSign.Enabled = true;
                        this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = Launcher.Program.EncryptedFormats[0].Data.Signed;
                    }
                    this.btnEncrypt.Enabled = false;
                    this.btnDecrypt.Enabled = true;
                    this.pictureBoxFileEncrypt.Image = GARRETRA.Properties.Resources.GetFirstBitmap();
                    this.lblPropertyFileEncrypted.ForeColor = System.Drawing.Color.Black;
                    this.lblPropertyFileEncrypted.Text = StringTable.GetString(12070);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnApply_Click(object sender, EventArgs e)
        {
            // Save As mode: a single document gets a save dialog.
            this.Save2File(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Save2File(bool saveas)
        {
            // Writes every loaded format. Only a single document in Save As mode asks for a
            // location; all other cases write next to the input files and overwrite existing files
            // without asking.
            for (int i = 0; i < Launcher.Program.EncryptedFormats.Length; i++)
            {
                string filePath = this.inputFiles[i];
                if (saveas && Launcher.Program.EncryptedFormats.Length == 1)
                {
                    this.saveDocumentDialog.Filter = StringTable.GetString(14242);
                    this.saveDocumentDialog.InitialDirectory = Path.GetDirectoryName(this.tbInputFile.Text);
                    this.saveDocumentDialog.FileName = Path.GetFileNameWithoutExtension(this.tbInputFile.Text) + StringTable.GetString(8372);
                    if (this.saveDocumentDialog.ShowDialog() == DialogResult.OK)
                    {
                        filePath = this.saveDocumentDialog.FileName;
                    }
                    else
                    {
                        // Cancelling the dialog returns false before anything is written and
                        // leaves btnApply as it was.
                        return false;
                    }
                }

                // The target is the chosen path without its extension. The container suffix is
                // added below, after any existing file of that name is deleted.
                string filename = Path.GetDirectoryName(filePath) + StringTable.GetString(164) + Path.GetFileNameWithoutExtension(filePath);
                if (File.Exists(filename + StringTable.GetString(8372)))
                    File.Delete(filename + StringTable.GetString(8372));
                Launcher.Program.EncryptedFormats[i].Write(filename + StringTable.GetString(8372));

                // An unencrypted PDF is also written out as plain bytes under a second
                // string-table suffix, next to the container.
                if (Launcher.Program.EncryptedFormats[i].GetFileType() == FileType.pdf)
                {
                    if (Launcher.Program.EncryptedFormats[i].Data.Encrypted == false)
                    {
                        if (File.Exists(filename + StringTable.GetString(14292)))
                            File.Delete(filename + StringTable.GetString(14292));
                        File.WriteAllBytes(filename + StringTable.GetString(14292), Launcher.Program.EncryptedFormats[i].Data.BinaryData);
                    }
                }
            }
            // Reached only when every document was written; exceptions from Write or the file
            // calls propagate to the caller.
            this.btnApply.Visible = false;
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblViewSignInfo_LinkClicked(object sender, EventArgs e)
        {
            // Reached by clicking the signature icon; unsigned documents have no details to show.
            if (!Launcher.Program.EncryptedFormats[0].Data.Signed)
                return;
            if (Launcher.Program.EncryptedFormats[0].Data.Signed && Launcher.Program.EncryptedFormats[0].SignBeforeEncrypt())
            {
                MessageBox.Show(StringTable.GetString(14318));

                return;

            }
            // The running verification is cancelled before the modal detail view opens, so its
            // callbacks do not update the form meanwhile.
            Launcher.Program.EncryptedFormats[0].SignVerifyCancelAsync();
            vrfFrm.Hide();
            dtlFrm = new SignDetailForm();
            dtlFrm.ShowDialog();
            // When no cross-thread final result arrived, the status reported by the detail form is
            // applied as the final result, called directly on the UI thread.
            if (this.verifyCompleted == false)
                this.vrfFrm__FinalSignVerify(dtlFrm.VerifyStatus);
            dtlFrm.Dispose();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnAddSign_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the Sign menu item in step with the button.
            this.SignToolStripMenuItem.Enabled = this.btnAddSign.Enabled;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SignToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Used both by the button and by the menu item. A single missing source file stops
            // here, before SignForm opens.
            if (this.inputFiles.Length == 1 && !File.Exists(this.inputFiles[0]))
            {
                MessageBox.Show(StringTable.GetString(14544) + inputFiles[0], StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            SignForm sf = new SignForm();
            sf.ShowDialog();
            // SignForm reports through m_Signed whether a signature was actually added.
            if (!sf.m_Signed)
                return;

            string filename = this.inputFiles[0];
            if (MessageBox.Show(StringTable.GetString(14614), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (this.Save2File(false))
                {

                    // After a successful save, filename becomes the container path next to the
                    // first input, so the display below can switch to it.
                    filename = Path.GetDirectoryName(this.inputFiles[0]) + @"\" + Path.GetFileNameWithoutExtension(this.inputFiles[0]) + StringTable.GetString(8372);
                    this.btnApply.Visible = false;

                    if (MessageBox.Show(StringTable.GetString(14134), StringTable.GetString(4716), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Environment.Exit(0);
                    }
                }
                else
                {
                    this.btnApply.Visible = true;
                }
            }
            else
            {
                this.btnApply.Visible = true;
            }

            if (this.inputFiles.Length == 1)
            {
                this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = true;
                this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Blue;
                this.lblAddVerifyCheck.Text = string.Format(StringTable.GetString(11840), Launcher.Program.EncryptedFormats[0].Sign.Signer.Count.ToString());

                // If the saved container differs from the displayed path, setting the text reloads
                // from the container and verification starts from the loader; otherwise the
                // in-memory document is verified again directly.
                if (filename != this.tbInputFile.Text)
                {
                    this.inputFiles[0] = filename;
                    this.tbInputFile.Text = filename;
                }
                else
                    this.lblPropertyFileEncrypted_LinkClicked(null, null);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnDecrypt_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the Decrypt menu item in step with the button.
            this.DecryptToolStripMenuItem.Enabled = this.btnDecrypt.Enabled;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Decrypt2FileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Decryption requires activation, like encryption.
            if (Launcher.Program.IsActivated == false)
            {
                if (MessageBox.Show(StringTable.GetString(13588), StringTable.GetString(13484), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.activateCheckToolStripMenuItem_Click(null, null);
                }
            }
            else
            {
                if (Launcher.Program.EncryptedFormats[0].Data.Encrypted == false)
                {
                    MessageBox.Show(StringTable.GetString(14720), StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                try
                {
                    string filePath = this.tbInputFile.Text;

                    PKTB.Crypto crp = new PKTB.Crypto();

                    // The user picks a certificate from all Windows stores; cancelling ends the
                    // handler quietly.
                    X509Certificate2 cert = crp.GetCertificateFromWindowsByUI(PKTB.WinStoreType.All);
                    if (cert == null)
                        return;

                    // Only the first recipient entry is compared with the chosen certificate. A
                    // missing entry throws, and the catch below shows and logs the error.
                    Encrypt encrypt = Launcher.Program.EncryptedFormats[0].Confidant.Encrypt.FirstOrDefault();
                    if (new X509Certificate2(encrypt.Certificate).Thumbprint != cert.Thumbprint)
                    {
                        MessageBox.Show(StringTable.GetString(14780), StringTable.GetString(11708), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    // The symmetric key and the IV are each stored CMS-encrypted in the recipient
                    // entry and are decrypted separately.
                    byte[] symKey = crp.CmsDecrypt(encrypt.Key);

                    byte[] symIV = crp.CmsDecrypt(encrypt.InitializationVector);

                    // The document bytes are decrypted with AES-256 in CBC mode using the
                    // recovered key and IV.
                    byte[] decBytes = crp.SymmetricDecrypt(symKey, PKTB.SymmetricAlgorithms.AES_CBC256, Launcher.Program.EncryptedFormats[0].Data.BinaryData, symIV);

                    // Base name for the signed output: the full path with the extension text
                    // removed.
                    string fileName = Path.GetFullPath(filePath).Replace(Path.GetExtension(filePath), "");

                    //if this file was signed before encryption 
                    if (Launcher.Program.EncryptedFormats[0].SignBeforeEncrypt())
                    {
                        // Signatures made before encryption are kept by re-reading the container
                        // from disk, replacing its payload with the plaintext, dropping the
                        // recipient entries and removing a string-table piece from the signature
                        // format.
                        EncryptedSignedFormat ct = new EncryptedSignedFormat();
                        ct.Read(tbInputFile.Text);
                        ct.Confidant.Encrypt = null;
                        ct.Data.Encrypted = false;
                        ct.Data.BinaryData = decBytes;
                        ct.Sign.Format = Launcher.Program.EncryptedFormats[0].Sign.Format.Replace(StringTable.GetString(6018), "");
                        ct.Write(fileName + StringTable.GetString(14840));
                        MessageBox.Show(StringTable.GetString(14868) + System.Environment.NewLine + fileName + StringTable.GetString(14840) + System.Environment.NewLine, StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // The new signed file is written, then the document in memory is verified
                        // again.
                        this.lblPropertyFileEncrypted_LinkClicked(null, null);
                    }
                    {
                        fileName = Path.GetDirectoryName(filePath) + StringTable.GetString(164) + Path.GetFileName(Launcher.Program.EncryptedFormats[0].FileName);
                        // An existing file is overwritten only after the user confirms; answering
                        // No ends the handler without writing.
                        if (File.Exists(fileName))
                            if (MessageBox.Show(StringTable.GetString(14946) + System.Environment.NewLine + fileName + System.Environment.NewLine + StringTable.GetString(14972) + System.Environment.NewLine + StringTable.GetString(14994), StringTable.GetString(11708), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                return;

                        File.WriteAllBytes(fileName, decBytes);
                        MessageBox.Show(StringTable.GetString(15048) + System.Environment.NewLine + fileName, StringTable.GetString(9172), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        try
                        {
                            // Failure to open the decrypted file is ignored; it has already been
                            // saved.
                            System.Diagnostics.Process.Start(fileName);
                        }
                        catch { }
                    }

                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, StringTable.GetString(4792), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                   // Errors are shown to the user and also logged with the assembly version.
                   EventLog.WriteEntry(StringTable.GetString(1362), StringTable.GetString(8230) + Launcher.Program.AssemblyVersion + StringTable.GetString(132) + exc.Message, EventLogEntryType.Error);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnReport_Click(object sender, EventArgs e)
        {
            // Builds the report by appending text with SelectedText, so each alignment setting
            // applies to the text appended after it.
            ReportForm s = new ReportForm();
            s.rtbReport.BackColor = System.Drawing.Color.White;

            s.rtbReport.SelectionAlignment = HorizontalAlignment.Center;
            s.rtbReport.SelectedText = StringTable.GetString(15130);

            s.rtbReport.SelectionAlignment = HorizontalAlignment.Left;
            // The report time comes from a network time query, formatted in the Persian calendar.
            s.rtbReport.SelectedText = StringTable.GetString(15162) + SystemTools.ShellHelper.FormatPersianDateTime(SystemTools.ShellHelper.GetNetworkTime()) + StringTable.GetString(132);

            s.rtbReport.SelectionAlignment = HorizontalAlignment.Right;
            s.rtbReport.SelectedText = StringTable.GetString(132);

            s.rtbReport.SelectedText = string.Format(StringTable.GetString(15180),
                    Launcher.Program.EncryptedFormats[0].Sign.Signer.Count);
            // Lists the file name, its format, the signature format and the algorithm of document
            // 0.
            s.rtbReport.SelectedText = string.Format(StringTable.GetString(15290),
                    new object[] { Launcher.Program.EncryptedFormats[0].FileName, Launcher.Program.EncryptedFormats[0].FileFormat, Launcher.Program.EncryptedFormats[0].Sign.Format, Launcher.Program.EncryptedFormats[0].Sign.Algorithm});
            s.rtbReport.SelectedText = StringTable.GetString(15482);

            s.rtbReport.SelectionAlignment = HorizontalAlignment.Left;
            // MD5
            MD5 md5 = MD5.Create();
            s.rtbReport.SelectedText = StringTable.GetString(15538) + BitConverter.ToString(md5.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "") + StringTable.GetString(15572);
            // SHA-1
            SHA1Managed sha1 = new SHA1Managed();
            s.rtbReport.SelectedText = StringTable.GetString(15602) + BitConverter.ToString(sha1.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "") + StringTable.GetString(15572);
            // SHA-256
            SHA256Managed sha256 = new SHA256Managed();
            s.rtbReport.SelectedText = StringTable.GetString(15638) + BitConverter.ToString(sha256.ComputeHash(Launcher.Program.EncryptedFormats[0].Data.BinaryData)).Replace(StringTable.GetString(194), "") + StringTable.GetString(15572);

            s.rtbReport.SelectionAlignment = HorizontalAlignment.Right;
            s.rtbReport.SelectedText = StringTable.GetString(132);
            s.rtbReport.SelectedText = StringTable.GetString(15678);
            bool isValid = true;
            // The last three dgSign items are the separator and the two action items added by
            // vrfFrm__FinalSignVerify. For example, three signers give six items, so i runs from 0
            // to 2.
            for (int i = 0; i < this.dgSign.Items.Count - 3; i++)
            {
                s.rtbReport.SelectedText = StringTable.GetString(15744) +
                    this.dgSign.Items[i].Text + StringTable.GetString(2860) +
                    this.dgSign.Items[i].ToolTipText + StringTable.GetString(132);
                // The verdict stays valid only while every signer's tooltip equals the success
                // tooltip set in vrfFrm_ProgressChanged; one other tooltip makes it invalid.
                if (isValid)
                    if (this.dgSign.Items[i].ToolTipText != StringTable.GetString(12826))
                        isValid = false;
            }

            s.rtbReport.SelectedText = StringTable.GetString(15778);
            if (isValid)
                s.rtbReport.SelectedText = StringTable.GetString(15794);
            else
                s.rtbReport.SelectedText = StringTable.GetString(15908);

            s.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnReport_MouseClick(object sender, MouseEventArgs e)
        {
            // The sender must be a Label; both lblAddVerifyCheck and the file-name link (a
            // LinkLabel) route here.
            Label lbl = ((Label)sender);
            // Screen point built from the label's position, the click offset, the form's position
            // and a fixed 220-pixel drop. Example: label at (6,46), click at (10,5), form at
            // (100,100) gives x = 6+10+100 = 116 and y = 5-46+100+220 = 279.
            Point pt = new Point(lbl.Location.X + e.X + this.Location.X, e.Y - lbl.Location.Y + this.Location.Y + 220);
            dgSign.RightToLeft = RightToLeft.Yes;
            this.dgSign.Show(pt);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showCertDetail(object sender, EventArgs e)
        {
            // The item's Tag holds the X509Certificate2 stored by vrfFrm_ProgressChanged.
            X509Certificate2UI.DisplayCertificate((X509Certificate2)((ToolStripItem)sender).Tag);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshVerifiedCertificateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Without signers there is nothing to re-verify, so the user gets a message instead.
            if (Launcher.Program.EncryptedFormats[0].Sign.Signer.Count == 0)
            {
                MessageBox.Show(StringTable.GetString(12512));
                return;
            }
            this.lblPropertyFileEncrypted_LinkClicked(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a string-table target through the shell.
            System.Diagnostics.Process.Start(StringTable.GetString(15998));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblIncidentHint_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens another string-table target through the shell.
            System.Diagnostics.Process.Start(StringTable.GetString(16054));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblUserGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same lookup-and-open flow as the software menu items, using code 5005.
            string f = this.CheckForMigrationSoftwareInstallation(5005);
            if (f == "")
            {
                MessageBox.Show(StringTable.GetString(9846));
                return;
            }
            System.Diagnostics.Process.Start(f);
        }

        /// <summary>
        /// Asks the remote service for a target belonging to code p and returns its text, or an
        /// empty string on any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CheckForMigrationSoftwareInstallation(int p)
        {
            try
            {
                // The request string combines the customer code and p between string-table pieces.
                string uri = StringTable.GetString(16120) + Launcher.Program.CustomerCode + StringTable.GetString(16282) + p.ToString() + StringTable.GetString(16336);
                BasicHttpBinding b = new System.ServiceModel.BasicHttpBinding();
                // A basic SOAP binding with transport-level security; the call blocks the UI
                // thread until the service answers.
                b.Security.Mode = BasicHttpSecurityMode.Transport;
                EndpointAddress e = new EndpointAddress(StringTable.GetString(2048));
                GARRETRA.ActivationService.ServiceSoapClient c = new GARRETRA.ActivationService.ServiceSoapClient(b, e);
                string msg = c.XmsRequest(uri);

                // Three string-table fragments are removed from the reply before it is parsed as
                // XML.
                msg = msg.Replace(StringTable.GetString(2134), "").Replace(StringTable.GetString(2140), "").Replace(StringTable.GetString(2146), "");

                // The parsed reply is stored in the shared msgs field, which timer1_Tick also
                // reads.
                this.msgs = new XmlDocument();
                this.msgs.LoadXml(msg);
                // The reply counts as success only when an attribute of the first matching node
                // equals the expected value; the answer is the inner text of another node.
                if (msgs.SelectNodes(StringTable.GetString(2152))[0].Attributes[StringTable.GetString(2184)].Value == StringTable.GetString(2192))
                {
                    return msgs.SelectNodes(StringTable.GetString(16384))[0].InnerText;
                }
                return "";
            }
            catch
            {
                // Network, parse and missing-node errors all collapse into the empty string that
                // callers treat as "not available".
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void th1_main()
        {
            // Without a product id no request is sent and msgs stays as it is.
            if (Launcher.Program.ProductId == Guid.Empty)
                return;
            try
            {
                // The request carries the customer code, the assembly version and the product id
                // between string-table pieces.
                string uri = StringTable.GetString(16426) + Launcher.Program.CustomerCode + StringTable.GetString(16596) +
                    Launcher.Program.AssemblyVersion + StringTable.GetString(16660) + Launcher.Program.ProductId.ToString() +
                    StringTable.GetString(1996);
                BasicHttpBinding b = new System.ServiceModel.BasicHttpBinding();
                b.Security.Mode = BasicHttpSecurityMode.Transport;
                EndpointAddress e = new EndpointAddress(StringTable.GetString(2048));
                GARRETRA.ActivationService.ServiceSoapClient c = new GARRETRA.ActivationService.ServiceSoapClient(b, e);
                string msg = c.XmsRequest(uri);

                msg = msg.Replace(StringTable.GetString(2134), "").Replace(StringTable.GetString(2140), "").Replace(StringTable.GetString(2146), "");

                this.msgs = new XmlDocument();
                this.msgs.LoadXml(msg);
                // The response is kept only when its status attribute matches and it holds at
                // least one notification node; otherwise msgs is set to null so the timer shows
                // nothing.
                if (msgs.SelectNodes(StringTable.GetString(2152))[0].Attributes[StringTable.GetString(2184)].Value != StringTable.GetString(2192) || msgs.SelectNodes(StringTable.GetString(16696)).Count == 0)
                    this.msgs = null;
            }
            catch
            {
                this.msgs = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Counts down on every tick; after the tenth tick the timer stops even if no messages
            // arrived.
            this.msgCount--;
            if (this.msgCount == 0)
                this.timer1.Stop();

            if (this.msgs == null)
                return;

            // Stopping before the dialogs open keeps ticks from firing again while the modal
            // notification forms pump messages.
            this.timer1.Stop();
            try
            {
                for (int i = 0; i < this.msgs.SelectNodes(StringTable.GetString(16696)).Count; i++)
                {
                    XmlNode n = msgs.SelectNodes(StringTable.GetString(16696)).Item(i);
                    NotificationForm nf;
                    // A node with a link child opens the notification from a Uri, one with a text
                    // child opens it from that text, and a node with neither is skipped.
                    if (n.SelectSingleNode(StringTable.GetString(16754)) != null)
                    {
                        nf = new NotificationForm(new System.Uri(n.SelectSingleNode(StringTable.GetString(16754)).InnerText));
                    }
                    else if (n.SelectSingleNode(StringTable.GetString(16766)) != null)
                    {
                        nf = new NotificationForm(n.SelectSingleNode(StringTable.GetString(16766)).InnerText);
                    }
                    else
                        continue;
                    // The title shows the position and the total, for example 2 of 3 as the
                    // prefix, 2, a separator and 3.
                    nf.Text = StringTable.GetString(16778) + (i + 1) + StringTable.GetString(12654) + msgs.SelectNodes(StringTable.GetString(16696)).Count;
                    nf.ShowDialog();
                }
            }
            catch
            { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components owns dgSign and timer1, which were created with it, so disposing it
            // releases both.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls and wires their events. tbInputFile's TextChanged drives all
        /// loading, its DragOver and DragDrop accept files, the Sign, Encrypt and Decrypt menu
        /// items share handlers with their buttons, and those items and buttons start disabled
        /// until a loaded document enables them. timer1 starts immediately with a one-second
        /// interval, and the form's Load, FormClosing and FormClosed events connect the startup and
        /// shutdown handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.OptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userGuideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activateCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CheckUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.InstallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UninstallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RefreshVerifiedCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EncryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DecryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CleanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.digestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.requestSoftwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addVerifyCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerVerifyCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subjectRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subjectToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.btnClearForm = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbInputFile = new System.Windows.Forms.TextBox();
            this.btnAddSign = new System.Windows.Forms.Button();
            this.btnEncrypt = new System.Windows.Forms.Button();
            this.gb_verify = new System.Windows.Forms.GroupBox();
            this.llblDigest = new System.Windows.Forms.Button();
            this.pictureBoxFileEncrypt = new System.Windows.Forms.PictureBox();
            this.pictureBoxFileSign = new System.Windows.Forms.PictureBox();
            this.lblPropertyFileEncrypted = new System.Windows.Forms.Label();
            this.linkLabelFileName = new System.Windows.Forms.LinkLabel();
            this.lblPropertyFileName = new System.Windows.Forms.Label();
            this.lblAddVerifyCheck = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.inputDocumentDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveDocumentDialog = new System.Windows.Forms.SaveFileDialog();
            this.btnDecrypt = new System.Windows.Forms.Button();
            this.dgSign = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.groupBoxInfo = new System.Windows.Forms.GroupBox();
            this.pictureBoxUserGuide = new System.Windows.Forms.PictureBox();
            this.lblUserGuide = new System.Windows.Forms.LinkLabel();
            this.pictureBoxIncidentHint = new System.Windows.Forms.PictureBox();
            this.pictureBoxAboutUs = new System.Windows.Forms.PictureBox();
            this.lblIncidentHint = new System.Windows.Forms.LinkLabel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip.SuspendLayout();
            this.gb_verify.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFileEncrypt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFileSign)).BeginInit();
            this.groupBoxInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUserGuide)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIncidentHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutUs)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.AutoSize = false;
            this.menuStrip.BackgroundImage = GARRETRA.Properties.Resources.GetFourthBitmap();
            this.menuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OptionToolStripMenuItem,
            this.operationToolStripMenuItem,
            this.requestSoftwareToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.menuStrip.Size = new System.Drawing.Size(629, 35);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip";
            // 
            // OptionToolStripMenuItem
            // 
            this.OptionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.userGuideToolStripMenuItem,
            this.activateCheckToolStripMenuItem,
            this.CheckUpdateToolStripMenuItem,
            this.toolStripSeparator1,
            this.InstallToolStripMenuItem,
            this.UninstallToolStripMenuItem,
            this.toolStripSeparator2,
            this.AboutToolStripMenuItem,
            this.ExitToolStripMenuItem});
            this.OptionToolStripMenuItem.Name = "OptionToolStripMenuItem";
            this.OptionToolStripMenuItem.Size = new System.Drawing.Size(68, 31);
            this.OptionToolStripMenuItem.Text = "گزینه ها";
            // 
            // userGuideToolStripMenuItem
            // 
            this.userGuideToolStripMenuItem.Name = "userGuideToolStripMenuItem";
            this.userGuideToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.userGuideToolStripMenuItem.Text = StringTable.GetString(16894);
            this.userGuideToolStripMenuItem.Click += new System.EventHandler(this.userGuideToolStripMenuItem_Click);
            // 
            // activateCheckToolStripMenuItem
            // 
            this.activateCheckToolStripMenuItem.Name = "activateCheckToolStripMenuItem";
            this.activateCheckToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.activateCheckToolStripMenuItem.Text = "فعال سازی";
            this.activateCheckToolStripMenuItem.Click += new System.EventHandler(this.activateCheckToolStripMenuItem_Click);
            // 
            // CheckUpdateToolStripMenuItem
            // 
            this.CheckUpdateToolStripMenuItem.Name = "CheckUpdateToolStripMenuItem";
            this.CheckUpdateToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.CheckUpdateToolStripMenuItem.Text = "بررسی بروزرسانی";
            this.CheckUpdateToolStripMenuItem.Click += new System.EventHandler(this.CheckUpdateToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(132, 6);
            // 
            // InstallToolStripMenuItem
            // 
            this.InstallToolStripMenuItem.Name = "InstallToolStripMenuItem";
            this.InstallToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.InstallToolStripMenuItem.Text = "نصب افزونه";
            this.InstallToolStripMenuItem.Click += new System.EventHandler(this.InstallToolStripMenuItem_Click);
            // 
            // UninstallToolStripMenuItem
            // 
            this.UninstallToolStripMenuItem.Name = "UninstallToolStripMenuItem";
            this.UninstallToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.UninstallToolStripMenuItem.Text = "حذف افزونه";
            this.UninstallToolStripMenuItem.Click += new System.EventHandler(this.UninstallToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(132, 6);
            // 
            // AboutToolStripMenuItem
            // 
            this.AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
            this.AboutToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.AboutToolStripMenuItem.Text = "درباره ما";
            this.AboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ExitToolStripMenuItem.Text = "خروج";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // operationToolStripMenuItem
            // 
            this.operationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SignToolStripMenuItem,
            this.RefreshVerifiedCertificateToolStripMenuItem,
            this.EncryptToolStripMenuItem,
            this.DecryptToolStripMenuItem,
            this.toolStripSeparator3,
            this.optionsToolStripMenuItem,
            this.CleanToolStripMenuItem,
            this.digestToolStripMenuItem});
            this.operationToolStripMenuItem.Name = "operationToolStripMenuItem";
            this.operationToolStripMenuItem.Size = new System.Drawing.Size(38, 31);
            this.operationToolStripMenuItem.Text = "عملیات";
            // 
            // SignToolStripMenuItem
            // 
            this.SignToolStripMenuItem.Enabled = false;
            this.SignToolStripMenuItem.Name = "SignToolStripMenuItem";
            this.SignToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.SignToolStripMenuItem.Text = "افزودن امضا";
            this.SignToolStripMenuItem.Click += new System.EventHandler(this.SignToolStripMenuItem_Click);
            // 
            // RefreshVerifiedCertificateToolStripMenuItem
            // 
            this.RefreshVerifiedCertificateToolStripMenuItem.Enabled = false;
            this.RefreshVerifiedCertificateToolStripMenuItem.Name = "RefreshVerifiedCertificateToolStripMenuItem";
            this.RefreshVerifiedCertificateToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.RefreshVerifiedCertificateToolStripMenuItem.Text = "بازبینی گواهی‌نامه";
            this.RefreshVerifiedCertificateToolStripMenuItem.Click += new System.EventHandler(this.refreshVerifiedCertificateToolStripMenuItem_Click);
            // 
            // EncryptToolStripMenuItem
            // 
            this.EncryptToolStripMenuItem.Enabled = false;
            this.EncryptToolStripMenuItem.Name = "EncryptToolStripMenuItem";
            this.EncryptToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.EncryptToolStripMenuItem.Text = "رمزگذاری";
            this.EncryptToolStripMenuItem.Click += new System.EventHandler(this.btnEncrypt_Click);
            // 
            // DecryptToolStripMenuItem
            // 
            this.DecryptToolStripMenuItem.Enabled = false;
            this.DecryptToolStripMenuItem.Name = "DecryptToolStripMenuItem";
            this.DecryptToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.DecryptToolStripMenuItem.Text = "رمزگشایی";
            this.DecryptToolStripMenuItem.Click += new System.EventHandler(this.Decrypt2FileToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(219, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.optionsToolStripMenuItem.Text = "انتخاب امضاء کننده";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionToolStripMenuItem_Click);
            // 
            // CleanToolStripMenuItem
            // 
            this.CleanToolStripMenuItem.Name = "CleanToolStripMenuItem";
            this.CleanToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.CleanToolStripMenuItem.Text = "پاک سازی و رفع اشکال افزونه";
            this.CleanToolStripMenuItem.Click += new System.EventHandler(this.CleanToolStripMenuItem_Click);
            // 
            // digestToolStripMenuItem
            // 
            this.digestToolStripMenuItem.Name = "digestToolStripMenuItem";
            this.digestToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.digestToolStripMenuItem.Text = "چکیده محاسباتی";
            this.digestToolStripMenuItem.Click += new System.EventHandler(this.digestToolStripMenuItem_Click);
            // 
            // requestSoftwareToolStripMenuItem
            // 
            this.requestSoftwareToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addVerifyCheckToolStripMenuItem,
            this.registerVerifyCheckToolStripMenuItem,
            this.subjectToolStripMenuItem,
            this.subjectRegisterToolStripMenuItem,
            this.subjectToolStripMenuItem1});
            this.requestSoftwareToolStripMenuItem.Name = "requestSoftwareToolStripMenuItem";
            this.requestSoftwareToolStripMenuItem.Size = new System.Drawing.Size(48, 31);
            this.requestSoftwareToolStripMenuItem.Text = "نرم‌افزارهای درخواستی";
            // 
            // addVerifyCheckToolStripMenuItem
            // 
            this.addVerifyCheckToolStripMenuItem.Name = "addVerifyCheckToolStripMenuItem";
            this.addVerifyCheckToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.addVerifyCheckToolStripMenuItem.Text = "افزودن چک تأیید امضاء";
            this.addVerifyCheckToolStripMenuItem.Click += new System.EventHandler(this.MenuItemsAdd_Click);
            // 
            // registerVerifyCheckToolStripMenuItem
            // 
            this.registerVerifyCheckToolStripMenuItem.Name = "registerVerifyCheckToolStripMenuItem";
            this.registerVerifyCheckToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.registerVerifyCheckToolStripMenuItem.Text = "ثبت افزونه";
            this.registerVerifyCheckToolStripMenuItem.Click += new System.EventHandler(this.menuItemsreg_Click);
            // 
            // subjectToolStripMenuItem
            // 
            this.subjectToolStripMenuItem.Name = "subjectToolStripMenuItem";
            this.subjectToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.subjectToolStripMenuItem.Text = "مکاتبات";
            this.subjectToolStripMenuItem.Click += new System.EventHandler(this.menuSubject_Click);
            // 
            // subjectRegisterToolStripMenuItem
            // 
            this.subjectRegisterToolStripMenuItem.Name = "subjectRegisterToolStripMenuItem";
            this.subjectRegisterToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.subjectRegisterToolStripMenuItem.Text = "ثبت نام افزونه مکاتبات";
            this.subjectRegisterToolStripMenuItem.Click += new System.EventHandler(this.menuSubreg_Click);
            // 
            // subjectToolStripMenuItem1
            // 
            this.subjectToolStripMenuItem1.Name = "subjectToolStripMenuItem1";
            this.subjectToolStripMenuItem1.Size = new System.Drawing.Size(223, 22);
            this.subjectToolStripMenuItem1.Text = "مستندات";
            this.subjectToolStripMenuItem1.Click += new System.EventHandler(this.menuSubject1_Click);
            // 
            // btnClearForm
            // 
            this.btnClearForm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearForm.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClearForm.Location = new System.Drawing.Point(10, 51);
            this.btnClearForm.Name = "btnClearForm";
            this.btnClearForm.Size = new System.Drawing.Size(78, 27);
            this.btnClearForm.TabIndex = 1;
            this.btnClearForm.Text = "انتخاب جدید";
            this.btnClearForm.UseVisualStyleBackColor = true;
            this.btnClearForm.Click += new System.EventHandler(this.btnAppend_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(490, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 39;
            this.label1.Text = "فایل ورودی :";
            // 
            // tbInputFile
            // 
            this.tbInputFile.AllowDrop = true;
            this.tbInputFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbInputFile.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.tbInputFile.Location = new System.Drawing.Point(88, 53);
            this.tbInputFile.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tbInputFile.Name = "tbInputFile";
            this.tbInputFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tbInputFile.Size = new System.Drawing.Size(400, 23);
            this.tbInputFile.TabIndex = 0;
            this.tbInputFile.TextChanged += new System.EventHandler(this.rbFileEncrypted_CheckedChanged);
            this.tbInputFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.tbInputFile_DragDrop);
            this.tbInputFile.DragOver += new System.Windows.Forms.DragEventHandler(this.tbInputFile_DragEnter);
            // 
            // btnAddSign
            // 
            this.btnAddSign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddSign.Enabled = false;
            this.btnAddSign.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddSign.Location = new System.Drawing.Point(537, 51);
            this.btnAddSign.Name = "btnAddSign";
            this.btnAddSign.Size = new System.Drawing.Size(83, 27);
            this.btnAddSign.TabIndex = 2;
            this.btnAddSign.Text = "افزودن امضا";
            this.btnAddSign.UseVisualStyleBackColor = true;
            this.btnAddSign.EnabledChanged += new System.EventHandler(this.btnAddSign_EnabledChanged);
            this.btnAddSign.Click += new System.EventHandler(this.SignToolStripMenuItem_Click);
            // 
            // btnEncrypt
            // 
            this.btnEncrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEncrypt.Enabled = false;
            this.btnEncrypt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEncrypt.Location = new System.Drawing.Point(537, 84);
            this.btnEncrypt.Name = "btnEncrypt";
            this.btnEncrypt.Size = new System.Drawing.Size(83, 27);
            this.btnEncrypt.TabIndex = 3;
            this.btnEncrypt.Text = "رمزگذاری";
            this.btnEncrypt.UseVisualStyleBackColor = true;
            this.btnEncrypt.EnabledChanged += new System.EventHandler(this.btnEncrypt_EnabledChanged);
            this.btnEncrypt.Click += new System.EventHandler(this.btnEncrypt_Click);
            // 
            // gb_verify
            // 
            this.gb_verify.Controls.Add(this.llblDigest);
            this.gb_verify.Controls.Add(this.pictureBoxFileEncrypt);
            this.gb_verify.Controls.Add(this.pictureBoxFileSign);
            this.gb_verify.Controls.Add(this.lblPropertyFileEncrypted);
            this.gb_verify.Controls.Add(this.linkLabelFileName);
            this.gb_verify.Controls.Add(this.lblPropertyFileName);
            this.gb_verify.Controls.Add(this.lblAddVerifyCheck);
            this.gb_verify.Location = new System.Drawing.Point(6, 87);
            this.gb_verify.Name = "gb_verify";
            this.gb_verify.Size = new System.Drawing.Size(520, 100);
            this.gb_verify.TabIndex = 42;
            this.gb_verify.TabStop = false;
            this.gb_verify.Text = "خواص مستند و دریافت گواهی‌نامه";
            // 
            // llblDigest
            // 
            this.llblDigest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.llblDigest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblDigest.Location = new System.Drawing.Point(6, 12);
            this.llblDigest.Name = "llblDigest";
            this.llblDigest.Size = new System.Drawing.Size(83, 27);
            this.llblDigest.TabIndex = 0;
            this.llblDigest.Text = "چکیده گیری";
            this.llblDigest.UseVisualStyleBackColor = true;
            this.llblDigest.Visible = false;
            this.llblDigest.Click += new System.EventHandler(this.btnReport_Click);
            // 
            // pictureBoxFileEncrypt
            // 
            this.pictureBoxFileEncrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxFileEncrypt.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBoxFileEncrypt.Location = new System.Drawing.Point(491, 69);
            this.pictureBoxFileEncrypt.Name = "pictureBoxFileEncrypt";
            this.pictureBoxFileEncrypt.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxFileEncrypt.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxFileEncrypt.TabIndex = 48;
            this.pictureBoxFileEncrypt.TabStop = false;
            this.pictureBoxFileEncrypt.Visible = false;
            // 
            // pictureBoxFileSign
            // 
            this.pictureBoxFileSign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxFileSign.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBoxFileSign.Location = new System.Drawing.Point(491, 42);
            this.pictureBoxFileSign.Name = "pictureBoxFileSign";
            this.pictureBoxFileSign.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxFileSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxFileSign.TabIndex = 45;
            this.pictureBoxFileSign.TabStop = false;
            this.pictureBoxFileSign.Visible = false;
            this.pictureBoxFileSign.Click += new System.EventHandler(this.lblViewSignInfo_LinkClicked);
            // 
            // lblPropertyFileEncrypted
            // 
            this.lblPropertyFileEncrypted.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPropertyFileEncrypted.ForeColor = System.Drawing.Color.Blue;
            this.lblPropertyFileEncrypted.Location = new System.Drawing.Point(4, 73);
            this.lblPropertyFileEncrypted.Name = "lblPropertyFileEncrypted";
            this.lblPropertyFileEncrypted.Size = new System.Drawing.Size(485, 19);
            this.lblPropertyFileEncrypted.TabIndex = 3;
            this.lblPropertyFileEncrypted.Text = "برای مشاهده گواهی‌نامه یک یا چند امضاء کننده دابل کلیک نمایید";
            // 
            // linkLabelFileName
            // 
            this.linkLabelFileName.Location = new System.Drawing.Point(139, 21);
            this.linkLabelFileName.Name = "linkLabelFileName";
            this.linkLabelFileName.Size = new System.Drawing.Size(327, 18);
            this.linkLabelFileName.TabIndex = 1;
            this.linkLabelFileName.TabStop = true;
            this.linkLabelFileName.Text = "linkLabel1";
            this.linkLabelFileName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelFileName_LinkClicked);
            this.linkLabelFileName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tbInputFile_MouseDoubleClick);
            // 
            // lblPropertyFileName
            // 
            this.lblPropertyFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPropertyFileName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPropertyFileName.Location = new System.Drawing.Point(458, 16);
            this.lblPropertyFileName.Name = "lblPropertyFileName";
            this.lblPropertyFileName.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblPropertyFileName.Size = new System.Drawing.Size(56, 23);
            this.lblPropertyFileName.TabIndex = 5;
            this.lblPropertyFileName.Text = "نام فایل :";
            this.lblPropertyFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAddVerifyCheck
            // 
            this.lblAddVerifyCheck.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblAddVerifyCheck.ForeColor = System.Drawing.Color.Black;
            this.lblAddVerifyCheck.Location = new System.Drawing.Point(6, 46);
            this.lblAddVerifyCheck.Name = "lblAddVerifyCheck";
            this.lblAddVerifyCheck.Size = new System.Drawing.Size(483, 19);
            this.lblAddVerifyCheck.TabIndex = 2;
            this.lblAddVerifyCheck.Text = "بارگذاری فایل";
            this.lblAddVerifyCheck.VisibleChanged += new System.EventHandler(this.lblAddVerifyCheck_VisibleChanged);
            this.lblAddVerifyCheck.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnReport_MouseClick);
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnApply.Location = new System.Drawing.Point(537, 160);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(83, 27);
            this.btnApply.TabIndex = 6;
            this.btnApply.Text = "ثبت تغییرات";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Visible = false;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // inputDocumentDialog
            // 
            this.inputDocumentDialog.FileName = "openFileDialog1";
            this.inputDocumentDialog.Multiselect = true;
            // 
            // btnDecrypt
            // 
            this.btnDecrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDecrypt.Enabled = false;
            this.btnDecrypt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDecrypt.Location = new System.Drawing.Point(537, 117);
            this.btnDecrypt.Name = "btnDecrypt";
            this.btnDecrypt.Size = new System.Drawing.Size(83, 27);
            this.btnDecrypt.TabIndex = 4;
            this.btnDecrypt.Text = "رمزگشایی";
            this.btnDecrypt.UseVisualStyleBackColor = true;
            this.btnDecrypt.EnabledChanged += new System.EventHandler(this.btnDecrypt_EnabledChanged);
            this.btnDecrypt.Click += new System.EventHandler(this.Decrypt2FileToolStripMenuItem_Click);
            // 
            // dgSign
            // 
            this.dgSign.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.dgSign.Name = "dgSign";
            this.dgSign.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.dgSign.Size = new System.Drawing.Size(61, 4);
            // 
            // groupBoxInfo
            // 
            this.groupBoxInfo.Controls.Add(this.pictureBoxUserGuide);
            this.groupBoxInfo.Controls.Add(this.lblUserGuide);
            this.groupBoxInfo.Controls.Add(this.pictureBoxIncidentHint);
            this.groupBoxInfo.Controls.Add(this.pictureBoxAboutUs);
            this.groupBoxInfo.Controls.Add(this.lblIncidentHint);
            this.groupBoxInfo.Controls.Add(this.linkLabel1);
            this.groupBoxInfo.Location = new System.Drawing.Point(6, 194);
            this.groupBoxInfo.Name = "groupBoxInfo";
            this.groupBoxInfo.Size = new System.Drawing.Size(520, 110);
            this.groupBoxInfo.TabIndex = 43;
            this.groupBoxInfo.TabStop = false;
            this.groupBoxInfo.Text = "درباره نرم افزار";
            // 
            // pictureBoxUserGuide
            // 
            this.pictureBoxUserGuide.Image = GARRETRA.Properties.Resources.GetThirdBitmap();
            this.pictureBoxUserGuide.Location = new System.Drawing.Point(489, 21);
            this.pictureBoxUserGuide.Name = "pictureBoxUserGuide";
            this.pictureBoxUserGuide.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxUserGuide.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxUserGuide.TabIndex = 47;
            this.pictureBoxUserGuide.TabStop = false;
            // 
            // lblUserGuide
            // 
            this.lblUserGuide.AutoSize = true;
            this.lblUserGuide.Location = new System.Drawing.Point(334, 25);
            this.lblUserGuide.Name = "lblUserGuide";
            this.lblUserGuide.Size = new System.Drawing.Size(152, 13);
            this.lblUserGuide.TabIndex = 46;
            this.lblUserGuide.TabStop = true;
            this.lblUserGuide.Text = "راهنمای استفاده از این نرم افزار";
            this.lblUserGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblUserGuide_LinkClicked);
            // 
            // pictureBoxIncidentHint
            // 
            this.pictureBoxIncidentHint.Image = GARRETRA.Properties.Resources.GetSixthBitmap();
            this.pictureBoxIncidentHint.Location = new System.Drawing.Point(489, 74);
            this.pictureBoxIncidentHint.Name = "pictureBoxIncidentHint";
            this.pictureBoxIncidentHint.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxIncidentHint.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxIncidentHint.TabIndex = 45;
            this.pictureBoxIncidentHint.TabStop = false;
            // 
            // pictureBoxAboutUs
            // 
            this.pictureBoxAboutUs.Image = GARRETRA.Properties.Resources.GetSecondBitmap();
            this.pictureBoxAboutUs.Location = new System.Drawing.Point(489, 48);
            this.pictureBoxAboutUs.Name = "pictureBoxAboutUs";
            this.pictureBoxAboutUs.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxAboutUs.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxAboutUs.TabIndex = 44;
            this.pictureBoxAboutUs.TabStop = false;
            // 
            // lblIncidentHint
            // 
            this.lblIncidentHint.AutoSize = true;
            this.lblIncidentHint.Location = new System.Drawing.Point(247, 78);
            this.lblIncidentHint.Name = "lblIncidentHint";
            this.lblIncidentHint.Size = new System.Drawing.Size(239, 13);
            this.lblIncidentHint.TabIndex = 1;
            this.lblIncidentHint.TabStop = true;
            this.lblIncidentHint.Text = "پشتیبانی فنی نرم افزار : نامه به support@helpdesk.example";
            this.lblIncidentHint.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblIncidentHint_LinkClicked);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(323, 52);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(163, 13);
            this.linkLabel1.TabIndex = 0;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "شرکت نمونه";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(629, 308);
            this.Controls.Add(this.groupBoxInfo);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnDecrypt);
            this.Controls.Add(this.gb_verify);
            this.Controls.Add(this.btnEncrypt);
            this.Controls.Add(this.btnAddSign);
            this.Controls.Add(this.btnClearForm);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbInputFile);
            this.Controls.Add(this.menuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.Name = "MailForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Text = "افزونه امضاء الکترونیکی - نسخه";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SignForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SignForm_FormClosed);
            this.Load += new System.EventHandler(this.SignForm_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.gb_verify.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFileEncrypt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFileSign)).EndInit();
            this.groupBoxInfo.ResumeLayout(false);
            this.groupBoxInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUserGuide)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIncidentHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutUs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
