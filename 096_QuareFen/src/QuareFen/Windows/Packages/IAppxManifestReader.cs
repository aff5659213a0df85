/*
 * Reads the manifest dependencies of a package through an IAppxPackageReader; it has the same
 * shape as the bundle reader but yields AppxManifestDependency items.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppxManifestReader
{
    Task<List<AppxManifestDependency>> Read(IAppxPackageReader reader, CancellationToken cancellationToken);
}
