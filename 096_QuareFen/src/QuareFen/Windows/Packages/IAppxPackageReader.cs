/*
 * Reads an archive entry by path, or opens the package at a path as another reader; because
 * readers are IDisposable, callers must dispose the ones they get.
 */
using System;
using System.Threading;

namespace QuareFen.Windows.Packages;

public interface IAppxPackageReader : IDisposable
{
    ArchiveEntryHandle ReadFile(string path);
    
    IAppxPackageReader ReadPackage(string path, CancellationToken cancellationToken);
}
