/*
 * Holds a fixed table of user-facing texts for five locales and answers lookups by locale and text
 * key. A caller passes a language string and one of the key constants to Get. The language is
 * lower-cased and reduced to a locale the table knows, falling back to en-gb. The text under that
 * key is returned, or an empty string when the key is absent. Every locale table uses the same key
 * constants, so one constant reads the matching text in whichever language is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    /// <summary>
    /// Each instance builds its own copy of the whole table, because mapping is an instance field
    /// initialised with the object. The table is public and mutable, so Get reflects any change a
    /// caller makes to it.
    /// </summary>
    public class LanguageMapper
    {
        /// <summary>
        /// These are the outer table's keys, all in lower case because
        /// SelectLocaleConstantFromLanguageOrDefault lower-cases its input before matching. Only an
        /// exact match counts, so "en" or "de-DE" falls back to localeEN rather than to a near
        /// locale.
        /// </summary>
        public const string localeEN = "en-gb";
        public const string localeUS = "en-us";
        public const string localeDE = "de";
        public const string localeES = "es";
        public const string localeFR = "fr";

        /// <summary>
        /// Group heading keys; the lookup uses the string value, which for these two equals the
        /// constant name.
        /// </summary>
        public const string emailGroup = "emailGroup";
        public const string configureGroup = "configureGroup";

        // App messages to customers
        public const string OUTLOOK_NOT_FOUND_TITLE = "OUTLOOK_NOT_FOUND_TITLE";
        public const string OUTLOOK_NOT_FOUND_TEXT = "OUTLOOK_NOT_FOUND_TEXT";
        /// <summary>
        /// Texts are found by the constant's value, not its name, and some values differ from their
        /// names: this constant is stored under "OUTLOOK_RUNNING_TITLE" and the next two under
        /// "OUTLOOK_PROFILE_PRF_FAIL" and "OUTLOOK_RUNNING_TEXT". Search the table by value when
        /// adding or changing a translation.
        /// </summary>
        public const string OUTLOOK_PROFILE_CONFIGURATION_TITLE = "OUTLOOK_RUNNING_TITLE";
        public const string OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT = "OUTLOOK_PROFILE_PRF_FAIL";
        public const string OUTLOOK_CURRENTLY_RUNNING_TEXT = "OUTLOOK_RUNNING_TEXT";
        /// <summary>
        /// The INSTALL_SUCCESS, UNINSTALL_SUCCESS and CONFIGURATOR_VERSION texts contain a {0}
        /// placeholder in every locale, meant to be filled with String.Format. For en-gb,
        /// formatting INSTALL_SUCCESS with "example.com" gives "Microsoft Outlook has been
        /// successfully configured for domain example.com."
        /// </summary>
        public const string INSTALL_SUCCESS = "INSTALL_SUCCESS";
        /// <summary>
        /// The en-gb and en-us tables write this key and chooseLanguageGroup as string literals
        /// rather than constants. They still hit the same entries, because lookups compare only the
        /// string values.
        /// </summary>
        public const string ERROR = "ERROR";
        public const string INFORMATION = "INFORMATION";
        public const string UNINSTALL_SUCCESS = "UNINSTALL_SUCCESS";
        public const string CONFIGURATOR_VERSION = "CONFIGURATOR_VERSION";
        public const string ABOUT_CONFIGURATOR = "ABOUT_CONFIGURATOR";

        // GUI controls
        public const string chooseLanguageGroup = "chooseLanguageGroup";
        /// <summary>
        /// Menu and dialog keys. Some of their texts carry an ampersand before one letter, and Get
        /// returns it as written.
        /// </summary>
        public const string FILE = "FILE";
        public const string HELP = "HELP";
        public const string ABOUT = "ABOUT";
        public const string EXIT = "EXIT";
        public const string SELECT_YOUR_ACCOUNT_NUMBER = "SELECT_YOUR_ACCOUNT_NUMBER";
        public const string UNABLE_TO_INSTALL_TEMP_FILES = "UNABLE_TO_INSTALL_TEMP_FILES";
        public const string NONE_SELECTED = "NONE_SELECTED";
        /// <summary>
        /// From here most values are camelCase strings unlike the constant names; for example,
        /// OPTION_UNINSTALL is looked up as "optionUninstall". Each locale table lists its text
        /// under that value.
        /// </summary>
        public const string OPTION_UNINSTALL = "optionUninstall";
        public const string OPTION_MANUAL_SETUP = "optionManualSetup";
        public const string OPTION_AUTO_SETUP = "optionAutomatedSetup";
        public const string OPTION_AUTO_DESCRIPTION = "labelAutomatedDescription";
        public const string OPTION_MANUAL_DESCRIPTION = "labelManualDescription";
        public const string OPTION_UNINSTALL_DESCRIPTION = "labelUninstallDescription";
        public const string OPTION_MANUAL_MOREINFORMATION = "linkLabelManualMoreInfo";
        public const string BUTTON_CONTINUE = "continueAction";
        /// <summary>
        /// The text under this key is a help web address rather than prose, and each locale table
        /// gives its own address.
        /// </summary>
        public const string FAQ_MANUAL_INSTALL_URL = "fAQManualInstallUrl";
        /// <summary>
        /// These two keys are themselves English phrases. The en-gb and en-us entries map each to
        /// its own value, while the other locales translate them.
        /// </summary>
        public const string REGION_SERVER = "Microsoft Exchange Server";
        public const string REGION_URL = "Exchange URL";

        /// <summary>
        /// The outer key is a locale constant, the inner key a text key, and the value the display
        /// text. The collection initializers call Dictionary.Add, so two entries in one locale with
        /// equal key strings would throw ArgumentException when a LanguageMapper is constructed.
        /// Two constants given the same value would cause this. All five locale tables hold the
        /// same set of keys, so a key present for one locale is found for the others.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> mapping = new Dictionary<string, Dictionary<string, string>>()
        {
            {
            localeEN, new Dictionary<string, string>() {
                {"ERROR", "Error"},
                {"chooseLanguageGroup", "Select your language"},
                {emailGroup, "Please enter your e-mail address associated with the Exchange account"},
                {OUTLOOK_NOT_FOUND_TITLE, "Microsoft Outlook Not Found"},
                {OUTLOOK_NOT_FOUND_TEXT, "Please install Microsoft Outlook 2007 SP3, 2010 or 2013. Then run Outlook Configurator to complete the setup."},
                {OUTLOOK_PROFILE_CONFIGURATION_TITLE, "Configure Outlook"},
                {OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT, "The Microsoft Outlook Configuration process has failed, please manually configure Microsoft Outlook or contact support."},
                {OUTLOOK_CURRENTLY_RUNNING_TEXT, "Microsoft Outlook is currently running, please shutdown and start the configuration again."},
                {INSTALL_SUCCESS, "Microsoft Outlook has been successfully configured for domain {0}."},
                {UNINSTALL_SUCCESS, "Microsoft Outlook settings for domain {0} have been removed."},
                {CONFIGURATOR_VERSION, "Outlook Configurator version number {0}."},
                {ABOUT_CONFIGURATOR, "About Outlook Configurator"},
                {FILE, "&File"},
                {HELP, "&Help"},
                {ABOUT, "&About"},
                {EXIT, "E&xit"},
                {SELECT_YOUR_ACCOUNT_NUMBER,"If you are a customer upgrading from a previous version of Outlook, please select your account number"},
                {UNABLE_TO_INSTALL_TEMP_FILES, "Unable to install necessary files into temporary folder"},
                {NONE_SELECTED, "None selected"},
                {INFORMATION, "Information"},
                {OPTION_UNINSTALL, "Uninstall"},
                {OPTION_MANUAL_SETUP, "Manual Setup"},
                {OPTION_AUTO_SETUP, "Automated Setup (recommended)"},
                {OPTION_AUTO_DESCRIPTION, "Set up your mailbox as fast as possible with a new Outlook Profile."},
                {OPTION_MANUAL_DESCRIPTION, "Configure your system so that you can manually add your mailbox via Outlook later."},
                {OPTION_UNINSTALL_DESCRIPTION, "Remove previous configuration."},
                {OPTION_MANUAL_MOREINFORMATION, "More Information"},
                {BUTTON_CONTINUE, "&Continue"},
                {configureGroup, "Select your configuration mode"},
                {FAQ_MANUAL_INSTALL_URL,"https://www.mailhost-uk.example/help/index.php?id=2375"},
                {REGION_SERVER, "Microsoft Exchange Server"},
                {REGION_URL, "Exchange URL"}
            }
        },
        {
            localeUS, new Dictionary<string, string>() {
                {"ERROR", "Error"},
                {"chooseLanguageGroup", "Select your language"},
                {emailGroup, "Please enter your e-mail address associated with the Exchange account"},
                {OUTLOOK_NOT_FOUND_TITLE, "Microsoft Outlook Not Found"},
                {OUTLOOK_NOT_FOUND_TEXT, "Please install Microsoft Outlook 2007 SP3, 2010 or 2013. Then run Outlook Configurator to complete the setup."},
                {OUTLOOK_PROFILE_CONFIGURATION_TITLE, "Configure Outlook"},
                {OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT, "The Microsoft Outlook Configuration process has failed, please manually configure Microsoft Outlook or contact support."},
                {OUTLOOK_CURRENTLY_RUNNING_TEXT, "Microsoft Outlook is currently running, please shutdown and start the configuration again."},
                {INSTALL_SUCCESS, "Microsoft Outlook has been successfully configured for domain {0}."},
                {UNINSTALL_SUCCESS, "Microsoft Outlook settings for domain {0} have been removed."},
                {CONFIGURATOR_VERSION, "Outlook Configurator version number {0}."},
                {ABOUT_CONFIGURATOR, "About Outlook Configurator"},
                {FILE, "&File"},
                {HELP, "&Help"},
                {ABOUT, "&About"},
                {EXIT, "E&xit"},
                {SELECT_YOUR_ACCOUNT_NUMBER,"If you are a customer upgrading from a previous version of Outlook, please select your account number"},
                {UNABLE_TO_INSTALL_TEMP_FILES, "Unable to install necessary files into temporary folder"},
                {NONE_SELECTED, "None selected"},
                {INFORMATION, "Information"},
                {OPTION_UNINSTALL, "Uninstall"},
                {OPTION_MANUAL_SETUP, "Manual Setup"},
                {OPTION_AUTO_SETUP, "Automated Setup (recommended)"},
                {OPTION_AUTO_DESCRIPTION, "Set up your mailbox as fast as possible with a new Outlook Profile."},
                {OPTION_MANUAL_DESCRIPTION, "Configure your system so that you can manually add your mailbox via Outlook later."},
                {OPTION_UNINSTALL_DESCRIPTION, "Remove previous configuration."},
                {OPTION_MANUAL_MOREINFORMATION, "More Information"},
                {BUTTON_CONTINUE, "&Continue"},
                {configureGroup, "Select your configuration mode"},
                {FAQ_MANUAL_INSTALL_URL,"https://www.mailhost.example/help/index.php?id=2375"},
                {REGION_SERVER, "Microsoft Exchange Server"},
                {REGION_URL, "Exchange URL"}
            }
        },
        {
            localeDE, new Dictionary<string, string>() {
                {"ERROR", "Fehler"},
                {chooseLanguageGroup, "Wählen Sie Ihre Sprache"},
                {emailGroup, "Geben Sie bitte die mit diesem Konto verknüpfte E-Mail-Adresse ein"},
                {OUTLOOK_NOT_FOUND_TITLE, "Microsoft Outlook nicht gefunden"},
                {OUTLOOK_NOT_FOUND_TEXT, "Bitte installieren Sie Microsoft Outlook 2013. Starten Sie dann den Outlook-Konfigurator, um das Setup abzuschließen."},
                {OUTLOOK_PROFILE_CONFIGURATION_TITLE, "Outlook konfigurieren"},
                {OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT, "Microsoft Outlook konnte nicht konfiguriert werden."},
                {OUTLOOK_CURRENTLY_RUNNING_TEXT, "Es wurde festgestellt dass Outlook bereits gestartet ist, bitte beenden Sie dieses und starten die Konfiguration erneut."},
                {INSTALL_SUCCESS, "Microsoft Outlook wurde erfolgreich für Domain {0} konfiguriert."},
                {UNINSTALL_SUCCESS, "Microsoft Outlook-Einstellungen für Domain {0} wurden entfernt."},
                {CONFIGURATOR_VERSION, "Outlook-Konfigurator Version {0}."},
                {ABOUT_CONFIGURATOR, "Über Outlook-Konfigurator"},
                {FILE, "&Datei"},
                {HELP, "&Hilfe"},
                {ABOUT, "&Über"},
                {EXIT, "&Beenden"},
                {SELECT_YOUR_ACCOUNT_NUMBER,"Sie sind bereits Kunde und verwenden eine ältere Outlook Version? Bitte wählen Sie einen Benutzer: "},
                {UNABLE_TO_INSTALL_TEMP_FILES, "Dateien konnten nicht in das temporäre Verzeichnis installiert werden."},
                {NONE_SELECTED, "Benutzer wählen"},
                {INFORMATION, "Information"},
                {OPTION_UNINSTALL, "Entfernen"},
                {OPTION_MANUAL_SETUP, "Manuelle Konfiguration"},
                {OPTION_AUTO_SETUP, "Automatische Konfiguration (empfohlen)"},
                {OPTION_AUTO_DESCRIPTION, "Richten Sie Ihr Postfach schnell und einfach mit einem neuen Outlook-Profil ein."},
                {OPTION_MANUAL_DESCRIPTION, "Konfigurieren Sie Ihr System, um Ihr Postfach zu einem späteren Zeitpunkt manuell über Outlook hinzuzufügen."},
                {OPTION_UNINSTALL_DESCRIPTION, "Vorherige Konfiguration entfernen."},
                {OPTION_MANUAL_MOREINFORMATION, "Weitere Informationen"},
                {BUTTON_CONTINUE, "&Weiter"},
                {configureGroup, "Wählen Sie einen Konfigurationsmodus:"},
                {FAQ_MANUAL_INSTALL_URL,"https://www.mailhost-de.example/hilfe/index.php?id=2375"},
                {REGION_SERVER, "Microsoft Exchange-Server"},
                {REGION_URL, "Exchange-URL"}
            }
        },
        {
            localeES, new Dictionary<string, string>() {
                {"ERROR", "Error"},
                {chooseLanguageGroup, "Por favor seleccione su idioma"},
                {emailGroup, "Introduzca su dirección de correo electrónico"},
                {OUTLOOK_NOT_FOUND_TITLE, "Microsoft Outlook no encontrada"},
                {OUTLOOK_NOT_FOUND_TEXT, "Por favor, instalar Microsoft Outlook 2013 primero con el fin de utilizar el configurador"},
                {OUTLOOK_PROFILE_CONFIGURATION_TITLE, "Configurar Outlook"},
                {OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT, "Error al crear la configuración de Microsoft Outlook."},
                {OUTLOOK_CURRENTLY_RUNNING_TEXT, "Microsoft Outlook ya se ha iniciado. Por favor, ciérrelo y empiece con la configuración de nuevo."},
                {INSTALL_SUCCESS, "Configuración de Microsoft Outlook para el dominio {0} se ha configurado"},
                {UNINSTALL_SUCCESS, "Configuración de Microsoft Outlook para el dominio {0} ha sido eliminado"},
                {CONFIGURATOR_VERSION, "Configurador de Outlook versión número {0}."},
                {ABOUT_CONFIGURATOR, "Configurador Acerca de Outlook "},
                {FILE,"&Archivo"},
                {HELP, "&Ayuda"},
                {ABOUT, "&Acerca"},
                {EXIT, "&Salir"},
                {SELECT_YOUR_ACCOUNT_NUMBER,"Por favor, si está actualizando desde una version anterior de Outlook, seleccione su nombre de usuario:"},
                {UNABLE_TO_INSTALL_TEMP_FILES, "No se han podido instalar los archivos necesarios en la carpeta temporal."},
                {NONE_SELECTED, "Seleccione usuario"},
                {INFORMATION, "Information"},
                {OPTION_UNINSTALL, "Desinstalar"},
                {OPTION_MANUAL_SETUP, "Configuración manual"},
                {OPTION_AUTO_SETUP, "Configuración automática (recomendado)"},
                {OPTION_AUTO_DESCRIPTION, "Configure su buzón de correo rápida y fácilmente con un nuevo perfil de Outlook."},
                {OPTION_MANUAL_DESCRIPTION, "Configure su sistema para más adelante poder añadir su buzón de correo manualmente."},
                {OPTION_UNINSTALL_DESCRIPTION, "Borrar configuración anterior."},
                {OPTION_MANUAL_MOREINFORMATION, "Más información"},
                {BUTTON_CONTINUE, "&Siguiente"},
                {configureGroup, "Seleccione un modo de configuración"},
                {FAQ_MANUAL_INSTALL_URL,"https://www.mailhost-es.example/ayuda/index.php?id=2375"},
                {REGION_SERVER, "Servidor Microsoft Exchange"},
                {REGION_URL, "URL Exchange"}
            }
        },
        {
            localeFR, new Dictionary<string, string>() {
                {"ERROR", "Erreur"},
                {chooseLanguageGroup, "Choisissez votre langue"},
                {emailGroup, "Veuillez entrer votre adresse e-mail liée à ce compte"},
                {OUTLOOK_NOT_FOUND_TITLE, "Microsoft Outlook Introuvable"},
                {OUTLOOK_NOT_FOUND_TEXT, "S'il vous plaît installer Microsoft Outlook 2013 d'abord afin d'utiliser le configurateur"},
                {OUTLOOK_PROFILE_CONFIGURATION_TITLE, "Configurer Outlook"},
                {OUTLOOK_PROFILE_CONFIGURATION_FAIL_TEXT, "Erreur lors de la configuration de Microsoft Outlook."},
                {OUTLOOK_CURRENTLY_RUNNING_TEXT, "Microsoft Outlook est déjà ouvert. Veuillez fermer le programme et relancer la configuration."},
                {INSTALL_SUCCESS, "Les paramètres de Microsoft Outlook pour le domaine {0} ont été configurés"},
                {UNINSTALL_SUCCESS, "Les paramètres de Microsoft Outlook pour le domaine {0} ont été supprimé"},
                {CONFIGURATOR_VERSION, "Configurateur Outlook {0}."},
                {ABOUT_CONFIGURATOR, "À propos du Configurateur Outlook"},
                {FILE, "&Fichier"},
                {HELP, "&Aide"},
                {ABOUT, "&À propos"},
                {EXIT, "E&xit"},
                {SELECT_YOUR_ACCOUNT_NUMBER, "Si vous êtes client et effectuez la mise à niveau depuis une version précédente, veuillez sélectionnez votre nom d’utilisateur ci-dessous. "},
                {UNABLE_TO_INSTALL_TEMP_FILES, "Impossible d’installer les fichiers requis dans le dossier temporaire"},
                {NONE_SELECTED, "Sélectionnez…"},
                {INFORMATION, "Information"},
                {OPTION_UNINSTALL, "Désinstaller"},
                {OPTION_MANUAL_SETUP, "Configuration manuelle"},
                {OPTION_AUTO_SETUP, "Configuration automatique (recommandée)"},
                {OPTION_AUTO_DESCRIPTION, "Configurez votre boîte de réception rapidement et simplement avec un nouveau profil Outlook."},
                {OPTION_MANUAL_DESCRIPTION, "Configurez votre système pour ajouter ultérieurement votre boîte de réception manuellement avec Outlook."},
                {OPTION_UNINSTALL_DESCRIPTION, "Supprimer la configuration précédente."},
                {OPTION_MANUAL_MOREINFORMATION, "Information"},
                {BUTTON_CONTINUE, "&Suivant"},
                {configureGroup, "Sélectionnez un mode de configuration"},
                {FAQ_MANUAL_INSTALL_URL, "https://www.mailhost-fr.example/assistance/index.php?id=2375"},
                {REGION_SERVER, "Serveur Microsoft Exchange"},
                {REGION_URL, "URL Exchange"}
            }
        }};

        /// <summary>
        /// Turns a caller's language string into one of the outer table's keys. The input is
        /// lower-cased with the current culture and returned if the table has it; otherwise en-gb
        /// is returned. For example, "FR" becomes "fr" and is kept, while "it" or "en" is not a key
        /// and yields "en-gb". The argument must not be null, because ToLower is called on it
        /// directly.
        /// </summary>
        public string SelectLocaleConstantFromLanguageOrDefault(string language)
        {
            // Lower-casing first lets "DE" or "En-US" match the lower-case locale constants. Only
            // the parameter is reassigned, so the caller's own variable keeps its value.
            language = language.ToLower();

            // The dictionary comparison is exact and case-sensitive on the lower-cased value, with
            // no prefix matching, so "fr-fr" does not reach "fr".
            if (mapping.ContainsKey(language) == false)
            {
                // en-gb is the fallback, which is why it must stay in the table for Get to return
                // text for unknown languages.
                language = localeEN;
            }
            return language;
        }

        /// <summary>
        /// Returns the display text for controlName in the locale chosen from language. Example:
        /// Get("DE", FILE) selects "de" and returns "&amp;Datei". Get("pt", ERROR) falls back to
        /// en-gb and returns "Error".
        /// </summary>
        public string Get(string language, string controlName)
        {
            var locale = SelectLocaleConstantFromLanguageOrDefault(language);          
            // With the built-in table the locale check always passes, because the chosen locale is
            // an existing key or en-gb. It only matters if mapping has been changed so that locale
            // is gone. Both checks must pass before the indexer runs, or it would throw
            // KeyNotFoundException.
            if (mapping.ContainsKey(locale) == true
                && mapping[locale].ContainsKey(controlName))
            {
                return mapping[locale][controlName];
            }
            // An absent key yields an empty string rather than an exception, so a missing
            // translation shows as blank text instead of failing.
            return String.Empty;
        }
    }
}
