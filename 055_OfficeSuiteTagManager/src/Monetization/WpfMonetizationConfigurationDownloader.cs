/*
 * Follows the same path as the UWP downloader but asks for the WPF monetization configuration:
 * each DownloadAsync builds a TagManagerApi from the stored URL, awaits the JSON model and
 * converts it, and nothing here catches a failing call.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.Monetization
{
    public class WpfMonetizationConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public WpfMonetizationConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<MonetizationConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(this.tagManagerUrl);
            var monetizationJsonConfig = await api.GetWpfMonetiozationConfiguration();
            JsonConfigToMonetizationConfigurationConverter converter = new();

            return converter.Convert(monetizationJsonConfig);

        }
    }
}
