/*
 * Writes, checks for and deletes a one-account autodiscover redirect XML file in the roaming
 * application-data folder. The file is named provider_redirect.xml by default, or given by the
 * caller. The path is fixed at construction, and every method reads it through GetFilePath.
 * Install fills the template's single {0} placeholder with a fixed redirect URL and writes the
 * result.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Helper class for handling commong manipulation of XML files that are required as part of the configurator.
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        ///     The file path of the xml file.
        /// </summary>
        private string filePath = "provider_redirect.xml";

        /// <summary>XML Content.</summary>
        private string xml = 
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006\"><Response xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a\"><Account><AccountType>email</AccountType><Action>redirectUrl</Action><RedirectUrl>{0}</RedirectUrl></Account></Response></Autodiscover>";

        /// <summary>Initializes a new instance of the <see cref="XmlHelper" /> class.</summary>
        /// <remarks>this filepath will be in the default filepath of the application.</remarks>
        public XmlHelper()
        {
            // Replaces the bare default name with its full path, so GetFilePath returns the full
            // path from here on.
            this.filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), this.filePath);
        }

        /// <summary>Initializes a new instance of the <see cref="XmlHelper" /> class.</summary>
        /// <param name="filePath">File path is where XML will be generated.</param>
        public XmlHelper(string filePath)
        {
            // If the given path is already rooted, Path.Combine returns it unchanged and the
            // application-data folder is ignored.
            this.filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), filePath);
        }

        /// <summary>Gets File Paths.</summary>
        /// <returns>File path as string.</returns>
        public string GetFilePath()
        {
            return this.filePath;
        }

        /// <summary>Install Autodiscover feature.</summary>
        public void Install()
        {
            // Stores the formatted text back into the field. The filled text has no placeholder
            // left, so calling Install again on the same instance writes the same content.
            this.xml = string.Format(xml, "https://exchange-eu.example/autodiscover/autodiscover.xml");
            // Overwrites any existing file. Encoding.UTF8 writes a byte-order mark first.
            File.WriteAllText(this.GetFilePath(), this.xml, Encoding.UTF8);
        }

        /// <summary>Uninstall Autodiscover feature.</summary>
        public void Uninstall()
        {
            // Does not throw when the file is already absent.
            File.Delete(this.GetFilePath());
        }

        /// <summary>Checks whether the file exists on the given path..</summary>
        /// <returns>Returns boolean value based upon result of the action.</returns>
        public bool CheckFileExists()
        {
            // False also when the path is invalid or the caller lacks permission to read it.
            return File.Exists(this.GetFilePath());
        }
    }
}
