using System;
using System.Windows.Forms;

namespace SqlScripter
{
    static class Program
    {
        /// <summary>
        /// SqlScripter.exe [&lt;import folder&gt; &lt;project folder&gt; [/unattended]]
        /// Without the folders the form's open dialog asks for the import.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            MergeResultForm form = new MergeResultForm();
            if (args.Length >= 2)
            {
                form.ImportFolder = args[0];
                form.ProjectFolder = args[1];
                form.UnAttended = args.Length > 2 && string.Equals(args[2], "/unattended", StringComparison.OrdinalIgnoreCase);
            }
            try
            {
                Application.Run(form);
            }
            catch (ObjectDisposedException) when (form.IsDisposed)
            {
                // Under mono, Run fails on a form whose Load already ended the program with
                // Application.Exit (the same folder twice, or the open dialog cancelled).
            }
        }
    }
}
