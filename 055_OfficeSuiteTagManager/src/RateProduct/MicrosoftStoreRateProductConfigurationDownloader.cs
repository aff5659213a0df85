/*
 * Downloads the general Microsoft Store rate product settings the same way: it makes a new
 * TagManagerApi from the stored URL on each call, then applies Convert to the returned JSON model.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RateProduct
{
    public class MicrosoftStoreRateProductConfigurationDownloader
    {
        private string tagManagerUrl;

        public MicrosoftStoreRateProductConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<RateProductConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(tagManagerUrl);
            var rateProductJsonConfig = await api.GetMicrosoftStoreRateProductConfiguration();
            return rateProductJsonConfig.Convert();
        }
    }
}
