/*
 * Works like its PDF Extra counterpart but asks the API for the general Amazon store rate product
 * settings; the URL is stored unchecked, and a new TagManagerApi is made for every download.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class AmazonStoreRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public AmazonStoreRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<RateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            var rateProductJsonConfig = await api.GetAmazonStoreRateProductConfiguration();
            return rateProductJsonConfig.Convert();
        }
    }
}
