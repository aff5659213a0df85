/*
 * Launches a URI only after Windows reports that the given package can handle it. The support
 * query and the launch run in one try block, so an exception from either is logged and the method
 * returns false instead of throwing.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Threading.Tasks;
using Windows.System;

namespace QuareFen.Windows
{
    public class AppProtocolLauncher
    {
        private readonly ILogger logger;
        public AppProtocolLauncher(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task<bool> LaunchPackageUri(Uri uriToLaunch, string packageFamilyName)
        {
            bool result = false;

            try
            {
                if (await HasUriSupport(uriToLaunch, packageFamilyName))
                {
                    result = await Launcher.LaunchUriAsync(uriToLaunch);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }


            return result;
        }

        public async Task<bool> HasUriSupport(Uri uri, string packageFamilyName)
        {
            LaunchQuerySupportStatus result = await Launcher.QueryUriSupportAsync(uri, LaunchQuerySupportType.Uri, packageFamilyName);

            // Any status other than Available, such as the app not being installed or being
            // unavailable, counts as no support.
            return result == LaunchQuerySupportStatus.Available;
        }
    }
}
