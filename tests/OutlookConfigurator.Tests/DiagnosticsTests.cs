/*
 * Checks the form's diagnostics job and WebHelper's server lookup against a local lookup page
 * whose answer is the name in the LOOKUP_NAME environment variable. The first test drives the form
 * through MainDriver, then polls the diagnostics text box until the looked-up server line arrives.
 * The second test runs the stop and start scripts of the stubs lookup folder to cover a lookup
 * that gets no page, then restores the page for later tests.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using TelriDor.ElvoTec.OutlookConfigurator.Helpers;
    using Xunit;

    /// <summary>
    /// The diagnostics job and WebHelper through the lookup-page stand-in, which tests/run starts
    /// with the name in LOOKUP_NAME.
    /// </summary>
    public class DiagnosticsTests
    {
        /// <summary>
        /// Read once when the class loads; both tests compare against it, and the restart in the
        /// second test passes it back, so the page keeps answering with the same name.
        /// </summary>
        private static readonly string Name = Environment.GetEnvironmentVariable("LOOKUP_NAME");

        [Fact]
        public void GenerateDiagnosticsShowsTheBoxWithTheRecordsAndTheLookedUpServer()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            // With cross-thread checks on, any update of a control from a worker thread throws, so
            // the test also proves the diagnostics text reaches the box on the form's thread;
            // finally restores the old setting.
            bool checkCalls = Control.CheckForIllegalCrossThreadCalls;
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (MainDriver driver = new MainDriver())
                {
                    driver.Type("jo@contoso.example");
                    driver.Get<ToolStripMenuItem>("GENERATE_DIAGNOSTICS").PerformClick();
                    // Pumps the message loop once so the click's queued work runs and the group
                    // box is shown before it is checked.
                    Application.DoEvents();

                    GroupBox box = driver.Get<GroupBox>("diagnosticsGroupBox");
                    Assert.True(box.Visible);
                    Assert.True(driver.Form.ClientRectangle.Contains(box.Bounds));
                    TextBox text = driver.Get<TextBox>("diagnosticsTextBox");
                    // Waits at most 100 rounds of 100 ms, about ten seconds, and pumps messages in
                    // each round so lines posted back to the UI thread land; the server line is
                    // the one waited for.
                    for (int i = 0; i < 100 && !text.Text.Contains("Requested server name: "); i++)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }

                    Assert.Contains("Outlook Configurator started", text.Text);
                    Assert.Contains("Currently selected eNumber: None selected", text.Text);
                    Assert.Contains("Currently selected email address: jo@contoso.example", text.Text);
                    Assert.Contains("Registry Configured for email domain: contoso.example is False", text.Text);
                    // The trailing newline proves the looked-up name ends its line with nothing
                    // appended after it.
                    Assert.Contains("Requested server name: " + Name + Environment.NewLine, text.Text);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = checkCalls;
            }
        }

        [Fact]
        public void TheServerNameIsReadFromTheLookupPageAndIsEmptyWithoutIt()
        {
            string stubs = Path.Combine(MainDriver.Stubs, "lookup");
            Assert.Equal(Name, new WebHelper().GetRequestedServer("exchange.eu.example"));
            // With the page stopped, the lookup must give an empty string rather than throw.
            Process.Start(Path.Combine(stubs, "stop")).WaitForExit();
            try
            {
                Assert.Equal(string.Empty, new WebHelper().GetRequestedServer("exchange.eu.example"));
            }
            finally
            {
                // Runs in finally so the page is up again for later tests even when the assertion
                // fails.
                Process.Start(Path.Combine(stubs, "start"), Name).WaitForExit();
            }
        }
    }
}
