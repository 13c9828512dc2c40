/*
 * Runs one Windows Forms window that sets up or removes Outlook mailbox configuration, based on an
 * e-mail address and an optional saved account number. The constructor picks a UI language from
 * the thread culture and checks that Outlook is installed, closing the window if it is not. It
 * also lists saved account numbers, with a placeholder at index 0. Typing a valid address enables
 * the configure group, and Continue runs automated setup, manual setup or uninstall depending on
 * the checked option. Each step is recorded through DiagnosticsRecordString, both to the logger
 * and to a text box that is shown only when diagnostics are requested.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator
{
    using TelriDor.ElvoTec.OutlookConfigurator.Helpers;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The form owns all helper instances and the current culture string; every handler reads the
    /// e-mail text box and account combo box directly rather than receiving values as parameters.
    /// </summary>
    public class Main : Form
    {
        private System.Windows.Forms.GroupBox diagnosticsGroupBox;
        /// <summary>
        /// Created at field initialisation rather than in DisplayDiagnosticsBox, so
        /// DiagnosticsRecordString can append to it from the constructor onward; text accumulates
        /// unseen until the group box is added to the form.
        /// </summary>
        private System.Windows.Forms.TextBox diagnosticsTextBox = new System.Windows.Forms.TextBox();
        private LanguageMapper languageMapper;

        private OutlookHelper outlookHelper;

        private XmlHelper xmlHelper;
        
        private WindowsVaultHelper vault;

        /// <summary>
        /// Holds a key for LanguageMapper lookups: a two-letter language code, a full culture name
        /// such as "en-GB" for English users, or one of the codes set by the flag handlers.
        /// </summary>
        private string currentCulture;

        /// <summary>
        /// Set while an error box about a diagnostics failure is open, so that ShowErrorMessageBox,
        /// which itself records diagnostics, cannot recurse if recording fails again.
        /// </summary>
        private bool recordingDiagnosticsError;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox chooseLanguageGroup;
        private System.Windows.Forms.PictureBox esFlag;
        private System.Windows.Forms.PictureBox deFlag;
        private System.Windows.Forms.PictureBox enFlag;
        private System.Windows.Forms.PictureBox frFlag;
        private System.Windows.Forms.TextBox emailInput;
        private System.Windows.Forms.GroupBox emailGroup;
        private System.Windows.Forms.PictureBox usFlag;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem FILE;
        private System.Windows.Forms.ToolStripMenuItem EXIT;
        private System.Windows.Forms.ToolStripMenuItem HELP;
        private System.Windows.Forms.ToolStripMenuItem ABOUT;
        private System.Windows.Forms.ToolStripMenuItem GENERATE_DIAGNOSTICS;
        private System.Windows.Forms.ComboBox AccountNumberComboBox;
        private System.Windows.Forms.Label SELECT_YOUR_ACCOUNT_NUMBER;
        private System.Windows.Forms.GroupBox configureGroup;
        private System.Windows.Forms.RadioButton optionUninstall;
        private System.Windows.Forms.RadioButton optionManualSetup;
        private System.Windows.Forms.RadioButton optionAutomatedSetup;
        private System.Windows.Forms.LinkLabel linkLabelManualMoreInfo;
        private System.Windows.Forms.Label labelUninstallDescription;
        private System.Windows.Forms.Label labelAutomatedDescription;
        private System.Windows.Forms.Button continueAction;
        private System.Windows.Forms.Label labelManualDescription;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.FlowLayoutPanel flagsFlowLayoutPanel;

        /// <summary>
        /// InitializeComponent must run first because every later step touches controls, and
        /// languageMapper must exist before the first DiagnosticsRecordString because its error
        /// path looks up a translated title.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            this.languageMapper = new LanguageMapper();
            this.xmlHelper = new XmlHelper();
            this.outlookHelper = new OutlookHelper();
            this.vault = new WindowsVaultHelper();

            this.DiagnosticsRecordString("Outlook Configurator started");
            this.DiagnosticsRecordString(SystemHelper.GetConfiguratorVersionMessage);
            this.DiagnosticsRecordString(SystemHelper.GetOperatingSystemVersion);

            // The culture is set before ApplicationStart so the Outlook-not-found message appears
            // in the user's language.
            this.SetLanguageAndCulture();
            if (!ApplicationStart())
            {
                // A form cannot be closed from inside its constructor, so closing is deferred to
                // the Load event; the window closes as soon as it would first appear.
                Load += (s, e) => Close();
                return;
            }

            // Set again here because SetLanguageAndCulture may replace currentCulture with the
            // full English culture name after its ChangeLanguage call has already run.
            this.SELECT_YOUR_ACCOUNT_NUMBER.Text = this.languageMapper.Get(this.currentCulture, "SELECT_YOUR_ACCOUNT_NUMBER");
            this.DiagnosticsRecordString(this.outlookHelper.GetOutlookVersionName());
            // Only a warning at start-up; the boolean result is ignored here, unlike in the setup
            // paths where it blocks work.
            this.WarnedIfOutlookRunning();
            this.DisplayOnlyOneEnglishFlag();
        }
        /// <summary>
        /// Binds account numbers before the Outlook check, so the list is filled even when the
        /// check fails; returns false only when Outlook is not found, after showing a localized
        /// error.
        /// </summary>
        private bool ApplicationStart()
        {
            this.FindAndBindAccountNumbers();
            if (!this.outlookHelper.CheckOutlookIsInstalledAndDetermineBitVersion())
            {
                this.ShowErrorMessageBox(languageMapper.Get(currentCulture, "OUTLOOK_NOT_FOUND_TEXT"), languageMapper.Get(currentCulture, "OUTLOOK_NOT_FOUND_TITLE"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks top-level controls and their direct children only, so controls nested deeper (such
        /// as the flag pictures inside the flow panel inside the language group) are not looked up.
        /// Menu items are handled the same way: each top-level item and its drop-down items.
        /// </summary>
        private void ChangeLanguage(string lang)
        {
            // Only logs a real change; the text is still re-applied when the language is
            // unchanged.
            if (this.currentCulture != lang)
            {
                this.DiagnosticsRecordString("Language changed from " + this.currentCulture + " to " + lang);
            }

            this.currentCulture = lang;

            foreach (Control c in this.Controls)
            {
                foreach (Control content in c.Controls)
                {
                    this.LocalizeControl(content);
                }

                this.LocalizeControl(c);
            }

            foreach (ToolStripMenuItem c in this.menuStrip1.Items)
            {
                foreach (ToolStripItem content in c.DropDownItems)
                {
                    this.LocalizeMenuControl(content);
                }

                this.LocalizeMenuControl(c);
            }
        }

        /// <summary>
        /// Uses the control's Name as the translation key and leaves the designer text in place
        /// when the lookup returns null or empty, so untranslated controls keep their English text.
        /// </summary>
        private void LocalizeControl(Control control)
        {
            string translatedText = this.languageMapper.Get(this.currentCulture, control.Name);
            if (!string.IsNullOrEmpty(translatedText))
            {
                control.Text = translatedText;
            }
        }

        /// <summary>
        /// Same rule as LocalizeControl, but for ToolStripItem, which is not a Control and so needs
        /// its own overload.
        /// </summary>
        private void LocalizeMenuControl(ToolStripItem menuControl)
        {
            string translatedText = this.languageMapper.Get(this.currentCulture, menuControl.Name);
            if (!string.IsNullOrEmpty(translatedText))
            {
                menuControl.Text = translatedText;
            }
        }

        private void enFlag_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage("en-gb");
        }

        private void usFlag_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage("en-us");
        }

        private void deFlag_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage("de");
        }

        private void frFlag_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage("fr");
        }

        private void esFlag_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage("es");
        }

        private void linkLabelManualMoreInfo_LinkClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            this.linkLabelManualMoreInfo.Links[0].Visited = true;
            // Marks the first link as visited, then opens the FAQ address that SystemHelper
            // returns, which may differ for the US regional setting.
            Process.Start(SystemHelper.OverrideFAQLinkForRegionalUSASetting(this.languageMapper, this.currentCulture, "exchange.eu.example"));
        }

        /// <summary>
        /// Automated setup runs only if Outlook is closed, and configures the profile only when
        /// auto discovery installed successfully. Manual setup installs auto discovery without
        /// those checks.
        /// </summary>
        private void continueAction_Click(object sender, EventArgs e)
        {
            if (this.optionAutomatedSetup.Checked)
            {
                if (!this.WarnedIfOutlookRunning())
                {
                    if (this.InstallOutlookAutoDiscovery())
                    {
                        this.ConfigureOutlookToUseProfile();
                    }
                }
            }
            else if (this.optionManualSetup.Checked)
            {
                this.InstallOutlookAutoDiscovery();
            }
            else if (this.optionUninstall.Checked)
            {
                this.UnInstallConfiguration();
            }

            // Re-reads saved account numbers after every action; resetting the DataSource also
            // moves the selection back to the placeholder at index 0.
            this.FindAndBindAccountNumbers();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string informationTitle = this.languageMapper.Get(this.currentCulture, "ABOUT_CONFIGURATOR");
            MessageBox.Show(this, this.GetAboutMessage(), informationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows the diagnostics box, starts the background server lookup, then records the current
        /// selections and, when the address has a domain, whether auto discovery is registered for
        /// it.
        /// </summary>
        private void generateDiagnosticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.DisplayDiagnosticsBox();
            this.backgroundWorker1.RunWorkerAsync();

            this.DiagnosticsRecordString("Currently selected eNumber: " + (this.IsAccountNumberSelected() ? this.AccountNumberComboBox.SelectedItem.ToString() : "None selected"));
            this.DiagnosticsRecordString("Currently selected email address: " + (!string.IsNullOrEmpty(this.emailInput.Text) ? this.emailInput.Text : "None selected"));

            if (!string.IsNullOrEmpty(this.GetDomainForEmail()))
            {
                bool isConfigured = this.outlookHelper.CheckAutoDiscoveryForDomainIsInstalled(this.GetDomainForEmail());
                this.DiagnosticsRecordString(string.Format("Registry Configured for email domain: {0} is {1}", this.GetDomainForEmail(), isConfigured));
            }
        }

        private void emailInput_TextChanged(object sender, EventArgs e)
        {
            this.SetButtonStates();
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.DiagnosticsRecordString("Outlook Configurator closing. Reason : " + e.CloseReason.ToString());
        }

        /// <summary>
        /// Writes to the logger first, then appends to the text box and moves the caret to the end
        /// so the newest line scrolls into view. Any exception from either write is caught here.
        /// </summary>
        private void DiagnosticsRecordString(string recordValue)
        {
            try
            {
                Logger.Log(recordValue);
                this.diagnosticsTextBox.Text += recordValue + Environment.NewLine;
                this.diagnosticsTextBox.SelectionStart = this.diagnosticsTextBox.Text.Length;
                this.diagnosticsTextBox.ScrollToCaret();
            }
            catch (Exception)
            {
                // Without this flag, ShowErrorMessageBox would call back into this method, and a
                // second failure would open another box and recurse.
                if (!this.recordingDiagnosticsError)
                {
                    this.recordingDiagnosticsError = true;
                    this.ShowErrorMessageBox("Error trying to record diagnostics.");
                    this.recordingDiagnosticsError = false;
                }
            }
        }

        /// <summary>
        /// Builds the diagnostics group box once; later calls find it non-null and do nothing, so
        /// the text box keeps all earlier lines.
        /// </summary>
        private void DisplayDiagnosticsBox()
        {
            if (this.diagnosticsGroupBox == null)
            {
                this.diagnosticsGroupBox = new System.Windows.Forms.GroupBox();
                this.diagnosticsGroupBox.Controls.Add(this.diagnosticsTextBox);
                // Placed 3 pixels below configureGroup. With that group at y=235 and height 201,
                // its bottom is 436, so the box starts at 439 and ends at 557.
                this.diagnosticsGroupBox.Location = new System.Drawing.Point(12, this.configureGroup.Bottom + 3);
                this.diagnosticsGroupBox.Name = "diagnosticsGroupBox";
                this.diagnosticsGroupBox.Size = new System.Drawing.Size(317, 118);
                this.diagnosticsGroupBox.TabIndex = 14;
                this.diagnosticsGroupBox.TabStop = false;
                this.diagnosticsGroupBox.Text = "Diagnostics Information";

                this.diagnosticsTextBox.Location = new System.Drawing.Point(6, 20);
                this.diagnosticsTextBox.Multiline = true;
                this.diagnosticsTextBox.Name = "diagnosticsTextBox";
                this.diagnosticsTextBox.Size = new System.Drawing.Size(299, 92);
                this.diagnosticsTextBox.TabIndex = 3;
                this.diagnosticsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
                this.diagnosticsTextBox.ReadOnly = true;

                this.Controls.Add(this.diagnosticsGroupBox);
                // Grows the window so the new box fits with a 6-pixel margin; in the example above
                // the client height becomes 563.
                this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.diagnosticsGroupBox.Bottom + 6);
            }
        }

        private void ShowInformationBox(string messageText)
        {
            string titleText = this.languageMapper.Get(this.currentCulture, "INFORMATION");
            MessageBox.Show(this, messageText, titleText, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ShowErrorMessageBox(string messageText)
        {
            this.ShowErrorMessageBox(messageText, this.languageMapper.Get(this.currentCulture, "ERROR"));
        }

        /// <summary>
        /// Every error box is also recorded in diagnostics as "title : message" before it is shown.
        /// </summary>
        private void ShowErrorMessageBox(string messageText, string title)
        {
            this.DiagnosticsRecordString(title + " : " + messageText);
            MessageBox.Show(this, messageText, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Runs four removals in a fixed order; an exception from one skips the rest, and callers
        /// catch and display it.
        /// </summary>
        private void RemovePreviousConfigurations()
        {
            this.DeleteExistingConfigurationForDomain();
            this.DeleteExistingENumberPRFFile();
            this.DeleteExistingWindowsVaultUsers();
            this.DeleteExistingEnumberSRSFiles();
        }

        private void DeleteExistingConfigurationForDomain()
        {
            // Removes the Outlook profile for the domain of the typed address, which is an empty
            // string when the text has no "@".
            this.outlookHelper.RemoveCurrentOutlookProfile(this.GetDomainForEmail());

            if (this.xmlHelper.CheckFileExists())
            {
                this.xmlHelper.Uninstall();
            }

            // A second XML file with its own name is removed separately from the default one; each
            // is uninstalled only if it exists.
            XmlHelper redirectHelper = new XmlHelper("redirect.xml");
            if (redirectHelper.CheckFileExists())
            {
                redirectHelper.Uninstall();
            }
        }

        /// <summary>
        /// Does nothing unless a real account number is chosen; the PRF file is deleted only when
        /// the helper reports it exists.
        /// </summary>
        private void DeleteExistingENumberPRFFile()
        {
            if (this.IsAccountNumberSelected())
            {
                PRFHelper pRFHelper = new PRFHelper();
                string accountNumber = this.AccountNumberComboBox.SelectedItem.ToString();

                if (pRFHelper.CheckOldPRFFileExists(accountNumber))
                {
                    pRFHelper.DeleteOldPRFFile(accountNumber);
                }
            }
        }

        private void DeleteExistingEnumberSRSFiles()
        {
            if (this.IsAccountNumberSelected())
            {
                PRFHelper pRFHelper = new PRFHelper();
                string accountNumber = this.AccountNumberComboBox.SelectedItem.ToString();

                if (pRFHelper.CheckOldRoamingOutlookFileExists(accountNumber))
                {
                    pRFHelper.DeleteOldRoamingOutlookFile(accountNumber);
                }
            }
        }

        /// <summary>
        /// Removes two vault entries for the chosen account: one named "exchange\" plus the account
        /// number, and one named by the typed e-mail address.
        /// </summary>
        private void DeleteExistingWindowsVaultUsers()
        {
            if (this.IsAccountNumberSelected())
            {
                string accountNumber = this.AccountNumberComboBox.SelectedItem.ToString();
                this.vault.FindAndDeleteVaultUser("exchange\\" + accountNumber);
                this.vault.FindAndDeleteVaultUser(this.emailInput.Text);
            }
        }

        /// <summary>
        /// Enables the configure group only for an address matching the pattern. Uninstall is
        /// offered only when auto discovery is already registered for that domain.
        /// </summary>
        private void SetButtonStates()
        {
            Regex emailAddressRegex = new Regex("^(?=.{1,100}(@|$))[-!#$%&''*+/=?^_`{}|~0-9a-zA-Z]+(\\.[-!#$%&''*+/=?^_`{}|~0-9a-zA-Z]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])$");

            if (emailAddressRegex.IsMatch(this.emailInput.Text))
            {
                this.configureGroup.Enabled = true;
                this.optionManualSetup.Enabled = true;

                if (this.outlookHelper.CheckAutoDiscoveryForDomainIsInstalled(this.GetDomainForEmail()))
                {
                    this.optionUninstall.Enabled = true;
                    this.optionAutomatedSetup.Enabled = true;
                }
                else
                {
                    this.optionAutomatedSetup.Enabled = true;
                    this.optionManualSetup.Enabled = true;
                    // Moves the selection to Automated before disabling Uninstall, so the checked
                    // option is never a disabled one.
                    if (this.optionUninstall.Checked)
                    {
                        this.optionAutomatedSetup.Checked = true;
                    }

                    this.optionUninstall.Enabled = false;
                }
            }
            else
            {
                this.configureGroup.Enabled = false;
            }
        }

        private string GetDomainForEmail()
        {
            string domainPath = string.Empty;

            if (this.emailInput.Text.Contains("@"))
            {
                domainPath = this.emailInput.Text.Split('@')[1];
            }

            return domainPath;
        }

        private void FindAndBindAccountNumbers()
        {
            PRFHelper pRFHelper = new PRFHelper();
            System.Collections.Generic.List<string> enumbers = pRFHelper.FindSavedAccountNumbers();
            // The translated placeholder occupies index 0, which IsAccountNumberSelected treats as
            // no selection.
            enumbers.Insert(0, this.languageMapper.Get(this.currentCulture, "NONE_SELECTED"));
            this.AccountNumberComboBox.DataSource = enumbers;
        }

        /// <summary>
        /// After a successful removal, SetButtonStates runs again so Uninstall is disabled if the
        /// domain's registration is gone.
        /// </summary>
        private void UnInstallConfiguration()
        {
            this.DiagnosticsRecordString("Uninstall configuration started");
            try
            {
                this.RemovePreviousConfigurations();
                MessageBox.Show(string.Format(languageMapper.Get(currentCulture, "UNINSTALL_SUCCESS"), GetDomainForEmail()));
                this.SetButtonStates();
            }
            catch (Exception err)
            {
                this.ShowErrorMessageBox(err.Message);
            }
        }

        /// <summary>
        /// Returns true only when the second block completes; ConfigureOutlookToUseProfile runs
        /// only in that case.
        /// </summary>
        private bool InstallOutlookAutoDiscovery()
        {
            this.DiagnosticsRecordString("Install Auto Discovery started for Email Address: " + this.emailInput.Text + (this.IsAccountNumberSelected() ? " Account Number: " + this.AccountNumberComboBox.SelectedItem?.ToString() : string.Empty));
            try
            {
                // Old configurations are cleared only for users who chose an account number. A
                // failure here is shown but does not stop the install below.
                if (this.IsAccountNumberSelected())
                {
                    this.RemovePreviousConfigurations();
                }
            }
            catch (Exception err)
            {
                this.ShowErrorMessageBox(err.Message);
            }

            // Registers auto discovery for the domain with the XML file path before installing
            // that file.
            try
            {
                this.outlookHelper.InstallAutoDiscoveryForDomain(GetDomainForEmail(), xmlHelper.GetFilePath());
                this.xmlHelper.Install();
                // Outlook versions without PRF support are additionally told to prefer the local
                // XML file.
                if (!this.outlookHelper.VersionSupportsPRF())
                {
                    this.outlookHelper.SetPreferLocalXML();
                }

                this.ShowInformationBox(string.Format(languageMapper.Get(currentCulture, "INSTALL_SUCCESS"), GetDomainForEmail()));
                this.SetButtonStates();
                return true;
            }
            catch (Exception err)
            {
                this.ShowErrorMessageBox(err.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks again for a running Outlook, since time may pass between the first check and this
        /// call. It then picks the PRF import or the direct profile path based on the installed
        /// version.
        /// </summary>
        private void ConfigureOutlookToUseProfile()
        {
            this.DiagnosticsRecordString("Configure Outlook to use Profile started");
            if (!this.WarnedIfOutlookRunning())
            {
                bool okToContinue = false;

                if (this.outlookHelper.VersionSupportsPRF())
                {
                    PRFHelper pRFHelper = new PRFHelper();
                    pRFHelper.RegionURL = "exchange.eu.example";
                    pRFHelper.RegionServer = "mailserver01.example";
                    pRFHelper.EmailAddress = this.emailInput.Text;
                    try
                    {

                        var prfPath = pRFHelper.GeneratePrf();
                        // An empty path means no PRF was produced; okToContinue stays false and
                        // the generic failure box is shown.
                        if (!string.IsNullOrEmpty(prfPath))
                        {
                            Process.Start("OUTLOOK.exe", "/importprf \"" + prfPath + "\"");
                            okToContinue = true;
                        }
                    }
                    catch (Exception err)
                    {
                        // After this box, okToContinue is false, so the generic PRF failure box
                        // below is shown as well.
                        this.ShowErrorMessageBox(err.Message, this.languageMapper.Get(this.currentCulture, "OUTLOOK_RUNNING_TITLE"));
                        okToContinue = false;
                    }
                }
                else
                {
                    // This branch has no try block, so an exception here propagates to the
                    // Continue click handler.
                    this.outlookHelper.InstallProfileForOutlook16(this.emailInput.Text);
                    Process.Start("OUTLOOK.exe");
                    okToContinue = true;
                }

                if (!okToContinue)
                {
                    this.ShowErrorMessageBox(this.languageMapper.Get(this.currentCulture, "OUTLOOK_PROFILE_PRF_FAIL"), this.languageMapper.Get(this.currentCulture, "OUTLOOK_RUNNING_TITLE"));
                }
            }
        }

        /// <summary>
        /// True only when the combo box is visible and a real entry past the placeholder at index 0
        /// is selected.
        /// </summary>
        private bool IsAccountNumberSelected()
        {
            return this.AccountNumberComboBox.Visible && this.AccountNumberComboBox.SelectedIndex > 0;
        }

        /// <summary>
        /// Runs on a worker thread, so the result is passed back through Invoke, which marshals it
        /// to the UI thread before it touches the text box.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            WebHelper webHelper = new WebHelper();
            string requestedServer = webHelper.GetRequestedServer("exchange.eu.example");
            this.Invoke(new Action(() => this.DiagnosticsRecordString("Requested server name: " + requestedServer)));
        }

        /// <summary>
        /// Returns true when Outlook is running, after showing the warning; callers treat true as a
        /// reason to stop.
        /// </summary>
        private bool WarnedIfOutlookRunning()
        {
            if (this.outlookHelper.IsOutlookRunning())
            {
                string messageText = this.languageMapper.Get(this.currentCulture, "OUTLOOK_RUNNING_TEXT");
                string titleText = this.languageMapper.Get(this.currentCulture, "OUTLOOK_RUNNING_TITLE");
                MessageBox.Show(this, messageText, titleText, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows exactly one English flag, chosen by whether the region check returns true, and
        /// disables the hidden flag so it cannot be clicked.
        /// </summary>
        private void DisplayOnlyOneEnglishFlag()
        {
            if (SystemHelper.IsRegionURLForEU("exchange.eu.example"))
            {
                this.enFlag.Enabled = this.enFlag.Visible = true;
                this.usFlag.Enabled = this.usFlag.Visible = false;
            }
            else
            {
                this.enFlag.Enabled = this.enFlag.Visible = false;
                this.usFlag.Enabled = this.usFlag.Visible = true;
            }
        }

        /// <summary>
        /// ChangeLanguage receives the two-letter code. Only afterwards, for English, is
        /// currentCulture replaced by the full culture name, e.g. "en" becomes "en-GB", which later
        /// lookups use.
        /// </summary>
        private void SetLanguageAndCulture()
        {
            this.currentCulture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            this.ChangeLanguage(this.currentCulture);
            if (this.currentCulture == "en")
            {
                this.currentCulture = Thread.CurrentThread.CurrentUICulture.ToString();
            }
        }

        /// <summary>
        /// Builds three lines: the version line from the executing assembly's file version, then
        /// the server label and name, then the URL label and address.
        /// </summary>
        private string GetAboutMessage()
        {
            string exchangeServerMessage = this.languageMapper.Get(this.currentCulture, "Microsoft Exchange Server");
            string exchangeUrlMessage = this.languageMapper.Get(this.currentCulture, "Exchange URL");
            string configuratorVersionMessage = string.Format(this.languageMapper.Get(this.currentCulture, "CONFIGURATOR_VERSION"), FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);

            // Index 0 is the newline, 1 the version line, 2 and 3 the server label and value, 4
            // and 5 the URL label and value.
            return string.Format("{1}{0}{2}: {3}{0}{4}: {5}", Environment.NewLine, configuratorVersionMessage, exchangeServerMessage, "mailserver01.example", exchangeUrlMessage, "exchange.eu.example");
        }

        /// <summary>
        /// Disposes the components container only when called with disposing true, then lets the
        /// base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control. Each Name set here doubles as the translation key
        /// used by ChangeLanguage. configureGroup starts disabled until SetButtonStates accepts an
        /// address, and Automated Setup starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.chooseLanguageGroup = new System.Windows.Forms.GroupBox();
            this.frFlag = new System.Windows.Forms.PictureBox();
            this.esFlag = new System.Windows.Forms.PictureBox();
            this.deFlag = new System.Windows.Forms.PictureBox();
            this.usFlag = new System.Windows.Forms.PictureBox();
            this.enFlag = new System.Windows.Forms.PictureBox();
            this.emailInput = new System.Windows.Forms.TextBox();
            this.emailGroup = new System.Windows.Forms.GroupBox();
            this.AccountNumberComboBox = new System.Windows.Forms.ComboBox();
            this.SELECT_YOUR_ACCOUNT_NUMBER = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.FILE = new System.Windows.Forms.ToolStripMenuItem();
            this.EXIT = new System.Windows.Forms.ToolStripMenuItem();
            this.HELP = new System.Windows.Forms.ToolStripMenuItem();
            this.ABOUT = new System.Windows.Forms.ToolStripMenuItem();
            this.GENERATE_DIAGNOSTICS = new System.Windows.Forms.ToolStripMenuItem();
            this.configureGroup = new System.Windows.Forms.GroupBox();
            this.continueAction = new System.Windows.Forms.Button();
            this.optionUninstall = new System.Windows.Forms.RadioButton();
            this.optionManualSetup = new System.Windows.Forms.RadioButton();
            this.optionAutomatedSetup = new System.Windows.Forms.RadioButton();
            this.linkLabelManualMoreInfo = new System.Windows.Forms.LinkLabel();
            this.labelUninstallDescription = new System.Windows.Forms.Label();
            this.labelAutomatedDescription = new System.Windows.Forms.Label();
            this.labelManualDescription = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.flagsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.chooseLanguageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.frFlag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.esFlag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deFlag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.usFlag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enFlag)).BeginInit();
            this.emailGroup.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.configureGroup.SuspendLayout();
            this.flagsFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chooseLanguageGroup
            // 
            this.chooseLanguageGroup.Controls.Add(this.flagsFlowLayoutPanel);
            this.chooseLanguageGroup.Location = new System.Drawing.Point(12, 30);
            this.chooseLanguageGroup.Name = "chooseLanguageGroup";
            this.chooseLanguageGroup.Size = new System.Drawing.Size(318, 71);
            this.chooseLanguageGroup.TabIndex = 10;
            this.chooseLanguageGroup.TabStop = false;
            this.chooseLanguageGroup.Text = "Please choose your language";
            // 
            // frFlag
            // 
            this.frFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.frFlag.Image = global::TelriDor.ElvoTec.OutlookConfigurator.Properties.Resources.fr;
            this.frFlag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.frFlag.Location = new System.Drawing.Point(79, 3);
            this.frFlag.Name = "frFlag";
            this.frFlag.Size = new System.Drawing.Size(32, 32);
            this.frFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.frFlag.TabIndex = 12;
            this.frFlag.TabStop = false;
            this.frFlag.Click += new System.EventHandler(this.frFlag_Click);
            // 
            // esFlag
            // 
            this.esFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.esFlag.Image = global::TelriDor.ElvoTec.OutlookConfigurator.Properties.Resources.es;
            this.esFlag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.esFlag.Location = new System.Drawing.Point(155, 3);
            this.esFlag.Name = "esFlag";
            this.esFlag.Size = new System.Drawing.Size(32, 32);
            this.esFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.esFlag.TabIndex = 11;
            this.esFlag.TabStop = false;
            this.esFlag.Click += new System.EventHandler(this.esFlag_Click);
            // 
            // deFlag
            // 
            this.deFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.deFlag.Image = global::TelriDor.ElvoTec.OutlookConfigurator.Properties.Resources.de;
            this.deFlag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.deFlag.Location = new System.Drawing.Point(117, 3);
            this.deFlag.Name = "deFlag";
            this.deFlag.Size = new System.Drawing.Size(32, 32);
            this.deFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.deFlag.TabIndex = 10;
            this.deFlag.TabStop = false;
            this.deFlag.Click += new System.EventHandler(this.deFlag_Click);
            // 
            // usFlag
            // 
            this.usFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.usFlag.Image = global::TelriDor.ElvoTec.OutlookConfigurator.Properties.Resources.us;
            this.usFlag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.usFlag.Location = new System.Drawing.Point(41, 3);
            this.usFlag.Name = "usFlag";
            this.usFlag.Size = new System.Drawing.Size(32, 32);
            this.usFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.usFlag.TabIndex = 9;
            this.usFlag.TabStop = false;
            this.usFlag.Click += new System.EventHandler(this.usFlag_Click);
            // 
            // enFlag
            // 
            this.enFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.enFlag.Image = global::TelriDor.ElvoTec.OutlookConfigurator.Properties.Resources.en;
            this.enFlag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.enFlag.Location = new System.Drawing.Point(3, 3);
            this.enFlag.Name = "enFlag";
            this.enFlag.Size = new System.Drawing.Size(32, 32);
            this.enFlag.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.enFlag.TabIndex = 9;
            this.enFlag.TabStop = false;
            this.enFlag.Click += new System.EventHandler(this.enFlag_Click);
            // 
            // emailInput
            // 
            this.emailInput.Location = new System.Drawing.Point(6, 35);
            this.emailInput.Name = "emailInput";
            this.emailInput.Size = new System.Drawing.Size(299, 20);
            this.emailInput.TabIndex = 3;
            this.emailInput.TextChanged += new System.EventHandler(this.emailInput_TextChanged);
            // 
            // emailGroup
            // 
            this.emailGroup.Controls.Add(this.AccountNumberComboBox);
            this.emailGroup.Controls.Add(this.SELECT_YOUR_ACCOUNT_NUMBER);
            this.emailGroup.Controls.Add(this.emailInput);
            this.emailGroup.Location = new System.Drawing.Point(12, 107);
            this.emailGroup.Name = "emailGroup";
            this.emailGroup.Size = new System.Drawing.Size(317, 122);
            this.emailGroup.TabIndex = 11;
            this.emailGroup.TabStop = false;
            this.emailGroup.Text = "Please enter your e-mail address associated with the Exchange account";
            // 
            // AccountNumberComboBox
            // 
            this.AccountNumberComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AccountNumberComboBox.FormattingEnabled = true;
            this.AccountNumberComboBox.Location = new System.Drawing.Point(11, 93);
            this.AccountNumberComboBox.Name = "AccountNumberComboBox";
            this.AccountNumberComboBox.Size = new System.Drawing.Size(296, 21);
            this.AccountNumberComboBox.TabIndex = 13;
            // 
            // SELECT_YOUR_ACCOUNT_NUMBER
            // 
            this.SELECT_YOUR_ACCOUNT_NUMBER.Location = new System.Drawing.Point(8, 58);
            this.SELECT_YOUR_ACCOUNT_NUMBER.Name = "SELECT_YOUR_ACCOUNT_NUMBER";
            this.SELECT_YOUR_ACCOUNT_NUMBER.Size = new System.Drawing.Size(305, 31);
            this.SELECT_YOUR_ACCOUNT_NUMBER.TabIndex = 12;
            this.SELECT_YOUR_ACCOUNT_NUMBER.Text = "If you are a customer upgrading from a previous version of Outlook, please select your account number";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FILE,
            this.HELP});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(337, 24);
            this.menuStrip1.TabIndex = 12;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // FILE
            // 
            this.FILE.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EXIT});
            this.FILE.Name = "FILE";
            this.FILE.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F;
            this.FILE.Size = new System.Drawing.Size(37, 20);
            this.FILE.Text = "&File";
            // 
            // EXIT
            // 
            this.EXIT.Name = "EXIT";
            this.EXIT.Size = new System.Drawing.Size(92, 22);
            this.EXIT.Text = "E&xit";
            this.EXIT.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // HELP
            // 
            this.HELP.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ABOUT,
            this.GENERATE_DIAGNOSTICS});
            this.HELP.Name = "HELP";
            this.HELP.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.H;
            this.HELP.Size = new System.Drawing.Size(44, 20);
            this.HELP.Text = "&Help";
            // 
            // ABOUT
            // 
            this.ABOUT.Name = "ABOUT";
            this.ABOUT.Size = new System.Drawing.Size(107, 22);
            this.ABOUT.Text = "&About";
            this.ABOUT.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // GENERATE_DIAGNOSTICS
            // 
            this.GENERATE_DIAGNOSTICS.Name = "GENERATE_DIAGNOSTICS";
            this.GENERATE_DIAGNOSTICS.Size = new System.Drawing.Size(185, 22);
            this.GENERATE_DIAGNOSTICS.Text = "Generate Diagnostics";
            this.GENERATE_DIAGNOSTICS.Click += new System.EventHandler(this.generateDiagnosticsToolStripMenuItem_Click);
            // 
            // configureGroup
            // 
            this.configureGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.configureGroup.Controls.Add(this.continueAction);
            this.configureGroup.Controls.Add(this.optionUninstall);
            this.configureGroup.Controls.Add(this.optionManualSetup);
            this.configureGroup.Controls.Add(this.optionAutomatedSetup);
            this.configureGroup.Controls.Add(this.linkLabelManualMoreInfo);
            this.configureGroup.Controls.Add(this.labelUninstallDescription);
            this.configureGroup.Controls.Add(this.labelAutomatedDescription);
            this.configureGroup.Controls.Add(this.labelManualDescription);
            this.configureGroup.Enabled = false;
            this.configureGroup.Location = new System.Drawing.Point(12, 235);
            this.configureGroup.Name = "configureGroup";
            this.configureGroup.Size = new System.Drawing.Size(318, 201);
            this.configureGroup.TabIndex = 13;
            this.configureGroup.TabStop = false;
            this.configureGroup.Text = "Select your configuration mode";
            // 
            // continueAction
            // 
            this.continueAction.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.continueAction.Location = new System.Drawing.Point(233, 172);
            this.continueAction.Name = "continueAction";
            this.continueAction.Size = new System.Drawing.Size(80, 23);
            this.continueAction.TabIndex = 4;
            this.continueAction.Text = "Continue";
            this.continueAction.UseVisualStyleBackColor = true;
            this.continueAction.Click += new System.EventHandler(this.continueAction_Click);
            // 
            // optionUninstall
            // 
            this.optionUninstall.AutoSize = true;
            this.optionUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optionUninstall.Location = new System.Drawing.Point(7, 133);
            this.optionUninstall.Name = "optionUninstall";
            this.optionUninstall.Size = new System.Drawing.Size(74, 17);
            this.optionUninstall.TabIndex = 2;
            this.optionUninstall.Text = "Uninstall";
            this.optionUninstall.UseVisualStyleBackColor = true;
            // 
            // optionManualSetup
            // 
            this.optionManualSetup.AutoSize = true;
            this.optionManualSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optionManualSetup.Location = new System.Drawing.Point(7, 78);
            this.optionManualSetup.Name = "optionManualSetup";
            this.optionManualSetup.Size = new System.Drawing.Size(103, 17);
            this.optionManualSetup.TabIndex = 1;
            this.optionManualSetup.Text = "Manual Setup";
            this.optionManualSetup.UseVisualStyleBackColor = true;
            // 
            // optionAutomatedSetup
            // 
            this.optionAutomatedSetup.AutoSize = true;
            this.optionAutomatedSetup.Checked = true;
            this.optionAutomatedSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optionAutomatedSetup.Location = new System.Drawing.Point(7, 20);
            this.optionAutomatedSetup.Name = "optionAutomatedSetup";
            this.optionAutomatedSetup.Size = new System.Drawing.Size(212, 17);
            this.optionAutomatedSetup.TabIndex = 0;
            this.optionAutomatedSetup.TabStop = true;
            this.optionAutomatedSetup.Text = "Automated Setup (recommended)";
            this.optionAutomatedSetup.UseVisualStyleBackColor = true;
            // 
            // linkLabelManualMoreInfo
            // 
            this.linkLabelManualMoreInfo.AutoSize = true;
            this.linkLabelManualMoreInfo.Location = new System.Drawing.Point(156, 78);
            this.linkLabelManualMoreInfo.MaximumSize = new System.Drawing.Size(150, 0);
            this.linkLabelManualMoreInfo.MinimumSize = new System.Drawing.Size(150, 0);
            this.linkLabelManualMoreInfo.Name = "linkLabelManualMoreInfo";
            this.linkLabelManualMoreInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.linkLabelManualMoreInfo.Size = new System.Drawing.Size(150, 13);
            this.linkLabelManualMoreInfo.TabIndex = 3;
            this.linkLabelManualMoreInfo.TabStop = true;
            this.linkLabelManualMoreInfo.Text = "More Information";
            this.linkLabelManualMoreInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkLabelManualMoreInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelManualMoreInfo_LinkClicked);
            // 
            // labelUninstallDescription
            // 
            this.labelUninstallDescription.Location = new System.Drawing.Point(24, 153);
            this.labelUninstallDescription.Name = "labelUninstallDescription";
            this.labelUninstallDescription.Size = new System.Drawing.Size(218, 23);
            this.labelUninstallDescription.TabIndex = 12;
            this.labelUninstallDescription.Text = "Remove previous mailbox configuration";
            // 
            // labelAutomatedDescription
            // 
            this.labelAutomatedDescription.Location = new System.Drawing.Point(24, 42);
            this.labelAutomatedDescription.Name = "labelAutomatedDescription";
            this.labelAutomatedDescription.Size = new System.Drawing.Size(288, 31);
            this.labelAutomatedDescription.TabIndex = 12;
            this.labelAutomatedDescription.Text = "If you would like your mailbox set up as fast as possible in a new Outlook Profile please use the Automated Setup";
            // 
            // labelManualDescription
            // 
            this.labelManualDescription.Location = new System.Drawing.Point(24, 98);
            this.labelManualDescription.Name = "labelManualDescription";
            this.labelManualDescription.Size = new System.Drawing.Size(284, 32);
            this.labelManualDescription.TabIndex = 12;
            this.labelManualDescription.Text = "If you want to configure your system so that you can manually add your mailbox via Outlook\r\n";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // flagsFlowLayoutPanel
            // 
            this.flagsFlowLayoutPanel.Controls.Add(this.enFlag);
            this.flagsFlowLayoutPanel.Controls.Add(this.usFlag);
            this.flagsFlowLayoutPanel.Controls.Add(this.frFlag);
            this.flagsFlowLayoutPanel.Controls.Add(this.deFlag);
            this.flagsFlowLayoutPanel.Controls.Add(this.esFlag);
            this.flagsFlowLayoutPanel.Location = new System.Drawing.Point(11, 19);
            this.flagsFlowLayoutPanel.Name = "flagsFlowLayoutPanel";
            this.flagsFlowLayoutPanel.Size = new System.Drawing.Size(262, 46);
            this.flagsFlowLayoutPanel.TabIndex = 13;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 444);
            this.Controls.Add(this.configureGroup);
            this.Controls.Add(this.emailGroup);
            this.Controls.Add(this.chooseLanguageGroup);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Outlook Configurator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.chooseLanguageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.frFlag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.esFlag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deFlag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.usFlag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enFlag)).EndInit();
            this.emailGroup.ResumeLayout(false);
            this.emailGroup.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.configureGroup.ResumeLayout(false);
            this.configureGroup.PerformLayout();
            this.flagsFlowLayoutPanel.ResumeLayout(false);
            this.flagsFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
