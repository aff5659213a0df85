/*
 * Fetches the PDF Extra rate-dialog settings from the tag manager URL given at construction and
 * turns the JSON result into a UwpRateProductConfiguration. Each DownloadAsync call builds a fresh
 * TagManagerApi, so no connection state is kept between calls.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class UwpPdfExtraRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public UwpPdfExtraRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<UwpRateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);

            var jsonConfig = await api.GetUwpPdfExtraRateProductConfiguration();
            var config = jsonConfig.Convert();
            return config;
        }
    }
}
