using System.Linq;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.Login.OneOff;
using MiraLor.TagManager.Providers;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.InApps
{
    /// <summary>
    /// Maps the editor's one-time editions to their name and links: the download link comes from
    /// the remote configuration, the plans link from the app links.
    /// </summary>
    public class PdfExtraOneOffDetails : IOneOffDetails
    {
        private readonly IOneOffDownloadUrlConfigProvider downloadUrlConfigProvider;
        private readonly IPdfExtraAppLinksConfigProvider appLinksProvider;

        public PdfExtraOneOffDetails(IOneOffDownloadUrlConfigProvider downloadUrlConfigProvider, IPdfExtraAppLinksConfigProvider appLinksProvider)
        {
            this.downloadUrlConfigProvider = downloadUrlConfigProvider;
            this.appLinksProvider = appLinksProvider;
        }

        /// <summary>
        /// Unknown or null editions give an empty name.
        /// </summary>
        public string GetPlanName(string oneOffEdition)
        {
            if (oneOffEdition == PdfEditorOneOffFeatures.CurrentOneOffFeature)
            {
                return "PDF Editor 2021";
            }

            return PdfEditorOneOffFeatures.PreviousOneOffFeatures.Contains(oneOffEdition) ? "PDF Editor 2019" : string.Empty;
        }

        public string GetDownloadUrl(string oneOffEdition)
        {
            return downloadUrlConfigProvider.GetOneOffDownloadUrl(oneOffEdition);
        }

        public string GetPlansUrl(string oneOffEdition)
        {
            return appLinksProvider.GetPdfExtraPlansWhenDownloadOneOffUrl();
        }
    }
}
