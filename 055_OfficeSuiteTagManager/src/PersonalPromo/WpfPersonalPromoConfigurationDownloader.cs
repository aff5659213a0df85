/*
 * Follows the same flow as the PDF Extra promo downloader but requests the WPF personal promo
 * configuration: it makes a fresh TagManagerApi per call, passes the container ID through
 * unchecked and parses the JSON result with JsonConfigToPersonalPromoConfigurationConverter.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PersonalPromo
{
    public class WpfPersonalPromoConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public WpfPersonalPromoConfigurationDownloader(string tagManagerUrl)
        {
            // Null is refused up front with an ArgumentNullException.
            this.tagManagerUrl = tagManagerUrl ?? throw new ArgumentNullException(nameof(tagManagerUrl));
        }

        public async Task<PersonalPromoConfiguration> DownloadAsync(string containerId)
        {
            var api = new TagManagerApi(tagManagerUrl);
            var personalPromoJsonConfig = await api.GetWpfPersonalPromoConfiguration(containerId);

            JsonConfigToPersonalPromoConfigurationConverter converter = new();
            var personalPromoConfiguration = converter.Convert(personalPromoJsonConfig);

            return personalPromoConfiguration;
        }
    }
}
