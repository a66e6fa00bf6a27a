using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SqlScripter;
using SqlScripter.BusinessLogic;
using Xunit;

// ScriptMerger keeps its folders in static fields, and the form tests share the one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlScripter.Tests
{
    /// <summary>An import folder and a project folder under a new temporary folder.</summary>
    internal sealed class TempFolders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "SqlScripterTests", Guid.NewGuid().ToString("N"));

        public string Import => Path.Combine(Root, "imp");
        public string Project => Path.Combine(Root, "proj");

        public void Write(string path, string text)
        {
            path = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public string Read(string path)
        {
            path = Path.Combine(Root, path);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>Writes an import of a server of the given version: two databases, scripts,
        /// one with what the rules look for, a diagram object and a data file.</summary>
        public void WriteImport(int version = 13)
        {
            Write("imp/Server/ServerInfo.txt", "ServerName: SRV1\r\nVersion: " + version + "\r\n");
            Write("imp/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id INT)\r\nGO\r\n");
            Write("imp/[Sales]/Tables/dbo.[B].sql", "CREATE TABLE dbo.[B] (Id INT)\r\nGO\r\n");
            Write("imp/[Sales]/StoredProcedures/dbo.[P].sql", "CREATE PROCEDURE dbo.[P] @n NTEXT AS\r\nSET ROWCOUNT 10\r\nSELECT * FROM a, b WHERE a.x *= b.x\r\nGO\r\n");
            Write("imp/[Sales]/Tables/dbo.[sysdiagrams].sql", "CREATE TABLE dbo.[sysdiagrams] (Id INT)\r\n");
            Write("imp/[Sales]/Data/A.tsv", "a\tb\r\n1\t2\r\n");
            Write("imp/[master]/Tables/dbo.[M].sql", "CREATE TABLE dbo.[M] (Id INT)\r\n");
        }

        /// <summary>Compares and merges the import into the project as the program does.</summary>
        public ScriptMerger Merge()
        {
            ScriptMerger merger = new ScriptMerger() { ImportFolder = Import, ProjectFolder = Project };
            merger.CompareToSourceFolder();
            merger.ApplyMergeActions();
            return merger;
        }

        public void Dispose()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }

    /// <summary>Runs a MergeResultForm on its own UI thread and works it from the test's thread.</summary>
    internal sealed class FormDriver : IDisposable
    {
        private const int TimeoutMilliseconds = 60000;
        private readonly Thread thread;
        private MergeResultForm form;

        /// <summary>Starts the program's Main with the command line on a UI thread.</summary>
        public FormDriver(params string[] args)
        {
            MethodInfo main = typeof(MergeResultForm).Assembly.EntryPoint;
            Form[] earlier = Application.OpenForms.Cast<Form>().ToArray();
            thread = new Thread(() => main.Invoke(null, new object[] { args }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            DateTime deadline = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
            // During Load the form is not listed yet, but its dialog is, with the form as owner.
            while ((form = Application.OpenForms.Cast<Form>().Select(t => t as MergeResultForm ?? t.Owner as MergeResultForm).FirstOrDefault(t => t != null && !earlier.Contains(t))) == null || !form.IsHandleCreated)
            {
                Assert.True(DateTime.Now < deadline, "The form was not created");
                Thread.Sleep(50);
            }
        }

        public T Get<T>(Func<MergeResultForm, T> read)
        {
            return (T)form.Invoke(new Func<T>(() => read(form)));
        }

        public void Do(Action<MergeResultForm> action)
        {
            form.Invoke(new Action(() => action(form)));
        }

        /// <summary>Finds a control of the form by name; call it on the UI thread.</summary>
        public T Control<T>(string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public void WaitFor(Func<MergeResultForm, bool> condition)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
            while (!Get(condition))
            {
                Assert.True(DateTime.Now < deadline, "Timed out");
                Thread.Sleep(100);
            }
        }

        /// <summary>Waits until a compare is complete and both buttons are enabled again.</summary>
        public void WaitForCompare()
        {
            WaitFor(f => Control<Button>("mergeButton").Enabled && Control<Button>("compareButton").Enabled);
        }

        /// <summary>Waits for a dialog, fills in its text boxes and clicks the button; returns the
        /// dialog's caption and message.</summary>
        public string Answer(string button, string input = null)
        {
            Form dialog = null;
            WaitFor(f => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(t => !(t is MergeResultForm) && t.Visible)) != null);
            return Get(f =>
            {
                string text = dialog.Text + "\n" + string.Join("\n", dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(t => t.FieldType == typeof(string)).Select(t => t.GetValue(dialog)));
                if (input != null)
                {
                    foreach (ComboBox box in Descendants(dialog).OfType<ComboBox>().Where(t => t.DropDownStyle == ComboBoxStyle.DropDown)) box.Text = input;
                }
                Descendants(dialog).OfType<Button>().First(t => t.Text.Replace("&", "") == button).PerformClick();
                return text;
            });
        }

        /// <summary>Raises a grid event as the user's click, key or double-click does.</summary>
        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(t => new[] { t }.Concat(Descendants(t)));
        }

        public void WaitForExit()
        {
            Assert.True(thread.Join(TimeoutMilliseconds), "The form did not exit");
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                Do(f => f.Close());
                thread.Join(TimeoutMilliseconds);
            }
        }
    }
}
