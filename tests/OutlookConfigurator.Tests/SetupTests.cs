/*
 * Drives the form's setup, uninstall and saved-account jobs and unit-tests OutlookHelper and
 * PRFHelper. Results are read back from the per-user registry, the roaming application-data
 * folder, the credential store file and the OUTLOOK.exe log in the test HOME. Each form test
 * resets that state, installs an Outlook version through the install script, types an address and
 * picks an option with Continue. Comparing the whole message list also proves that no other box
 * appeared. Every setup writes provider_redirect.xml and an AutoDiscover value naming it.
 * Automated setup then adds a profile key and starts Outlook on 16, or imports a generated PRF on
 * 15.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using TelriDor.ElvoTec.OutlookConfigurator.Helpers;
    using Xunit;

    /// <summary>
    /// The setup, uninstall and saved-account jobs of Main, through OutlookHelper, XmlHelper,
    /// PRFHelper and WindowsVaultHelper, and the rules they rest on.
    /// </summary>
    public class SetupTests
    {
        /// <summary>
        /// Registry.GetValue needs the full hive name, while the OpenSubKey calls below take paths
        /// relative to Registry.CurrentUser.
        /// </summary>
        private const string Office = @"HKEY_CURRENT_USER\Software\Microsoft\Office\";
        /// <summary>
        /// Automated setup sets PickLogonProfile here to "1", and uninstall sets it back to "0".
        /// </summary>
        private const string Options = @"HKEY_CURRENT_USER\Software\Microsoft\Exchange\Client\Options";
        /// <summary>
        /// A successful setup ends with exactly this message, so tests compare whole message lists
        /// against it.
        /// </summary>
        private const string Installed = "Information: Microsoft Outlook has been successfully configured for domain contoso.example.";

        /// <summary>
        /// The redirect file that setup writes; the AutoDiscover registry value holds this full
        /// path.
        /// </summary>
        private static string Redirect => Path.Combine(MainDriver.AppData, "provider_redirect.xml");

        [Fact]
        public void AutomatedSetupWithOutlook16AddsTheProfileKeyAndStartsOutlook()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            using (MainDriver driver = new MainDriver())
            {
                driver.Type("jo@contoso.example");
                driver.Continue("optionAutomatedSetup");

                Assert.Equal(new[] { Installed }, driver.Messages);
                // The value name is the address's domain, the part after @, and its data is the
                // redirect file's path.
                Assert.Equal(Redirect, Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "contoso.example", null));
                // Read back as the int 1, so it is a DWORD; the version 15 test shows it is not
                // written there.
                Assert.Equal(1, Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "PreferLocalXML", null));
                // Read back as the string "1", not a number, so the comparison is against a
                // string.
                Assert.Equal("1", Registry.GetValue(Options, "PickLogonProfile", null));
                Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Outlook\Profiles\jo@contoso.example"));
                // The RedirectUrl element is compared literally, so scheme, host and path must all
                // match.
                Assert.Contains("<RedirectUrl>https://exchange-eu.example/autodiscover/autodiscover.xml</RedirectUrl>", File.ReadAllText(Redirect));
                // WaitForFile polls up to ten seconds because the log is written by a separate
                // process; nothing after the colon means version 16 starts Outlook with no
                // arguments.
                Assert.EndsWith("OUTLOOK.exe started with arguments: \n", MainDriver.WaitForFile(MainDriver.OutlookLog));
            }
        }

        [Fact]
        public void AutomatedSetupWithOutlook15ImportsAPrfMadeFromTheTemplate()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("15");
            using (MainDriver driver = new MainDriver())
            {
                driver.Type("jo@contoso.example");
                driver.Continue("optionAutomatedSetup");

                Assert.Equal(new[] { Installed }, driver.Messages);
                Assert.Equal(Redirect, Registry.GetValue(Office + @"15.0\Outlook\AutoDiscover", "contoso.example", null));
                // Neither PreferLocalXML nor a 16.0 profile key is written for version 15, which
                // is set up through the imported PRF instead.
                Assert.Null(Registry.GetValue(Office + @"15.0\Outlook\AutoDiscover", "PreferLocalXML", null));
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Outlook\Profiles\jo@contoso.example"));
                string log = MainDriver.WaitForFile(MainDriver.OutlookLog);
                // Single fails unless the log has exactly one such line, and Substring(16) cuts
                // the 16-character prefix "importprf file: " to leave the PRF's path.
                string prf = log.Split('\n').Single(line => line.StartsWith("importprf file: ")).Substring(16);
                Assert.Contains("OUTLOOK.exe started with arguments: /importprf " + prf + "\n", log);
                // The PRF lines as logged: the mailbox is the typed address, and the home server
                // and proxy come from the region settings. The principal name depends on the URL's
                // ending, as ThePrfPrincipalNameFollowsTheRegionUrlEnding covers.
                Assert.Contains("MailboxName=jo@contoso.example\nHomeServer=mailserver01.example\nRPCoverHTTPflags=0x0027\nRPCProxyServer=exchange.eu.example\nRPCProxyPrincipalName=msstd:exchange-us.example\n", log);
            }
        }

        [Fact]
        public void ManualSetupOnlyWritesTheRedirectAndThenAllowsUninstall()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            using (MainDriver driver = new MainDriver())
            {
                driver.Type("jo@contoso.example");
                driver.Continue("optionManualSetup");

                Assert.Equal(new[] { Installed }, driver.Messages);
                Assert.Equal(Redirect, Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "contoso.example", null));
                // Manual setup writes the redirect and registry value only: no profile key is made
                // and Outlook is not started, so no log file exists.
                Assert.True(File.Exists(Redirect));
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Outlook\Profiles\jo@contoso.example"));
                Assert.False(File.Exists(MainDriver.OutlookLog));
                // A finished setup is what enables the uninstall option.
                Assert.True(driver.Get<RadioButton>("optionUninstall").Enabled);
            }
        }

        [Fact]
        public void UninstallWithASavedAccountRemovesTheDomainTheAccountFilesAndItsCredentials()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            // Seeds account A123 with a PRF in application data and .ost and .nk2 files in the
            // Outlook folder. It also adds another account's B9.ost and a redirect.xml, to show
            // uninstall removes files by account name and leaves other accounts alone.
            string outlookFolder = Directory.CreateDirectory(Path.Combine(MainDriver.AppData, "Microsoft", "Outlook")).FullName;
            File.WriteAllText(Path.Combine(MainDriver.AppData, "A123.prf"), string.Empty);
            File.WriteAllText(Path.Combine(outlookFolder, "A123.ost"), string.Empty);
            File.WriteAllText(Path.Combine(outlookFolder, "A123.nk2"), string.Empty);
            File.WriteAllText(Path.Combine(outlookFolder, "B9.ost"), string.Empty);
            File.WriteAllText(Path.Combine(MainDriver.AppData, "redirect.xml"), string.Empty);
            string store = MainDriver.CredentialStore;
            // Store lines are target, type and user name separated by tabs; both MS.Outlook lines,
            // one for exchange\A123 and one for the address in other case, are expected to go,
            // leaving only the other user's line.
            File.WriteAllText(store, "MS.Outlook:A123\t1\texchange\\A123\nMS.Outlook:jo\t1\tJO@contoso.example\nother\t2\tbob@other.example\n");
            using (MainDriver driver = new MainDriver())
            {
                driver.Type("jo@contoso.example");
                driver.Continue("optionManualSetup");
                // Picked after the first Continue because every Continue rebuilds the account
                // list, as SavedAccountsAreListedAfterNoneSelectedAndRebuiltAfterEachContinue
                // shows.
                driver.Get<ComboBox>("AccountNumberComboBox").SelectedItem = "A123";
                driver.Continue("optionUninstall");

                // The removal box has an empty title, so nothing stands before the colon.
                Assert.Equal(new[] { Installed, ": Microsoft Outlook settings for domain contoso.example have been removed." }, driver.Messages);
                Assert.Null(Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "contoso.example", null));
                Assert.Equal("0", Registry.GetValue(Options, "PickLogonProfile", null));
                Assert.False(File.Exists(Redirect));
                Assert.False(File.Exists(Path.Combine(MainDriver.AppData, "redirect.xml")));
                // With A123.prf deleted, only the None selected entry is left in the rebuilt list.
                Assert.Equal(new[] { "None selected" }, driver.Get<ComboBox>("AccountNumberComboBox").Items.Cast<string>());
                // Only files named after A123 are removed; B9.ost survives.
                Assert.Equal(new[] { "B9.ost" }, Directory.GetFiles(outlookFolder).Select(Path.GetFileName));
                Assert.Equal("other\t2\tbob@other.example\n", File.ReadAllText(store));
                // Once the settings are removed, uninstall is greyed again.
                Assert.False(driver.Get<RadioButton>("optionUninstall").Enabled);
            }
        }

        [Fact]
        public void UninstallWithAnEmptyCredentialStoreShowsTheErrorAndGoesOn()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            File.WriteAllText(Path.Combine(MainDriver.AppData, "A123.prf"), string.Empty);
            using (MainDriver driver = new MainDriver())
            {
                driver.Type("jo@contoso.example");
                driver.Continue("optionManualSetup");
                driver.Get<ComboBox>("AccountNumberComboBox").SelectedItem = "A123";
                driver.Continue("optionUninstall");

                // An empty store makes the credential enumeration fail with code 1168, shown as an
                // error box. The uninstall still goes on, removing the PRF and the registry value.
                Assert.Equal(new[] { Installed, "Error: CredEnumerate returned error code [ 1168]" }, driver.Messages);
                Assert.False(File.Exists(Path.Combine(MainDriver.AppData, "A123.prf")));
                Assert.Null(Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "contoso.example", null));

                // Index 0 is None selected; after the failed credential step, a new setup must
                // still finish with the usual message.
                driver.Get<ComboBox>("AccountNumberComboBox").SelectedIndex = 0;
                driver.Continue("optionManualSetup");
                // The third message, after the first setup's and the error.
                Assert.Equal(Installed, driver.Messages[2]);
            }
        }

        [Fact]
        public void WithNoAccountSelectedAfterALanguageChangeNoCredentialIsDeleted()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            string store = MainDriver.CredentialStore;
            File.WriteAllText(store, "MS.Outlook:jo\t1\tJO@contoso.example\n");
            using (MainDriver driver = new MainDriver())
            {
                // The language switch rebuilds the texts but leaves the account list at None
                // selected, so the store's entry for the typed address must survive setup
                // unchanged.
                driver.Click("deFlag");
                driver.Type("jo@contoso.example");
                driver.Continue("optionManualSetup");
                Assert.Equal("MS.Outlook:jo\t1\tJO@contoso.example\n", File.ReadAllText(store));
            }
        }

        [Fact]
        public void SavedAccountsAreListedAfterNoneSelectedAndRebuiltAfterEachContinue()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            File.WriteAllText(Path.Combine(MainDriver.AppData, "A123.prf"), string.Empty);
            File.WriteAllText(Path.Combine(MainDriver.AppData, "b.x.prf"), string.Empty);
            // Only .prf files are listed, each by its name up to the first dot, so b.x.prf gives b
            // and notes.txt is ignored.
            File.WriteAllText(Path.Combine(MainDriver.AppData, "notes.txt"), string.Empty);
            using (MainDriver driver = new MainDriver())
            {
                ComboBox accounts = driver.Get<ComboBox>("AccountNumberComboBox");
                // Ordinal order puts upper case before lower case, giving A123, None selected, b;
                // sorting checks the set whatever order the form uses, and the next line pins None
                // selected first.
                Assert.Equal(new[] { "A123", "None selected", "b" }, accounts.Items.Cast<string>().OrderBy(name => name, StringComparer.Ordinal));
                Assert.Equal("None selected", accounts.Items[0]);

                // Written after start-up, so it can appear only through the rebuild that Continue
                // triggers.
                File.WriteAllText(Path.Combine(MainDriver.AppData, "C7.prf"), string.Empty);
                driver.Type("jo@contoso.example");
                driver.Continue("optionManualSetup");
                Assert.Contains("C7", accounts.Items.Cast<string>());
            }
        }

        [Fact]
        public void WithOutlookRunningTheWarningShowsAtStartAndOnAutomatedSetupAndNothingIsSetUp()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            // A copy of /bin/sleep named OUTLOOK, run for 30 seconds, gives a running process with
            // that name, which the test expects the form to take for Outlook running.
            string outlook = Path.Combine(MainDriver.AppData, "OUTLOOK");
            File.Copy("/bin/sleep", outlook);
            using (Process running = Process.Start(outlook, "30"))
            {
                try
                {
                    using (MainDriver driver = new MainDriver())
                    {
                        driver.Type("jo@contoso.example");
                        driver.Continue("optionAutomatedSetup");

                        string warning = "Configure Outlook: Microsoft Outlook is currently running, please shutdown and start the configuration again.";
                        // The warning is shown once at start-up and again for the automated setup,
                        // and nothing is written to the registry.
                        Assert.Equal(new[] { warning, warning }, driver.Messages);
                        Assert.Null(Registry.GetValue(Office + @"16.0\Outlook\AutoDiscover", "contoso.example", null));
                    }
                }
                finally
                {
                    // Killed in finally so a failed assertion cannot leave the process running
                    // after the test.
                    running.Kill();
                }
            }
        }

        [Fact]
        public void TheSixtyFourBitKeyIsSearchedFirstThenTheNewestVersion()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("14");
            // A bare 16.0 AutoDiscover key under Wow6432Node must not be taken over the installed
            // version 14.
            Registry.CurrentUser.CreateSubKey(@"Software\Wow6432Node\Microsoft\Office\16.0\Outlook\AutoDiscover").Close();
            OutlookHelper helper = new OutlookHelper();
            Assert.True(helper.CheckOutlookIsInstalledAndDetermineBitVersion());
            Assert.Equal("14", helper.OutlookVersionNumber);
            // Version 14 supports PRF import.
            Assert.True(helper.VersionSupportsPRF());

            MainDriver.InstallOutlook("15");
            MainDriver.InstallOutlook("16");
            // The same helper is checked again after 15 and 16 are installed; it picks 16 and
            // gives its AutoDiscover path relative to CurrentUser.
            Assert.True(helper.CheckOutlookIsInstalledAndDetermineBitVersion());
            Assert.Equal(@"Software\Microsoft\Office\16.0\Outlook\AutoDiscover", helper.OutlookVersionRegistryString);
            Assert.False(helper.VersionSupportsPRF());
            // A new helper that has not run the check has no version and reports no PRF support.
            Assert.False(new OutlookHelper().VersionSupportsPRF());
        }

        /// <summary>
        /// A region URL ending in .eu gives the eu principal name; any other ending, even with .eu
        /// inside the host, gives the us one.
        /// </summary>
        [Theory]
        [InlineData("mail.example.eu", "msstd:exchange-eu.example")]
        [InlineData("exchange.eu.example", "msstd:exchange-us.example")]
        public void ThePrfPrincipalNameFollowsTheRegionUrlEnding(string regionUrl, string principalName)
        {
            PRFHelper helper = new PRFHelper { EmailAddress = "jo@contoso.example", RegionServer = "mailserver01.example", RegionURL = regionUrl };
            // GeneratePrf returns the path of the file it wrote, whose lines end with a bare
            // newline.
            Assert.Contains("RPCProxyPrincipalName=" + principalName + "\n", File.ReadAllText(helper.GeneratePrf()));
        }

        [Fact]
        public void GeneratePrfNamesTheFirstMissingField()
        {
            // Each case leaves out one property, and the exception's ParamName must name exactly
            // that one: EmailAddress, then RegionServer, then RegionURL.
            PRFHelper helper = new PRFHelper { RegionServer = "mailserver01.example", RegionURL = "exchange.eu.example" };
            Assert.Equal("EmailAddress", Assert.Throws<ArgumentException>(() => helper.GeneratePrf()).ParamName);
            helper = new PRFHelper { EmailAddress = "jo@contoso.example", RegionURL = "exchange.eu.example" };
            Assert.Equal("RegionServer", Assert.Throws<ArgumentException>(() => helper.GeneratePrf()).ParamName);
            helper = new PRFHelper { EmailAddress = "jo@contoso.example", RegionServer = "mailserver01.example" };
            Assert.Equal("RegionURL", Assert.Throws<ArgumentException>(() => helper.GeneratePrf()).ParamName);
        }
    }
}
