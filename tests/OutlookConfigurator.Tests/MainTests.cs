/*
 * Tests the form's start-up, language switching, address checking, FAQ link choice, About box and
 * Exit, mostly through MainDriver. Before each form test, Reset clears the registry and per-user
 * files, and MainDriver records and closes every message box shown. AssertTexts checks a language
 * switch in one pass. It walks the form's private fields and compares each named control or menu
 * item with the LanguageMapper table for that language.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Tests
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Forms;
    using TelriDor.ElvoTec.OutlookConfigurator.Helpers;
    using Xunit;

    /// <summary>
    /// The start, language, e-mail, FAQ link, About and Exit jobs of the form Main.
    /// </summary>
    public class MainTests
    {
        [Fact]
        public void WithoutOutlookTheNotFoundMessageShowsAndTheFormCloses()
        {
            MainDriver.Reset();
            using (MainDriver driver = new MainDriver())
            {
                // With no Outlook installed through the install script, start-up shows exactly
                // this one message and the form is already hidden when the driver returns.
                Assert.Equal(new[] { "Microsoft Outlook Not Found: Please install Microsoft Outlook 2007 SP3, 2010 or 2013. Then run Outlook Configurator to complete the setup." }, driver.Messages);
                Assert.False(driver.Form.Visible);
            }
        }

        [Fact]
        public void FlagsSwitchEveryTextAndAnUnknownLanguageFallsBackToBritishEnglish()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            // Set after Reset, which chooses en-GB, so the form starts under a culture with no
            // table and must fall back to British English.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            using (MainDriver driver = new MainDriver())
            {
                AssertTexts(driver, "en-gb");
                // Under British English its own flag is hidden and the US flag is the one offered.
                Assert.False(driver.Get<PictureBox>("enFlag").Visible);
                Assert.True(driver.Get<PictureBox>("usFlag").Visible);

                // Click invokes the protected OnClick, since a PictureBox has no PerformClick.
                driver.Click("deFlag");
                AssertTexts(driver, "de");
                // The ampersand marking the access key is part of the table's text, so the whole
                // string is compared.
                Assert.Equal("&Datei", driver.Get<ToolStripMenuItem>("FILE").Text);
            }
        }

        [Fact]
        public void AValidAddressEnablesTheOptionsAndAnInvalidOrEmptyOneKeepsThemGreyed()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            using (MainDriver driver = new MainDriver())
            {
                GroupBox options = driver.Get<GroupBox>("configureGroup");
                Assert.False(options.Enabled);
                driver.Type("jo@contoso.example");
                Assert.True(options.Enabled);
                // Uninstall stays disabled until a setup has run, as
                // ManualSetupOnlyWritesTheRedirectAndThenAllowsUninstall shows.
                Assert.False(driver.Get<RadioButton>("optionUninstall").Enabled);
                // Each of these must grey the options again after a valid address: a domain with
                // no dot, no @, an empty label between dots, and an empty box.
                foreach (string invalid in new[] { "jo@contoso", "jo.contoso.example", "jo@contoso..example", string.Empty })
                {
                    driver.Type(invalid);
                    Assert.False(options.Enabled, invalid);
                }
            }
        }

        /// <summary>
        /// The rows pin the rule: for English cultures the link follows the host's ending, a .eu
        /// ending giving en-gb and any other en-us, while de keeps its own link; the .eu inside
        /// exchange.eu.example does not count.
        /// </summary>
        [Theory]
        [InlineData("en-gb", "mail.example.com", "en-us")]
        [InlineData("en-us", "mail.example.eu", "en-gb")]
        [InlineData("EN-US", "exchange.eu.example", "en-us")]
        [InlineData("de", "mail.example.com", "de")]
        [InlineData("en-gb", "x.eu", "en-gb")]
        public void TheFaqLinkIsOverriddenOnlyForEnglishByTheRegionSuffix(string culture, string regionUrl, string linkCulture)
        {
            LanguageMapper mapper = new LanguageMapper();
            Assert.Equal(mapper.Get(linkCulture, "fAQManualInstallUrl"), SystemHelper.OverrideFAQLinkForRegionalUSASetting(mapper, culture, regionUrl));
        }

        [Fact]
        public void HelpAboutShowsTheVersionServerAndUrl()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            using (MainDriver driver = new MainDriver())
            {
                driver.Get<ToolStripMenuItem>("ABOUT").PerformClick();
                // The title comes before the colon, and the three lines of the box are joined with
                // the platform newline.
                Assert.Equal(new[] { "About Outlook Configurator: Outlook Configurator version number 1.0.0.0." + Environment.NewLine + "Microsoft Exchange Server: mailserver01.example" + Environment.NewLine + "Exchange URL: exchange.eu.example" }, driver.Messages);
            }
        }

        [Fact]
        public void FileExitClosesTheForm()
        {
            MainDriver.Reset();
            MainDriver.InstallOutlook("16");
            using (MainDriver driver = new MainDriver())
            {
                driver.Get<ToolStripMenuItem>("EXIT").PerformClick();
                // Closing completes through the message loop, so it is pumped before Visible is
                // checked.
                Application.DoEvents();
                Assert.False(driver.Form.Visible);
            }
        }

        private static void AssertTexts(MainDriver driver, string language)
        {
            // mapping is keyed first by lower-case language name, then by control name.
            var texts = new LanguageMapper().mapping[language];
            int checkedTexts = 0;
            foreach (var field in typeof(Main).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                object item = field.GetValue(driver.Form);
                // Controls and tool strip items share no base type that carries Name, so each cast
                // is tried in turn; fields of any other type give null and are skipped.
                string name = (item as Control)?.Name ?? (item as ToolStripItem)?.Name;
                if (name != null && texts.ContainsKey(name))
                {
                    Assert.Equal(texts[name], (item as Control)?.Text ?? ((ToolStripItem)item).Text);
                    checkedTexts++;
                }
            }

            // The count fixes how many of the form's fields have a mapped text, so a newly
            // translated control must raise it.
            Assert.Equal(16, checkedTexts);
        }
    }
}
