/*
 * Fetches the general UWP rate-dialog settings from the tag manager URL given at construction and
 * turns the JSON result into a UwpRateProductConfiguration. Each DownloadAsync call creates its
 * own TagManagerApi.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class UwpRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public UwpRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<UwpRateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);

            var jsonConfig = await api.GetUwpRateProductConfiguration();
            var config = jsonConfig.Convert();
            return config;
        }
    }
}
