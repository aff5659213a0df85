/*
 * Starts a PDF Extra download by one of three routes and returns once the launch has begun. In a
 * Microsoft Store deployment it opens the Store product page. Otherwise it asks a links config
 * provider, resolved from the service locator, for a URL. That is either a direct download link,
 * when the application mode supports PDF editing, or a site URL built from environment info, the
 * loaded user data's exchange code, and the caller's trigger and referrer strings. Failures to
 * open either web URL are logged, not rethrown.
 */
using CommonServiceLocator;

using QuareFen.Logging;
using QuareFen.Windows;
using QuareFen.Windows.Device;

using MiraLor.AppMode;
using MiraLor.Device;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;

using System;
using System.Threading;
using System.Threading.Tasks;

using Windows.System;

namespace MiraLor.Controls.FileMenuWindow.Banners
{
    public class PdfExtraDownloader
    {
        private readonly bool isMicrosoftStoreDeplaymentContext;
        private readonly IApplicationMode applicationMode;

        public PdfExtraDownloader(IApplicationMode applicationMode)
        {
            // The deployment type is read once per instance, so a downloader keeps the route it
            // chose at construction.
            isMicrosoftStoreDeplaymentContext = DeploymentTypeDetector.DeploymentType.IsMicrosoftStore();
            this.applicationMode = applicationMode;
        }

        public async Task Download(string triggeredBy, string referrer)
        {
            if (isMicrosoftStoreDeplaymentContext)
            {
                DownloadFromMicrosoftStore();
            }
            else
            {
                await DownloadFromQuarefen(triggeredBy, referrer);
            }
        }

        private void DownloadFromMicrosoftStore()
        {
            // The Store launch task is discarded, so Download returns without waiting for the
            // Store to open, and this path has no error logging.
            _ = Launcher.LaunchUriAsync(new Uri("ms-windows-store://pdp/?PFN=YOUR_PACKAGE_FAMILY_NAME"));
        }

        private async Task DownloadFromQuarefen(string triggeredBy, string referrer)
        {
            var config = ServiceLocator.Current.GetInstance<IOfficeSuiteAppsLinksConfigProvider>();
            if (applicationMode.IsPdfEditingSupported)
            {
                string pdfExtraDirectDownloadUrl = config.GetPdfExtraDirectDownloadUrl();
                DownloadDirectly(pdfExtraDirectDownloadUrl);
            }
            else
            {
                var pdfExtraDomain = config.GetPdfExtraDownloadUrl();
                await DownloadFromSite(triggeredBy, referrer, pdfExtraDomain);
            }
        }

        private void DownloadDirectly(string pdfExtraDirectDownloadUrl)
        {
            try
            {
                UriUtils.OpenSafe(pdfExtraDirectDownloadUrl);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(PdfExtraDownloader), $"Failed to start direct download of PdfExtra: {ex}");
            }
        }

        private async Task DownloadFromSite(string triggeredBy, string referrer, string pdfExtraDomain)
        {
            var builder = ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
            var userDataLoader = ServiceLocator.Current.GetInstance<IUserDataLoader>();
            var userData = await userDataLoader.LoadAsync(CancellationToken.None);
            var environmentInfo = await EnvironmentInfo.LoadAsync();
            // userData may be null, in which case a null exchange code is passed to the URL
            // builder.
            var url = builder.BuildDownloadPDFExtraUrl(environmentInfo, userData?.ExchangeCode, triggeredBy, referrer, pdfExtraDomain);

            try
            {
                UriUtils.OpenSafe(url);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(PdfExtraDownloader), $"Failed to start PdfExtra site: {ex}");
            }
        }
    }
}
