/*
 * Fetches an AppInstaller from a URI asynchronously, with cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppInstallerDownloader
{
    Task<AppInstaller> DownloadAsync(Uri appInstallerUri, CancellationToken cancellationToken);
}
