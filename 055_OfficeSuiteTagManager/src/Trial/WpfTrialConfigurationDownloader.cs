/*
 * Follows the same path as the PDF Extra trial downloader but for the WPF trial configuration; the
 * URL is stored without a null check, and a new TagManagerApi is made from it on every call.
 */
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.Trial
{
    public class WpfTrialConfigurationDownloader
    {
        private string tagManagerUrl;

        public WpfTrialConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<TrialConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(this.tagManagerUrl);
            var trialJsonConfig = await api.GetWpfTrialConfiguration();
            JsonConfigToTrialConfigConverter converter = new();
            var trialConfiguration = converter.Convert(trialJsonConfig);

            return trialConfiguration;
        }
    }
}
