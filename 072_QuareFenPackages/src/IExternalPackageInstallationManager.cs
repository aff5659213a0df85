/*
 * Contract for installing an external package at a given version, where a bool result reports
 * success, and for checking whether that version is installed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Windows.Diagnostics;
using Windows;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using Windows.System;

namespace QuareFen.Packages
{
    public interface IExternalPackageInstallationManager
    {
        public Task<bool> TryInstallPackage(string packageId, Version versionToInstall, CancellationToken cancellationToken);
        public bool IsInstalled(string packageId, Version versionToInstall);
    }
}
