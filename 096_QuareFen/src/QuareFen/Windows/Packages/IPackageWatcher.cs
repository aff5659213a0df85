/*
 * Raises events when packages are installed or uninstalled; both events carry
 * InstallPackageStateEventArgs.
 */
using System;

namespace QuareFen.Windows.Packages;

public interface IPackageWatcher
{
    event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;
    // https://learn.microsoft.com/en-us/uwp/api/windows.management.deployment.packagecatalog.packageinstalled
    event EventHandler<InstallPackageStateEventArgs> PackageInstalled;
}
