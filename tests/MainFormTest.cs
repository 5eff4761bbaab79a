using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

// The tests share the process environment (IPTOOL_ADAPTERS, PATH) and ip_config.xml.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetworkIPTool.Tests
{
    /// <summary>
    /// Each test gets its own copy of stubs/adapters.txt, a clean ip_config.xml beside the program,
    /// the stand-ins first on PATH, and a MainForm made as Program makes it.
    /// </summary>
    public abstract class MainFormTest : IDisposable
    {
        private static readonly string Stubs = FindStubs();
        protected readonly string AdaptersFile = Path.GetTempFileName();
        protected readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ip_config.xml");
        /// <summary>Captions of the dialogs answered by <see cref="Answer"/>, in order.</summary>
        protected readonly List<string> Answered = new List<string>();
        protected MainForm Form;

        protected MainFormTest()
        {
            File.Copy(Path.Combine(Stubs, "adapters.txt"), AdaptersFile, true);
            Environment.SetEnvironmentVariable("IPTOOL_ADAPTERS", AdaptersFile);
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Stubs + Path.PathSeparator))
                Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + path);
            File.Delete(ConfigFile);
            Start();
        }

        private static string FindStubs()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "adapters.txt"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs");
        }

        protected void Start()
        {
            Form?.Dispose();
            Form = new MainForm();
            Form.Show();
        }

        public void Dispose()
        {
            Form.Dispose();
            File.Delete(AdaptersFile);
        }

        protected T Get<T>(string field) => (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        protected ComboBox Adapters => Get<ComboBox>("cmbAdapters");
        protected DataGridView Grid => Get<DataGridView>("dgvProfiles");
        protected string Status => Get<Label>("lblStatus").Text;
        protected string CurrentIP => Get<Label>("lblCurrentIP").Text;

        protected static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        protected void Click(string buttonText) => All(Form).OfType<Button>().Single(b => b.Text == buttonText).PerformClick();

        /// <summary>Clicks the Apply button of a profile row, as a click on the grid does.</summary>
        protected void Apply(int row)
        {
            var args = new DataGridViewCellEventArgs(Grid.Columns["Apply"].Index, row);
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid, new object[] { args });
        }

        /// <summary>Answers the dialogs that open next, one action each, from a timer on the UI thread.</summary>
        protected void Answer(params Action<Form>[] actions)
        {
            var queue = new Queue<Action<Form>>(actions);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f == Form || queue.Count == 0 || !f.Visible) continue;
                    Answered.Add(f.Text);
                    queue.Dequeue()(f);
                    break;
                }
                if (queue.Count == 0) timer.Dispose();
            };
            timer.Start();
        }

        /// <summary>Closes a message box with that answer (Mono's message box is a Form).</summary>
        protected static Action<Form> Press(DialogResult result) => f => f.DialogResult = result;

        protected static Action<Form> Rename(string name) => f =>
        {
            All(f).OfType<TextBox>().Single().Text = name;
            All(f).OfType<Button>().Single(b => b.Text == "确定").PerformClick();
        };

        protected AppConfig SavedConfig()
        {
            using (var fs = File.OpenRead(ConfigFile))
            {
                return (AppConfig)new XmlSerializer(typeof(AppConfig)).Deserialize(fs);
            }
        }

        /// <summary>The fields of an adapter's line in the adapters file.</summary>
        protected string[] AdapterLine(string name) => File.ReadAllLines(AdaptersFile).Select(l => l.Split('\t')).Single(f => f[0] == name);
    }
}
