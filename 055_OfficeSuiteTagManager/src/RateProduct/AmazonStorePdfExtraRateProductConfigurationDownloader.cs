/*
 * Fetches the rate product settings for the Amazon store PDF Extra app: each DownloadAsync builds
 * a TagManagerApi from the URL kept since construction and turns the returned JSON model into a
 * RateProductConfiguration with its Convert method.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class AmazonStorePdfExtraRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public AmazonStorePdfExtraRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<RateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            var rateProductJsonConfig = await api.GetAmazonStorePdfExtraRateProductConfiguration();
            return rateProductJsonConfig.Convert();
        }
    }
}
