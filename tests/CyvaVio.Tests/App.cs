using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JVDTLabLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyvaVio.Tests
{
    /// <summary>
    /// Starts Form1 as Program does, with its settings in a fresh folder, and answers what it
    /// asks: message boxes are closed and recorded, and a folder or save dialog answers
    /// DialogPath (null cancels it).
    /// </summary>
    sealed class App : IDisposable
    {
        public static readonly string Store = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/JVLink/store"));
        public readonly string Home;
        public readonly List<string> Messages = new List<string>();
        public string DialogPath;
        public Form1 Form;
        private readonly Timer timer = new Timer { Interval = 20 };

        public App(bool subscribed, string store = null, string home = null)
        {
            Home = home ?? NewDir();
            JVLinkClass.Subscribed = subscribed;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            Environment.SetEnvironmentVariable("JVLINK_STORE", store ?? Store);
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cyvavio-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        public Form1 Start(bool show = true)
        {
            Form = new Form1(0);
            // The install folder: the program's Time folder lies beside its exe.
            Form1.AppPath = NewDir();
            Directory.CreateDirectory(Form1.AppPath + "Time");
            if (show)
            {
                Form.Show();
                Application.DoEvents();
            }
            return Form;
        }

        private void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
            {
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo owner = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(f));
                    f.Close();
                }
                else if (owner != null)
                {
                    object dialog = owner.GetValue(f);
                    if (dialog is FileDialog && DialogPath != null)
                    {
                        // Mono's file dialog takes its answer from the name box and its Save button.
                        Field<ComboBox>(dialog, "fileNameComboBox").Text = DialogPath;
                        Field<Button>(dialog, "openSaveButton").PerformClick();
                    }
                    else
                    {
                        if (DialogPath != null)
                        {
                            ((FolderBrowserDialog)dialog).SelectedPath = DialogPath;
                        }
                        f.DialogResult = DialogPath != null ? DialogResult.OK : DialogResult.Cancel;
                    }
                }
            }
        }

        private static T Field<T>(object o, string name)
        {
            return (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public object Call(string name, params object[] args)
        {
            try
            {
                return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Raises a button's MouseClick handler, as a left click does.
        /// </summary>
        public void Click(string handler)
        {
            Call(handler, null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        public List<string> Log { get { return Get<CustomControl.ListGrid>("LG_Log").ToList(); } }

        public string Info { get { return Get<CustomControl.PanelEx>("P_Info").Caption; } }

        /// <summary>
        /// A copy of the sample store, to change.
        /// </summary>
        public static string CopyStore()
        {
            string dir = NewDir();
            foreach (string f in Directory.GetFiles(Store, "*", SearchOption.AllDirectories))
            {
                string to = dir + f.Substring(Store.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            return dir;
        }

        /// <summary>
        /// Overwrites the ASCII text at a byte offset of a store file.
        /// </summary>
        public static void Patch(string file, int offset, string text)
        {
            byte[] b = File.ReadAllBytes(file);
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(b, offset);
            File.WriteAllBytes(file, b);
        }

        public static string Data(string relative)
        {
            return Path.Combine(Form1.DataPath.Replace('\\', '/'), relative);
        }

        public void Dispose()
        {
            timer.Stop();
            if (Form != null && !Form.IsDisposed)
            {
                Set("WorkFlag", false);
                Form.Close();
            }
            JVLinkClass.Subscribed = false;
        }
    }
}
