/*
 * Fetches the UWP Go Premium JSON settings from the tag manager URL given at construction. It
 * converts them into a GoPremiumConfiguration.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GoPremium
{
    public class UwpGoPremiumConfigurationDownloader
    {
        private string tagManagerUrl;

        public UwpGoPremiumConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<GoPremiumConfiguration> DownloadAsync()
        {
            // Each call builds a fresh API client from the stored URL, so no client state carries
            // over between downloads.
            var api = new TagManagerApi(tagManagerUrl);
            var jsonConfig = await api.GetUwpGoPremiumConfiguration();

            var converter = new JsonConfigToGoPremiumConfigurationConverter();
            var config = converter.Convert(jsonConfig);

            return config;
        }
    }
}
