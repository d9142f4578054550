/*
 * Reads the store id and the comma-separated language list from a configuration's appSettings, and
 * serves them through both the channel and the language interfaces.
 */
using System.Collections.Generic;
using System.Configuration;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Settings;

namespace Prinerio.Storefront.Connector.Example
{
    /// <summary>The channel's store id and languages, from the configuration's appSettings.</summary>
    public class AppSettings : IChannelConfiguration, ILanguageInformation
    {
        public AppSettings(System.Configuration.Configuration configuration)
        {
            var settings = configuration.AppSettings.Settings;
            StoreId = settings["StoreId"].Value;
            // Split keeps any spaces, so "en-us, da" yields "en-us" and " da" with a leading
            // space.
            Languages = settings["Languages"].Value.Split(',');
        }

        public string StoreId { get; }

        public IReadOnlyCollection<string> Languages { get; }
    }
}
