[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TelriDor.ElvoTec.OutlookConfigurator.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// Runs the form Main as its user would, on the test's own HOME, answering every message box.
    /// </summary>
    internal sealed class MainDriver : IDisposable
    {
        /// <summary>The stand-ins' folder of the checkout.</summary>
        public static readonly string Stubs = FindStubs();

        /// <summary>Each message box shown, as "title: text".</summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>The form under test.</summary>
        public readonly Main Form;

        private readonly Timer timer = new Timer { Interval = 50 };

        /// <summary>Initializes a new instance of the <see cref="MainDriver"/> class: starts and shows Main.</summary>
        public MainDriver()
        {
            this.timer.Tick += this.CloseMessageBoxes;
            this.timer.Start();
            this.Form = new Main();
            this.Form.Show();
            Application.DoEvents();
        }

        /// <summary>Gets the credential-store stand-in's file.</summary>
        public static string CredentialStore => Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".credential-store");

        /// <summary>Gets the Outlook stand-in's log.</summary>
        public static string OutlookLog => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "outlook-stand-in.log");

        /// <summary>Gets the roaming application-data folder.</summary>
        public static string AppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>Clears the registry, application-data folder, credential store and stand-in log.</summary>
        public static void Reset()
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            if (!home.StartsWith(Path.GetTempPath().TrimEnd('/')))
            {
                throw new InvalidOperationException("Run the tests with tests/run: HOME must be a temporary folder.");
            }

            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");
            Registry.CurrentUser.DeleteSubKeyTree("Software", false);
            if (Directory.Exists(AppData))
            {
                Directory.Delete(AppData, true);
            }

            File.Delete(CredentialStore);
            File.Delete(OutlookLog);
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.Contains(Stubs))
            {
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Stubs, "outlook") + ":" + path);
            }
        }

        /// <summary>Installs that Outlook for the user through the install stand-in.</summary>
        public static void InstallOutlook(string version)
        {
            using (Process install = Process.Start(Path.Combine(Stubs, "outlook", "install"), version))
            {
                install.WaitForExit();
                Assert.Equal(0, install.ExitCode);
            }
        }

        /// <summary>Waits up to ten seconds for a file that another process writes, and reads it.</summary>
        public static string WaitForFile(string path)
        {
            for (int i = 0; i < 100 && !File.Exists(path); i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            System.Threading.Thread.Sleep(200);
            Assert.True(File.Exists(path), path);
            return File.ReadAllText(path);
        }

        /// <summary>Gets a field of the form.</summary>
        public T Get<T>(string name)
        {
            return (T)typeof(Main).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.Form);
        }

        /// <summary>Types the e-mail address.</summary>
        public void Type(string email)
        {
            this.Get<TextBox>("emailInput").Text = email;
        }

        /// <summary>Picks a configuration option and clicks Continue.</summary>
        public void Continue(string option)
        {
            this.Get<RadioButton>(option).Checked = true;
            this.Get<Button>("continueAction").PerformClick();
        }

        /// <summary>Clicks a control, as a mouse click does.</summary>
        public void Click(string name)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.Get<Control>(name), new object[] { EventArgs.Empty });
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.timer.Dispose();
            this.Form.Dispose();
            Application.DoEvents();
        }

        private static string FindStubs()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }

            return Path.Combine(folder, "stubs");
        }

        private void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                this.Messages.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        }
    }
}
