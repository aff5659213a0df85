/*
 * Resolves download URLs for the running app from an update publisher service. Both public methods
 * fetch the same app-files response and each reads one field from it. The request is built from a
 * base URL chosen by the configured update channel, the app name and the app's version. Every call
 * sends a fresh request, because nothing is cached between calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Constants;
using QuareFen.Configuration;
using QuareFen.Windows.Packages;

namespace QuareFen.Windows
{
    public class AppUriProvider : IAppUriProvider
    {
        private readonly ITestConfiguration testConfiguration;
        private readonly IUpdatePublisherService updatePublisherService;
        private readonly IAppInfoProvider appInfoProvider;

        public AppUriProvider(ITestConfiguration testConfiguration, IUpdatePublisherService updatePublisherService, IAppInfoProvider appInfoProvider)
        {
            this.testConfiguration = testConfiguration;
            this.updatePublisherService = updatePublisherService;
            this.appInfoProvider = appInfoProvider;
        }

        public async Task<string> GetAppInstallerUrlAsync(CancellationToken cancellationToken)
        {
            var appFiles = await GetAppFilesResponse(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return appFiles.Appinstaller;
        }

        public async Task<string> GetMsixUrlAsync(CancellationToken cancellationToken)
        {
            var appFiles = await GetAppFilesResponse(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // FirstOrDefault gives null when the response lists no MSIX file, and only the first
            // listed URL is returned.
            var msixUrl = appFiles.Msix.FirstOrDefault();

            return msixUrl;
        }

        private async Task<AppFilesResponse> GetAppFilesResponse(CancellationToken cancellationToken)
        {
            string baseUrl = GetBaseUrl();
            var appFiles = await updatePublisherService.GetAppFilesAsync(
                    baseUrl,
                    appInfoProvider.ApplicationName,
                    appInfoProvider.GetAppVersion().ToString(fieldCount: 3),
                    cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            return appFiles;
        }

        private string GetBaseUrl()
        {
            // The "UpdateChannel" setting selects the environment, and the switch maps each of the
            // three known environments to its own host. Any other value throws
            // NotSupportedException, which comes out of both public methods.
            var environmentType = testConfiguration.GetEnvironmenTypeOrDefault("UpdateChannel");
            string baseUrl = environmentType switch
            {
                EnvironmentType.Production => "https://applications.example/api/v1/installs",
                EnvironmentType.Test => "https://test.applications.example/api/v1/installs",
                EnvironmentType.Experimental => "https://exp.applications.example/api/v1/installs",
                _ => throw new NotSupportedException($"EnvironmentType {environmentType} is not supported")
            };

            return baseUrl;
        }
    }
}
