/*
 * Fetches the UWP PDF Extra Go Premium JSON settings from the stored tag manager URL. The shared
 * converter then maps them to a GoPremiumConfiguration.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GoPremium
{
    public class UwpPdfExtraGoPremiumConfigurationDownloader
    {
        private string tagManagerUrl;

        public UwpPdfExtraGoPremiumConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<GoPremiumConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            // If this fetch fails, awaiting it rethrows the error, and the returned task faults
            // before any conversion happens.
            var jsonConfig = await api.GetUwpPdfExtraGoPremiumConfiguration();

            var converter = new JsonConfigToGoPremiumConfigurationConverter();
            var config = converter.Convert(jsonConfig);

            return config;
        }
    }
}
