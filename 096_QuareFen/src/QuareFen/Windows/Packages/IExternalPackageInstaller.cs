/*
 * Installs an external package by id asynchronously, reports success as a bool and raises
 * InstallationProgress events during the install.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IExternalPackageInstaller
{
    event EventHandler<ExternalPackageInstallationProgressEventArgs> InstallationProgress;

    Task<bool> TryInstallExternalPackage(string packageId, CancellationToken cancellationToken);
}
