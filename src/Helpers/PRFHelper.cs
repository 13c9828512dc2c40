/*
 * Fills a mail-profile template resource with the email address, region server and region URL,
 * plus an RPC proxy principal name chosen by region, then writes the result to a new .prf file in
 * the temp folder and returns its path. The three public properties must be set before
 * GeneratePrf, because each insert step throws ArgumentException when its value is null or empty.
 * The other public methods work on per-account files in the roaming application-data folder: a
 * "<account>.prf" file at its root, files named "<account>.*" in its Microsoft\Outlook subfolder,
 * and a list of account names built from the .prf files found there. The delete and lookup methods
 * log errors and do not rethrow them.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Class to handle PRF functions
    /// </summary>
    public class PRFHelper
    {
        /// <summary>
        /// Tokens are swapped with string.Replace, which is ordinal and case-sensitive and replaces
        /// every occurrence, so a token the template lacks leaves the text unchanged.
        /// </summary>
        private const string TOKEN_EMAIL_ADDRESS = "<USEREMAILADDRESS>";
        private const string TOKEN_REGION_SERVER= "<REGIONSERVER>";
        private const string TOKEN_REGION_URL = "<REGIONURL>";
        /// <summary>
        /// Only this token depends on the region: InsertRPCProxyPrincipalName replaces it with one
        /// of the two principal names below.
        /// </summary>
        private const string RPC_PROXY_PRINCIPAL_NAME = "<RPC_PROXY_PRINCIPAL_NAME>";
        private const string RPC_PROXY_PRINCIPAL_NAME_EU = "msstd:exchange-eu.example";
        private const string RPC_PROXY_PRINCIPAL_NAME_US = "msstd:exchange-us.example";

        /// <summary>
        /// Allows user of class to set the email address
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Allows user of the class to set the region server.
        /// </summary>
        public string RegionServer { get; set; }

        /// <summary>
        /// Allows user of the class to set the region URL.
        /// </summary>
        public string RegionURL { get; set; }

        /// <summary>
        /// Allows user of the class to get the base PRF template.
        /// </summary>
        private string PRFTemplate => Properties.Resources.OutlookPRF;

        /// <summary>
        /// Generates the PRF string and returns it with any provided fields inserted along with the path where the PRF is saved.
        /// </summary>
        internal string GeneratePrf()
        {
            // Each step takes the previous step's output, and the email check runs first, so a
            // missing email throws before the region values are looked at. No file is written
            // unless all four steps succeed.
            string myPRF = this.InsertEmailAddressField(this.PRFTemplate);            
            myPRF = this.InsertRegionServer(myPRF);
            myPRF = this.InsertRegionURL(myPRF);
            myPRF = this.InsertRPCProxyPrincipalName(myPRF);
            return this.SaveGeneratedFileToFileSystem(myPRF);
        }

        private string InsertRPCProxyPrincipalName(string template)
        {
            // Guards this step on its own, so it throws ArgumentException even when called without
            // InsertRegionURL having run first.
            if(string.IsNullOrEmpty(this.RegionURL))
            {
                throw new ArgumentException("Region URL must be provided before calling", nameof(this.RegionURL));
            }

            Logger.Log($"RegionURL : {this.RegionURL}");

            // The test is on the last two characters only: "mail.example.eu" takes the EU name,
            // while "mail.example.com" and any other ending take the US name.
            if (this.RegionURL.EndsWith("eu"))
            {
                return template.Replace(RPC_PROXY_PRINCIPAL_NAME, RPC_PROXY_PRINCIPAL_NAME_EU);
            }

            return template.Replace(RPC_PROXY_PRINCIPAL_NAME, RPC_PROXY_PRINCIPAL_NAME_US);
        }

        /// <summary>
        /// Takes the base PRF file template and replaces the email address token with the supplied field value in the PRF.
        /// </summary>
        /// <param name="template">The prf string in memory</param>
        private string InsertEmailAddressField(string template)
        {
            if (string.IsNullOrEmpty(this.EmailAddress))
            {
                throw new ArgumentException("Email Address must be provided before calling", nameof(this.EmailAddress));
            }

            return template.Replace(TOKEN_EMAIL_ADDRESS, this.EmailAddress);
        }

        /// <summary>
        /// Takes the base PRF file template and replaces the region server token with the supplied field value in the PRF.
        /// </summary>
        /// <param name="template">The prf string in memory</param>
        private string InsertRegionServer(string template)
        {
            if(string.IsNullOrEmpty(this.RegionServer))
            {
                throw new ArgumentException("Region Server must be provided before calling", nameof(this.RegionServer));
            }

            return template.Replace(TOKEN_REGION_SERVER, this.RegionServer);
        }

        /// <summary>
        /// Takes the base PRF file template and replaces the region url token with the supplied field value in the PRF.
        /// </summary>
        /// <param name="template">The prf string in memory</param>
        private string InsertRegionURL(string template)
        {
            if (string.IsNullOrEmpty(this.RegionURL))
            {
                throw new ArgumentException("Region URL must be provided before calling", nameof(this.RegionURL));
            }

            return template.Replace(TOKEN_REGION_URL, this.RegionURL);
        }

        /// <summary>
        /// Saves the contents to a temporary file on disk and returns its path.
        /// </summary>
        /// <param name="myPRF">The PRF content as a string</param>
        private string SaveGeneratedFileToFileSystem(string myPRF)
        {
            // A new GUID gives a fresh file name on every call, so earlier generated files are
            // never overwritten. This class never deletes them.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".prf");
            // Writes UTF-8 text without a byte-order mark.
            File.WriteAllText(path, myPRF);
            return path;
        }

        /// <summary>
        /// Checks if the old PRF file exists
        /// </summary>
        /// <param name="eAccountNumber">The account to check</param>
        /// <returns>True if the old prf file exists</returns>
        public bool CheckOldPRFFileExists(string eAccountNumber)
        {
            // Example: account "A123" maps to "A123.prf" directly in the roaming application-data
            // folder. Unlike the delete method, exceptions here are not caught.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), $"{eAccountNumber}.prf");
            return File.Exists(path);
        }

        /// <summary>
        /// Deletes the old PRF file
        /// </summary>
        /// <param name="eAccountNumber">The account to delete</param>
        public void DeleteOldPRFFile(string eAccountNumber)
        {
            try 
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), $"{eAccountNumber}.prf");
                // File.Delete does not throw when the file is missing. Other errors, such as
                // access denied, are logged and swallowed, so the caller cannot tell whether the
                // delete happened.
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Checks if the old Roaming Outlook exists
        /// </summary>
        /// <param name="eAccountNumberFile">The account to check</param>
        /// <returns>True if the old file exists</returns>
        public bool CheckOldRoamingOutlookFileExists(string eAccountNumberFile)
        {
            try
            {
                // Built by string concatenation, so this relies on the folder path having no
                // trailing separator.
                var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Outlook";
                Logger.Log($"Checking if any file exists for : {eAccountNumberFile} in folder : {path}");
                // The pattern matches the account name with any extension, for example "A123.abc"
                // and "A123.xyz". A missing folder throws, and that exception is caught below,
                // giving false.
                return Directory.GetFiles(path, $"{eAccountNumberFile}.*").Length != 0;
            }
            catch(Exception ex)
            {
                Logger.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the old Roaming Outlook file
        /// </summary>
        /// <param name="eAccountNumberFile">The account to delete</param>
        public void DeleteOldRoamingOutlookFile(string eAccountNumberFile)
        {
            try
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Outlook";
                Logger.Log($"Delete files for : {eAccountNumberFile} in folder : {path}");
                // GetFiles returns the full array before any deletion starts, so deleting inside
                // the loop is fine. The catch sits outside the loop, so the first failed delete
                // skips the remaining files.
                foreach (string fileName in Directory.GetFiles(path, $"{eAccountNumberFile}.*"))
                {
                    Logger.Log($"Deleting file: {fileName}");
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Returns a list of saved account ids, just used to prefill when the configurator is launched.        
        /// </summary>
        /// <returns>List of account names</returns>
        public List<string> FindSavedAccountNumbers()
        {
            // Returned even when the search fails, so callers always get a list, which may be
            // empty.
            List<string> prefillAccounts = new List<string>();

            try
            {
                //We are searching for all PRFs saved in the roaming application folder
                foreach(string  myFile in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "*.prf" ) )
                {
                    // The +1 skips the separator after the folder path. Example: folder "C:\R"
                    // (length 4) and file "C:\R\A123.prf" give startIndex 5.
                    int startIndex = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Length + 1;
                    // The first dot after the folder ends the name. In "C:\R\A123.prf" the dot is
                    // at index 9, and in "C:\R\a.b.prf" it is at index 6.
                    int endIndex = myFile.IndexOf(".", startIndex);
                    // Takes endIndex - startIndex characters, giving "A123" (9-5=4) for the first
                    // example and "a" for "a.b.prf".
                    string prefillAccountNumber = myFile.Substring(startIndex, endIndex - startIndex);
                    prefillAccounts.Add(prefillAccountNumber);
                }
            }
            catch (Exception ex)
            {
                // If GetFiles itself fails, the returned list is empty.
                Logger.Log(ex);
            }

            return prefillAccounts;
        }
    }
}
