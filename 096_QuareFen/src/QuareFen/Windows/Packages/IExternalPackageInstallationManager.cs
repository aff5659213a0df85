/*
 * Installs an external package at a given version asynchronously with cancellation, reporting
 * success as a bool, and checks whether that package and version are installed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IExternalPackageInstallationManager
{
    Task<bool> TryInstallPackage(string packageId, Version versionToInstall, CancellationToken cancellationToken);
    bool IsInstalled(string packageId, Version versionToInstall);
}
