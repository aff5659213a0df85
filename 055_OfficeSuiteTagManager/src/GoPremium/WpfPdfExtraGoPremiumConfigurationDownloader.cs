/*
 * Downloads the WPF PDF Extra Go Premium JSON settings from the stored tag manager URL. It maps
 * them through the shared converter into a GoPremiumConfiguration.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GoPremium
{
    public class WpfPdfExtraGoPremiumConfigurationDownloader
    {
        private string tagManagerUrl;

        public WpfPdfExtraGoPremiumConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<GoPremiumConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            // If this fetch fails, awaiting it rethrows the error, so the returned task faults and
            // the converter never runs.
            var jsonConfig = await api.GetWpfPdfExtraGoPremiumConfiguration();

            var converter = new JsonConfigToGoPremiumConfigurationConverter();
            var config = converter.Convert(jsonConfig);

            return config;
        }
    }
}
