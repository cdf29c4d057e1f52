using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChangeSender.Tests
{
    /// <summary>A fresh app-data folder and registry for each test, and the host with the add-in loaded.</summary>
    public class Harness : IDisposable
    {
        public readonly string AppData;
        public Outlook.Application App;

        public Harness()
        {
            AppData = Path.Combine(Path.GetTempPath(), "cs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SeldenixCSC", false);
            Registry.CurrentUser.DeleteSubKeyTree(Outlook.Program.AddinsKey, false);
        }

        public static string AddinPath
        {
            get { return typeof(AddinModule).Assembly.Location; }
        }

        /// <summary>Signed settings as the add-in saves them: welcomed, with an admin default and these profiles.</summary>
        public cSettings Seed(params string[] addresses)
        {
            cSettings s = new cSettings();
            s.Warned_user_about_server_component = true;
            s.Admin_default_email = addresses[0];
            foreach (string a in addresses)
                s.Profiles.Add(new cMailprofile { emailaddress = a, decorative_name = a.Substring(0, a.IndexOf('@')) });
            s.SaveSettings();
            return s;
        }

        /// <summary>Registers the add-in as the host's command line does, then starts the host with it.</summary>
        public AddinModule Start()
        {
            Outlook.Program.Register(AddinPath, true);
            App = new Outlook.Application();
            Outlook.Program.LoadAddins(App);
            return (AddinModule)AddinModule.CurrentInstance;
        }

        public void Dispose()
        {
            foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>())) f.Close();
        }

        /// <summary>
        /// Answers the dialogs that the action opens, in order: each step runs on the next form
        /// of its type once that form is shown, then the action returns.
        /// </summary>
        public static void Answer(Action action, params Tuple<Type, Action<Form>>[] steps)
        {
            Queue<Tuple<Type, Action<Form>>> queue = new Queue<Tuple<Type, Action<Form>>>(steps);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (queue.Count == 0) return;
                foreach (Form f in Application.OpenForms)
                    if (f.GetType() == queue.Peek().Item1 && f.Visible)
                    {
                        // Run after the tick, so that the timer ticks again in a dialog the step opens.
                        Action<Form> step = queue.Dequeue().Item2;
                        f.BeginInvoke((Action)(() => step(f)));
                        return;
                    }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            Assert.Empty(queue);
        }

        public static Tuple<Type, Action<Form>> On<T>(Action<Form> step) where T : Form
        {
            return Tuple.Create(typeof(T), step);
        }

        public static void Click(Form f, string button)
        {
            ((Button)f.Controls.Find(button, true)[0]).PerformClick();
        }

        public static void Fill(Form f, string box, string text)
        {
            f.Controls.Find(box, true)[0].Text = text;
        }
    }
}
