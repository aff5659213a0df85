/*
 * Resolves the manifest dependencies of an AppInstaller asynchronously and returns them as a
 * read-only list; the AppInstaller comes from IAppInstallerDownloader.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppInstallerDependenciesProvider
{
    Task<IReadOnlyList<AppxManifestDependency>> GetDependenciesAsync(AppInstaller appInstaller, CancellationToken cancellationToken);
}
