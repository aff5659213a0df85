/*
 * Downloads upgrade URLs for the tag manager endpoint stored at construction. Each call creates a
 * new TagManagerApi, awaits the JSON model and converts it into URLsConfiguration. Failures from
 * either step reach the caller.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.URLs
{
    public class URLsConfigurationDownloader
    {
        private string tagManagerUrl;

        public URLsConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<URLsConfiguration> DownloadAsync()
        {
            TagManagerApi api = new TagManagerApi(tagManagerUrl);
            URLsJsonConfig jsonConfig = await api.GetURLsConfiguration();
            JsonConfigToURLsConfigurationConverter converter = new JsonConfigToURLsConfigurationConverter();
            URLsConfiguration adsConfig = converter.Convert(jsonConfig);
            return adsConfig;
        }
    }
}
