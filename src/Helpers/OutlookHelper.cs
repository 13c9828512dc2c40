/*
 * Finds the mail client's AutoDiscover registry key under the current-user hive by probing version
 * numbers under a native and a Wow6432Node path. It then reads, writes and deletes per-domain
 * values there and toggles a profile-prompt option. CheckOutlookIsInstalledAndDetermineBitVersion
 * should run first, because it fills the three properties that the one-argument overloads, the
 * install methods and GetOutlookVersionName build on. VersionSupportsPRF runs it itself when the
 * version is unset. The two-argument overloads take an explicit key path instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;

namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    public class OutlookHelper
    {
        public string OutlookVersionRegistryString { get; set; }
        public string OutlookProfileRegistryString { get; set; }
        public string OutlookVersionNumber { get; set; }

        const string registryRoot = ("HKEY_CURRENT_USER\\");
        const string profilePromptRegistryString = ("Software\\Microsoft\\Exchange\\Client\\Options");
        const string profilePromptValueName = ("PickLogonProfile");
        /// <summary>
        /// Probed newest first, so when keys for several versions exist the highest wins. With both
        /// 16.0 and 14.0 present, detection settles on "16".
        /// </summary>
        string[] versions = { "16", "15", "14", "12" };

        /// <summary>
        /// Path templates keyed by bitness, with {0} replaced by a version number. The 32 entry
        /// goes through Wow6432Node.
        /// </summary>
        Dictionary<int, string> mapping = new Dictionary<int, string>()
        {
            { 64, @"Software\Microsoft\Office\{0}.0\Outlook\AutoDiscover" }, { 32, @"Software\Wow6432Node\Microsoft\Office\{0}.0\Outlook\AutoDiscover" }
        };

        /// <summary>
        /// Keyed the same way as mapping; {0} takes an e-mail address. The version segment is fixed
        /// at 16.0, and only the bitness path follows detection.
        /// </summary>
        readonly Dictionary<int, string> Outlook16ProfileLocation = new Dictionary<int, string>()
        {
            { 64, @"Software\Microsoft\Office\16.0\Outlook\Profiles\{0}" }, { 32, @"Software\Wow6432Node\Microsoft\Office\16.0\Outlook\Profiles\{0}" }
        };

        readonly Dictionary<string, string> outlookVersions = new Dictionary<string, string> ()
        {
            {"9", "Office 2000"}, 
            {"10", "Office XP"}, 
            {"11", "Office 2003"}, 
            {"12", "Office 2007"}, 
            {"14", "Office 2010"},
            {"15", "Office 2013"},
            {"16", "Office 2016" }
        };
        
        /// <summary>
        /// Returns true at the first existing key and records its path, its version number and the
        /// matching profile template. If no key exists it returns false and leaves the properties
        /// unchanged. Example: the 64 template with "15" gives
        /// Software\Microsoft\Office\15.0\Outlook\AutoDiscover.
        /// </summary>
        public bool CheckOutlookIsInstalledAndDetermineBitVersion()
        {   
            foreach(var version in mapping)
            {
                foreach(var number in versions)
                {
                    string key = string.Format (version.Value, number);
                    if (CheckRegistryKeyExists(key))
                    {
                        OutlookVersionRegistryString = key;
                        OutlookVersionNumber = number;
                        OutlookProfileRegistryString = Outlook16ProfileLocation[version.Key];
                        return true;
                    }
                }
            }
            return false;
        }

        public bool VersionSupportsPRF()
        {
            if (string.IsNullOrEmpty(OutlookVersionNumber))
                CheckOutlookIsInstalledAndDetermineBitVersion();
            // "16" gives false and "15" gives true. If detection found nothing, the number stays
            // null, Convert.ToInt32 turns null into 0, and the result is true.
            return ((Convert.ToInt32(OutlookVersionNumber) <= 15));
        }

        /// <summary>
        /// Removes the domain from the first probed key holding a non-empty string under that name,
        /// resets the prompt option, then stops. If no key holds it, nothing changes.
        /// </summary>
        public void RemoveCurrentOutlookProfile(string domain)
        {
            foreach (var version in mapping)
            {
                foreach (var number in versions)
                {
                    string key = string.Format(version.Value, number);
                    if (CheckRegistryKeyExists(key) && CheckAutoDiscoveryForDomainIsInstalled(key, domain))
                    {
                        UninstallAutoDiscoveryForDomain(key, domain);
                        return;
                    }
                }
            }
        }

        public string GetOutlookVersionName()
        {
            return ("Installed Outlook version: " + outlookVersions[OutlookVersionNumber]);
        }

        public void InstallProfileForOutlook16(string emailAddress)
        {
            // OutlookProfileRegistryString must be set by detection first; otherwise string.Format
            // receives null and throws.
            string key = registryRoot + string.Format(OutlookProfileRegistryString, emailAddress);
            Registry.SetValue(key, string.Empty, string.Empty);
            Logger.Log("Set Registry value for Key : " + key);
        }

        public void SetPreferLocalXML()
        {
            string key = registryRoot + OutlookVersionRegistryString;
            Registry.SetValue(key, "PreferLocalXML", 1);
            Logger.Log("Set Registry value for Key : " + key + " Value Name: '" + "PreferLocalXML" + "' Value: " + 1.ToString());
        }

        public bool CheckAutoDiscoveryForDomainIsInstalled(string domain)
        {
            string key = registryRoot + OutlookVersionRegistryString;
            object result = Registry.GetValue(key, domain, string.Empty);
            // GetValue gives the empty default for a missing value and null for a missing key. A
            // non-string value also casts to null, so only a non-empty string counts as installed.
            bool retVal = !String.IsNullOrEmpty(result as string);
            Logger.Log("Check AutoDiscovery for Domain is installed for Key: " + registryRoot + OutlookVersionRegistryString + " Value Name: " + domain + " Value: " + string.Empty);
            return retVal;
        }

        public bool CheckAutoDiscoveryForDomainIsInstalled(string registryKeyPath, string domain)
        {
            string key = registryRoot + registryKeyPath;
            object result = Registry.GetValue(key, domain, string.Empty);
            bool retVal = !String.IsNullOrEmpty(result as string);
            Logger.Log("Check AutoDiscovery for Domain is installed for Key: " + key + " Value Name: " + domain + " Value: " + string.Empty);
            return retVal;
        }
        public void InstallAutoDiscoveryForDomain(string domain, string filePath)
        {
            string key = registryRoot + OutlookVersionRegistryString;
            Registry.SetValue(key, domain, filePath);
            Logger.Log("Set Registry value for Key : " + registryRoot + OutlookVersionRegistryString + " Value Name: " + domain + " Value: " + filePath);
            
            key = registryRoot + profilePromptRegistryString;
            // The prompt option is stored as the string "1"; the uninstall methods write "0".
            Registry.SetValue(key, profilePromptValueName, "1");
            Logger.Log("Set Registry value for Key : " + registryRoot + profilePromptRegistryString + " Value Name: " + profilePromptValueName + " Value: " + 1.ToString());
        }

        public void UninstallAutoDiscoveryForDomain(string domain)
        {
            // The path is relative to the current-user hive, so no root prefix is added. The key
            // and the value must both exist: OpenSubKey returns null for a missing key, and
            // DeleteValue throws for a missing value.
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(OutlookVersionRegistryString, true))
                registryKey.DeleteValue(domain);
            Logger.Log("Deleted Registry value for Key : " + OutlookVersionRegistryString + " and Domain: " + domain);
            string key = registryRoot + profilePromptRegistryString;
            Registry.SetValue(key, profilePromptValueName, "0");
            Logger.Log("Set Registry value for Key : " + registryRoot + profilePromptRegistryString + " Value Name: " + profilePromptValueName + " Value: " + 0.ToString() );
        }

        public void UninstallAutoDiscoveryForDomain(string registryKeyPath, string domain)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(registryKeyPath, true))
                registryKey.DeleteValue(domain);
            Logger.Log("Deleted Registry value for Key : " + registryKeyPath + " and Domain: " + domain);
            string key = registryRoot + profilePromptRegistryString;
            Registry.SetValue(key, profilePromptValueName, "0");
            Logger.Log("Set Registry value for Key : " + registryRoot + profilePromptRegistryString + " Value Name: " + profilePromptValueName + " Value: " + 0.ToString() );
        }

        public bool IsOutlookRunning()
        {
            bool retVal;
            try
            {
                // If the process list cannot be read, the InvalidOperationException is treated as
                // not running.
                retVal = (Process.GetProcessesByName("OUTLOOK").Length != 0);
            }
            catch (InvalidOperationException)
            {
                retVal = false;
            }
            Logger.Log("Is Outlook Running: " + retVal.ToString());
            return retVal;
        }

        bool CheckRegistryKeyExists(string key)
        {
            bool result;
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(key))
                result = (registryKey != null);
            Logger.Log("Check Registry Key " + key + ": " + result.ToString());
            return result;
        }
    }
}
