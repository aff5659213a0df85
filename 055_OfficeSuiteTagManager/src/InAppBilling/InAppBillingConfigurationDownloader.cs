/*
 * Two downloaders fetch in-app billing settings from a tag manager endpoint. Each call creates a
 * TagManagerApi for the stored URL, awaits the JSON model and converts it with
 * JsonConfigToInAppBillingConfigurationConverter. Nothing is cached, so each call makes a fresh
 * request. Exceptions from the request or the conversion reach the caller.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.InAppBilling
{
    public class WpfInAppBillingConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public WpfInAppBillingConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<InAppBillingConfiguration> DownloadAsync()
        {
            // A new API object is built on every call, so each call uses the URL given to the
            // constructor.
            TagManagerApi api = new TagManagerApi(tagManagerUrl);
            InAppBillingJsonConfig jsonConfig = await api.GetWpfInAppBillingConfiguration();
            JsonConfigToInAppBillingConfigurationConverter converter = new JsonConfigToInAppBillingConfigurationConverter();
            InAppBillingConfiguration adsConfig = converter.Convert(jsonConfig);
            return adsConfig;
        }
    }

    public class WpfPdfExtraInAppBillingConfigurationDownloader
    {
        private readonly string tagManagerUrl;

        public WpfPdfExtraInAppBillingConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        /// <summary>
        /// Follows the same steps as WpfInAppBillingConfigurationDownloader.DownloadAsync and
        /// differs only in which API method it awaits.
        /// </summary>
        public async Task<InAppBillingConfiguration> DownloadAsync()
        {
            TagManagerApi api = new TagManagerApi(tagManagerUrl);
            InAppBillingJsonConfig jsonConfig = await api.GetWpfPdfExtraInAppBillingConfiguration();
            JsonConfigToInAppBillingConfigurationConverter converter = new JsonConfigToInAppBillingConfigurationConverter();
            InAppBillingConfiguration adsConfig = converter.Convert(jsonConfig);
            return adsConfig;
        }
    }
}
