/*
 * Downloads the WPF Go Premium JSON settings from the tag manager URL passed to the constructor.
 * It converts them into a GoPremiumConfiguration.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GoPremium
{
    public class WpfGoPremiumConfigurationDownloader
    {
        private string tagManagerUrl;

        public WpfGoPremiumConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<GoPremiumConfiguration> DownloadAsync()
        {
            // Each call builds a new API client from the stored URL. No client is cached between
            // downloads.
            var api = new TagManagerApi(tagManagerUrl);
            var jsonConfig = await api.GetWpfGoPremiumConfiguration();

            var converter = new JsonConfigToGoPremiumConfigurationConverter();
            var config = converter.Convert(jsonConfig);

            return config;
        }
    }
}
