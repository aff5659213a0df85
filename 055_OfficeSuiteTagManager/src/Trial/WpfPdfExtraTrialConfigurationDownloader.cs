/*
 * Fetches the WPF PDF Extra trial settings: each DownloadAsync builds a TagManagerApi from the URL
 * stored at construction, awaits the JSON model and converts it into a TrialConfiguration with
 * JsonConfigToTrialConfigConverter.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.Trial
{
    public class WpfPdfExtraTrialConfigurationDownloader
    {
        private string tagManagerUrl;

        public WpfPdfExtraTrialConfigurationDownloader(string tagManagerUrl)
        {
            this.tagManagerUrl = tagManagerUrl;
        }

        public async Task<TrialConfiguration> DownloadAsync()
        {
            var api = new TagManagerApi(this.tagManagerUrl);

            var trialJsonConfig = await api.GetWpfPdfExtraTrialConfiguration();

            JsonConfigToTrialConfigConverter converter = new();
            var trialConfiguration = converter.Convert(trialJsonConfig);

            return trialConfiguration;
        }
    }
}
