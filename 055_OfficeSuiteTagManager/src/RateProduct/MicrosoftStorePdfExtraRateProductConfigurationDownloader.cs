/*
 * Downloads the Microsoft Store PDF Extra rate product settings by building a TagManagerApi from
 * the stored URL on each call, awaiting the JSON model and returning its Convert result; failures
 * from the call are not caught here.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class MicrosoftStorePdfExtraRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public MicrosoftStorePdfExtraRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<RateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            var rateProductJsonConfig = await api.GetMicrosoftStorePdfExtraRateProductConfiguration();
            return rateProductJsonConfig.Convert();
        }
    }
}
