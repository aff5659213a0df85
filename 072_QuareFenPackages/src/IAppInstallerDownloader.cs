using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppInstaller;

namespace QuareFen.Packages
{
    /// <summary>
    /// Fetches an App Installer description from a URI.
    /// </summary>
    public interface IAppInstallerDownloader
    {
        /// <summary>
        /// Download AppInstaller from the specified URI.
        /// </summary>
        /// <returns>
        /// AppInstaller on UWP <see cref="T:Windows.ApplicationModel.AppInstaller.AppInstaller"/>.
        /// </returns>
        public Task<AppInstaller> DownloadAsync(Uri appInstallerUri, CancellationToken cancellationToken);
    }
}
