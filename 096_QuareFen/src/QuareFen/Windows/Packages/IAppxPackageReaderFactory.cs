/*
 * Creates an IAppxPackageReader for a URI, with separate methods for small and large files. Both
 * return disposable readers that callers should dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IAppxPackageReaderFactory
{
    Task<IAppxPackageReader> CreateSmallFilePackageReaderAsync(Uri uri, CancellationToken cancellationToken);
    
    Task<IAppxPackageReader> CreateLargeFilePackageReaderAsync(Uri uri, CancellationToken cancellationToken);
}
