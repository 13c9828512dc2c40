/*
 * Static, stateless helpers that build display text and make region-based choices. Two properties
 * format the executable's file version and a friendly OS name with its service pack. The region
 * helpers read the region URL's suffix: ".com" means the US side and ".eu" means the EU side. Any
 * other suffix matches neither, so it keeps the culture's default FAQ link and is reported as not
 * EU.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;

namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    /// <summary>
    /// Class to hold all methods or controls pertaining to interacting with the system
    /// </summary>
    public static class SystemHelper
    {
        /// <summary>
        /// Return configurator version with message
        /// </summary>
        public static string GetConfiguratorVersionMessage
        {
            get
            {
                // Reads the file-version resource of the running assembly's file on disk, not the
                // assembly version attribute.
                return $"Outlook Configurator version: {FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}";
            }
        }

        /// <summary>
        /// Gets current Operating System version and service packs installed
        //     4.0   Microsoft Windows 98
        //     4.0   Microsoft Windows 95
        //     6.3   Windows 8.1
        //     6.2   Windows 8
        //     6.1.1 Windows 7, Windows Server 2008 R2
        //     6.1   Windows 7
        //     6.1   Windows Server 2008 R2
        //     6.0   Windows Server 2008
        //     6.0   Windows Vista
        //     5.2   Windows XP 64-Bit Edition
        //     5.2   Windows Server 2003
        //     5.2   Windows Server 2003 R2
        //     5.1   Windows XP
        //     5.0   Windows 2000
        //     5.0   Windows Millennium Edition
        //     4.90  Windows Millennium Edition
        //     4.10  Windows 98 Second Edition
        // </summary>
        public static string GetOperatingSystemVersion
        {
            get
            {
                //OS detection
                string osVersion = string.Empty;
                // On .NET Framework, Windows 8.1 and later report version 6.2 unless the
                // application manifest declares support for them, so those systems fall into the
                // "Windows 8" branch.
                OperatingSystem osInfo = Environment.OSVersion;
                switch (osInfo.Platform)
                {
                    case PlatformID.Win32NT:
                        {
                            // Maps the NT major version. Majors not listed here, such as 10, leave
                            // osVersion empty, so the output reads "Operating System:  Service
                            // Pack: ...".
                            switch (osInfo.Version.Major)
                            {
                                case 3:
                                    osVersion = "Windows NT 3.51";
                                    break;
                                case 4:
                                    osVersion = "Windows NT 4.0";
                                    break;

                                case 5:
                                    // Minor 0 means 5.0; every other 5.x value, including 5.2, is
                                    // shown as "Windows XP".
                                    if (osInfo.Version.Minor == 0)
                                        osVersion = "Windows 2000";
                                    else
                                        osVersion = "Windows XP";
                                    break;

                                // 6.0 gives "Vista", 6.1 gives "Windows 7", and 6.2 or higher
                                // gives "Windows 8".
                                case 6:
                                    //Vista / Win7 has minor zero
                                    if (osInfo.Version.Minor == 0)
                                        osVersion = "Vista";
                                    else if (osInfo.Version.Minor == 1)
                                        osVersion = "Windows 7";
                                    else if (osInfo.Version.Minor >= 2)
                                        osVersion = "Windows 8";
                                    break;
                            }
                        }
                        break;

                    // The 9x family is told apart by the minor version alone: 0, 10 or 90.
                    case PlatformID.Win32Windows:
                        {
                            //Ignore service pack for Windows 9x.
                            switch (osInfo.Version.Minor)
                            {
                                case 0:
                                    osVersion = "Windows 95";
                                    break;
                                case 10:
                                    if (osInfo.Version.Build == 2222)
                                        osVersion = "Windows 98 Second Edition";
                                    else
                                        osVersion = "Windows 98";
                                    break;
                                case 90:
                                    osVersion = "Windows Me";
                                    break;
                            }
                        }
                        break;
                }

                // ServicePack is an empty string when none is installed, so the suffix is then
                // just "Service Pack: ".
                return $"Operating System: {osVersion} Service Pack: {osInfo.ServicePack}";
            }
        }

        /// <summary>
        /// Handles the languageMapper for the regional USA FAQ link.
        /// </summary>
        /// <param name="languageMapper"></param>
        /// <param name="currentCulture"></param>
        /// <param name="regionURL"></param>
        /// <returns>Returns the file path with the string</returns>
        public static string OverrideFAQLinkForRegionalUSASetting(LanguageMapper languageMapper, string currentCulture, string regionURL)
        {
            // Here is the initial URL found from the start up able
            string linkFAQManualInstall = languageMapper.Get(currentCulture, "fAQManualInstallUrl");

            // For the purposes of this override reformat the culture to lower case
            currentCulture = currentCulture.ToLower();

            // Here is the code to overide the above URL depending on regional URL 
            if (!string.IsNullOrWhiteSpace(regionURL) && regionURL.Length > 4)
            {
                // Only these two English cultures are overridden. Every other culture keeps the
                // link from its own language entry. A null culture would already have thrown in
                // the ToLower call above.
                if ((currentCulture == "en-gb") || (currentCulture == "en-us"))
                {
                    // The Length > 4 check keeps both Substring calls in range. Example:
                    // "mail.example.com" picks the en-us link and "mail.example.eu" picks the
                    // en-gb link. The comparison is case-sensitive, so ".COM" is not overridden.
                    if (regionURL.Substring(regionURL.Length - 4) == ".com")
                        linkFAQManualInstall = languageMapper.Get("en-us", "fAQManualInstallUrl");
                    else if (regionURL.Substring(regionURL.Length - 3) == ".eu")
                        linkFAQManualInstall = languageMapper.Get("en-gb", "fAQManualInstallUrl");
                }
            }

            // Without an override, this is the link for the caller's culture as looked up first.
            return linkFAQManualInstall;
        }

        /// <summary>
        /// Returns if Region URL is of EUROPEAN Region
        /// </summary>
        /// <param name="regionURL"></param>
        /// <returns></returns>
        public static bool IsRegionURLForEU (string regionURL) 
        {     
            // True only for a suffix of exactly ".eu" on a value longer than four characters. For
            // example, "host.example.eu" gives true, while "host.example.com", "host.example",
            // "x.eu" (length 4) and null all give false.
            if (!string.IsNullOrWhiteSpace(regionURL) && regionURL.Length > 4)
            {
                if (regionURL.Substring(regionURL.Length - 4) == ".com")
                    return false;
                else if (regionURL.Substring(regionURL.Length - 3) == ".eu")
                    return true;
            }
            return false;
        }
    }
}
