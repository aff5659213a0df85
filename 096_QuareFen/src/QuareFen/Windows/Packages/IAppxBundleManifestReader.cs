/*
 * Reads the resource package entries of a bundle manifest through an IAppxPackageReader and
 * returns them as a list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppxBundleManifestReader
{
    Task<List<ResourcePackageInfo>> ReadAsync(IAppxPackageReader reader, CancellationToken cancellationToken);
}
