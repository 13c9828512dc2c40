/*
 * Chooses a regional lookup page (EU when the given URL ends in "eu", otherwise US), downloads it,
 * and returns the text between the first "<p>" and the first "</p>" as the server name. A failed
 * request or download is logged, and the method then returns an empty string instead of throwing,
 * so callers must handle an empty result.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    ///     Helper for all the functions on DCUTL web hosting site.
    /// </summary>
    public class WebHelper
    {
        /// <summary>
        ///     Gets the requested server.
        /// </summary>
        /// <param name="regionalUrl">regional URL fetched from website.</param>
        /// <returns>Returns WSID as a string</returns>
        public string GetRequestedServer(string regionalUrl)
        {
            // Exact markers around the server name in the page body. Whitespace inside them is
            // kept and not trimmed.
            string startingkeyword = "<p>";
            string lastkeyword = "</p>";

            string wsid = string.Empty;
            HttpWebResponse wbResponse = null;
            try
            {
                StringBuilder responseString = new StringBuilder();

                // A plain GET request to one of the two fixed lookup pages, using default request
                // settings.
                HttpWebRequest wbRequest = (HttpWebRequest)WebRequest.Create(this.ReturnRegionalServerForLookup(regionalUrl));
                wbResponse = (HttpWebResponse)wbRequest.GetResponse();
                // Reads 8 KB at a time until Read returns 0, which marks the end of the stream.
                byte[] byteBuffer = new byte[8192];
                Stream respStream = wbResponse.GetResponseStream();
                int returnValue;
                do
                {
                    returnValue = respStream.Read(byteBuffer, 0, byteBuffer.Length);
                    if (returnValue != 0)
                    {
                        // Each chunk is decoded as ASCII, so any byte above 127 becomes '?'.
                        responseString.Append(Encoding.ASCII.GetString(byteBuffer, 0, returnValue));
                    }
                }
                while (returnValue > 0);

                wsid = responseString.ToString();
                // Example: "<html><p>srv01</p></html>" has "<p>" at 6, so the start is 9. "</p>"
                // is at 14, so the length is 14-9=5, giving "srv01".
                wsid = wsid.Substring(wsid.IndexOf(startingkeyword) + startingkeyword.Length, wsid.IndexOf(lastkeyword) - (wsid.IndexOf(startingkeyword) + startingkeyword.Length));
            }
            catch (Exception)
            {
                Logger.Log("Failed to get the server name");
            }
            finally
            {
                wbResponse?.Close();
            }

            return wsid;
        }

        /// <summary>
        /// Gets the regional URLs for serverlookup. 
        /// </summary>
        /// <param name="regionalUrl">Scp-Url field from Autoconfiguration HTTP response</param>
        /// <returns>Regional URL for serverlookup</returns>
        private string ReturnRegionalServerForLookup(string regionalUrl)
        {
            const string urlEU = "https://exchange-eu.example/server.html";
            const string urlUSA = "https://exchange-us.example/server.html";

            // A null or empty value, or any value not ending in "eu", selects the US page.
            if (!string.IsNullOrEmpty(regionalUrl) && regionalUrl.EndsWith("eu"))
            {
                return urlEU;
            }
            else
            {
                return urlUSA;
            }
        }
    }
}
