// *****************************Main Configuration File *****************************

// This configuration file has the main settings that are building 
// blocks to support multiple settings and localization

// If the domain is defined here this takes precedence over ui.xml file


internal static class MarketConfig
{
    /// <summary>
    /// The same URL appears as a literal in XmlHelper.Install, so changing it here does not change
    /// what Install writes.
    /// </summary>
    public const string Domain = "https://exchange-eu.example/autodiscover/autodiscover.xml";   /* This string is the key config variable for the autodiscover URL. */
    /// <summary>
    /// Host name only, with no scheme or path.
    /// </summary>
    public const string RegionURL = "exchange-eu.example";
    /// <summary>
    /// As a const, this value is compiled into every place that uses it.
    /// </summary>
    public const string RegionServer = "server-eu01.example";   // This string will have the value of service-id based on region url
}
