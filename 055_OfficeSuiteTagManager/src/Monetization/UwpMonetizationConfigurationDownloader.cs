/*
 * Fetches the UWP monetization settings and returns them as a MonetizationConfiguration. The URL
 * given to the constructor is kept, and each DownloadAsync call builds a new TagManagerApi from
 * it, awaits the JSON model and passes it through JsonConfigToMonetizationConfigurationConverter.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using OfficeSuite.TagManager;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Monetization
{
    public class UwpMonetizationConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public UwpMonetizationConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<MonetizationConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(this.tagManagerUrl);
            var monetizationJsonConfig = await api.GetUwpMonetiozationConfiguration();
            JsonConfigToMonetizationConfigurationConverter converter = new();

            return converter.Convert(monetizationJsonConfig);

        }
    }
}
