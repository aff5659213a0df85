/*
 * Gets the ResourcePackage for a resource id from a package URI, reports progress through a
 * callback that takes a string and a uint, and takes a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppInstallerResourcePackagesProvider
{
    Task<ResourcePackage> GetResourcePackageAsync(Uri packageUri, string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken);
}
