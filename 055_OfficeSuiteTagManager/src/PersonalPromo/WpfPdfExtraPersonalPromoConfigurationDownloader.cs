/*
 * Fetches the WPF PDF Extra personal promo settings for a given container ID and returns them
 * converted to a PersonalPromoConfiguration. Each DownloadAsync call builds a new TagManagerApi
 * from the stored URL.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using OfficeSuite.TagManager.PersonalPromo;

namespace OfficeSuite.TagManager.PersonalPromo
{
    public class WpfPdfExtraPersonalPromoConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public WpfPdfExtraPersonalPromoConfigurationDownloader(string tagManagerUrl)
        {
            // A null URL is rejected here, so the error shows at construction instead of at the
            // first download.
            this.tagManagerUrl = tagManagerUrl ?? throw new ArgumentNullException(nameof(tagManagerUrl));
        }

        public async Task<PersonalPromoConfiguration> DownloadAsync(string containerId)
        {
            var api = new TagManagerApi(tagManagerUrl);
            var personalPromoJsonConfig = await api.GetWpfPdfPersonalPromoDaysConfiguration(containerId);

            JsonConfigToPersonalPromoConfigurationConverter converter = new();
            var personalPromoConfiguration = converter.Convert(personalPromoJsonConfig);

            return personalPromoConfiguration;
        }
    }
}
