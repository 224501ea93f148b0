/*
 * Runs one host session in-process for a test. The constructor clears the add-in's registry key,
 * writes the given settings after a leading Language=sv, makes a fresh temporary Pyramid folder
 * and sends Host output to a StringWriter. Start and Do run every host call inside Watch, which
 * closes each modal form and keeps its text in Dialogs. Log reads krut32.log from the folder, and
 * Dispose quits a running host and removes the folder and both registry keys. Because sessions
 * share these keys and the static Host.Out, the assembly turns off test parallelization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OfficeHost;
using PyramidCRMConnect;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PyramidCRMConnect.Tests
{
    /// <summary>
    /// One run of the host stand-in with the add-in, with its own Pyramid folder and user settings.
    /// Every dialog shown meanwhile is closed and its text kept in Dialogs.
    /// </summary>
    sealed class OfficeSession : IDisposable
    {
        const string SettingsKey = @"Software\Fenbezo\PyramidCRMConnect";
        /// <summary>
        /// The "B" format gives the GUID of the Connect class in braces. Dispose deletes this key
        /// so the next session starts without it.
        /// </summary>
        static readonly string ClassKey = @"CLSID\" + typeof(Connect).GUID.ToString("B");

        /// <summary>
        /// A new GUID in "N" form for each session keeps the folders of different sessions apart.
        /// </summary>
        public readonly string PyramidFolder = Path.Combine(Path.GetTempPath(), "pyramid-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Dialogs = new List<string>();
        readonly StringWriter output = new StringWriter();
        Host host;

        /// <summary>settings: "Name=Value" for HKCU\Software\Fenbezo\PyramidCRMConnect; Language is sv unless given.</summary>
        public OfficeSession(params string[] settings)
        {
            // With false, a missing key is not an error, so the first session on a clean machine
            // also works.
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                foreach (string setting in new[] { "Language=sv" }.Concat(settings))
                    key.SetValue(setting.Split('=')[0], setting.Split('=')[1]);
            Directory.CreateDirectory(PyramidFolder);
            Host.Out = output;
        }

        public OfficeSession Start(string kind, string version = "12.0", string pyramidFolder = null, string updateFolder = null)
        {
            Watch(() => host = new Host(kind, pyramidFolder ?? PyramidFolder, version, updateFolder));
            return this;
        }

        /// <summary>Runs the commands; gives what the host printed meanwhile.</summary>
        public string Do(params string[] commands)
        {
            // Output accumulates for the whole session, so remembering the length first makes Do
            // return only what these commands printed.
            int from = output.ToString().Length;
            foreach (string command in commands)
                Watch(() => host.Execute(command));
            return output.ToString().Substring(from);
        }

        /// <summary>What Pyramid (the krut32 stand-in) was asked, a line a call.</summary>
        public string[] Log
        {
            get
            {
                string log = Path.Combine(PyramidFolder, "krut32.log");
                return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            }
        }

        public void Write(string file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(PyramidFolder, file)));
            File.WriteAllText(Path.Combine(PyramidFolder, file), text);
        }

        void Watch(Action action)
        {
            // A WinForms timer ticks on the message loop, which a modal dialog keeps running, so
            // it can close dialogs opened inside action.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // ToList copies the forms first because closing a form changes OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A form with a private msgbox_text field gives that text. Any other form
                    // gives its own Text and the Text of every nested control, depth first, joined
                    // by newlines.
                    Dialogs.Add(text != null ? (string)text.GetValue(form) : string.Join("\n", Texts(form)));
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing stops the timer, so dialogs shown after Watch returns stay open.
                timer.Dispose();
            }
        }

        static IEnumerable<string> Texts(Control control)
        {
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));
        }

        public void Dispose()
        {
            // Quits only a host that was started and is still running.
            if (host != null && !host.Quit) Do("quit");
            Host.Out = Console.Out;
            Directory.Delete(PyramidFolder, true);
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Registry.ClassesRoot.DeleteSubKeyTree(ClassKey, false);
        }
    }
}
