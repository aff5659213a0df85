/*
 * Contract raising events after a package finishes installing or uninstalling.
 */
using System;

namespace QuareFen.Packages
{
    public interface IPackageWatcher
    {
        event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;
        event EventHandler<InstallPackageStateEventArgs> PackageInstalled;
    }
}
