using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GARRETRA.Tests
{
    /// <summary>
    /// One scratch folder per run: Mono's registry (a copy of stubs/registry), Mono's certificate
    /// stores (HOME), the CRL folder of the validation stand-in, and the working folder.
    /// </summary>
    internal static class Sandbox
    {
        /// <summary>
        /// A new GUID for each run, so runs never share registry, store or file state.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "garretra-tests-" + Guid.NewGuid().ToString("N"));

        static Sandbox()
        {
            string registry = Path.Combine(Root, "registry");
            // Copies the registry files from the output folder, so the tests change only the copy.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"), "*", SearchOption.AllDirectories))
            {
                string target = registry + file.Substring(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                System.IO.File.Copy(file, target);
            }
            Directory.CreateDirectory(Path.Combine(Root, "crl"));
            // These must be set before Mono first reads its registry or stores. They are also
            // inherited by processes started from the tests.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, ".config"));
            Environment.SetEnvironmentVariable("PKTB_CRL_FOLDER", Path.Combine(Root, "crl"));
            // Relative paths used by the program resolve inside the sandbox.
            Directory.SetCurrentDirectory(Root);
        }

        /// <summary>Runs the set-up above once, before anything reads the registry or a store.</summary>
        public static void Ensure()
        {
        }

        public static string File(string name, byte[] content)
        {
            // Each file gets its own GUID folder, so two tests using the same name never collide,
            // and a document's folder holds only what the program writes there.
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>Puts a PKCS#12 certificate with its private key into one of Mono's stores.</summary>
        public static void ImportToStore(string store, byte[] pfx, string password, byte[] der)
        {
            Run("certmgr", $"-importKey -c -p {password} {store} {File("key.pfx", pfx)}");
            Run("certmgr", $"-add -c {store} {File("cert.cer", der)}");
        }

        public static int Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Stdout is drained before WaitForExit, so a full pipe cannot stall the child
                // process.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }

    /// <summary>
    /// Answers the dialogs that the code under test opens: each new form is handed once to the answer
    /// when it has loaded and shown (Mono's Form.shown_raised), after the timer tick that found it, so
    /// dialogs opened from an answer are found too.
    /// Message boxes are recorded and answered No unless messageBoxAnswer says otherwise.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, and only while messages are pumped, by
        /// WaitFor or by a modal loop.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly HashSet<Form> seen = new HashSet<Form>();
        public readonly List<string> Messages = new List<string>();

        public Dialogs(Action<Form> answer = null, Func<string, DialogResult> messageBoxAnswer = null)
        {
            timer.Tick += (sender, e) =>
            {
                // seen.Add hands each form over just once. ToList copies OpenForms before any
                // answer can open or close forms.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && Ui.Get<bool>(f, "shown_raised") && seen.Add(f)).ToList())
                {
                    // BeginInvoke runs the answer after the tick returns, so an answer that opens
                    // a modal dialog does not block the timer, and later ticks still find the new
                    // dialog.
                    form.BeginInvoke(new Action(() =>
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            string text = (string)Ui.Get(form, "msgbox_text");
                            Messages.Add(text);
                            // Setting DialogResult closes the modal box with that answer.
                            form.DialogResult = messageBoxAnswer?.Invoke(text) ?? DialogResult.No;
                        }
                        else
                            answer?.Invoke(form);
                    }));
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            // Only stops the timer. Answers already queued by BeginInvoke can still run.
            timer.Dispose();
        }
    }

    internal static class Ui
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private static MemberInfo Member(Type type, string name)
        {
            // DeclaredOnly on each base type in turn is what finds private members of base
            // classes, such as Form's shown_raised.
            for (; type != null; type = type.BaseType)
            {
                MemberInfo member = (MemberInfo)type.GetField(name, Any | BindingFlags.DeclaredOnly) ?? type.GetProperty(name, Any | BindingFlags.DeclaredOnly);
                if (member != null)
                    return member;
            }
            throw new MissingMemberException(name);
        }

        public static object Get(object target, string name)
        {
            MemberInfo member = Member(target as Type ?? target.GetType(), name);
            // A Type target means a static member.
            object instance = target is Type ? null : target;
            return member is FieldInfo field ? field.GetValue(instance) : ((PropertyInfo)member).GetValue(instance);
        }

        public static T Get<T>(object target, string name) => (T)Get(target, name);

        public static void Set(object target, string name, object value)
        {
            MemberInfo member = Member(target as Type ?? target.GetType(), name);
            object instance = target is Type ? null : target;
            if (member is FieldInfo field) field.SetValue(instance, value); else ((PropertyInfo)member).SetValue(instance, value);
        }

        /// <summary>Calls a method by name (a handler gets null and empty event arguments by default).</summary>
        public static object Call(object target, string name, params object[] arguments)
        {
            Type type = target as Type ?? target.GetType();
            // A null argument matches any parameter type. Single throws if no overload matches, or
            // more than one does.
            MethodInfo method = type.GetMethods(Any).Single(m => m.Name == name && m.GetParameters().Length == arguments.Length &&
                m.GetParameters().Zip(arguments, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            try
            {
                return method.Invoke(target is Type ? null : target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception so it shows in the test failure, but its
                // original stack trace is lost.
                throw e.InnerException;
            }
        }

        public static void Click(object target, string handler) => Call(target, handler, null, EventArgs.Empty);

        /// <summary>Pumps messages until the condition holds; false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                // Pumping here lets the Dialogs timers and their BeginInvoke answers run. The
                // sleep keeps the loop from spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }
    }
}
