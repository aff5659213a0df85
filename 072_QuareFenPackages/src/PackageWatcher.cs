/*
 * Turns the current user's package catalog events into two events that fire only after an install
 * or uninstall completes, each carrying the affected package. The catalog is opened and subscribed
 * in the constructor and is held in a field.
 */
using System;
using System.Threading;
using global::Windows.ApplicationModel;

namespace QuareFen.Packages;

public class PackageWatcher : IPackageWatcher
{
    private readonly PackageCatalog packageCatalog;

    public PackageWatcher()
    {
        packageCatalog = PackageCatalog.OpenForCurrentUser();
        packageCatalog.PackageUninstalling += PackageCatalog_PackageUninstalling;
        packageCatalog.PackageInstalling += PackageCatalog_PackageInstalling;
    }

    public event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;
    public event EventHandler<InstallPackageStateEventArgs> PackageInstalled;

    private void PackageCatalog_PackageUninstalling(PackageCatalog sender,
        PackageUninstallingEventArgs args)
    {
        // Intermediate progress notifications are dropped. The handler is read once, so an
        // unsubscribe on another thread cannot null it between the check and the call.
        if (args.IsComplete)
            Volatile.Read(ref PackageUninstalled)?.Invoke(this, new InstallPackageStateEventArgs
            {
                Package = args.Package
            });
    }

    private void PackageCatalog_PackageInstalling(PackageCatalog sender,
        PackageInstallingEventArgs args)
    {
        if (args.IsComplete)
            Volatile.Read(ref PackageInstalled)?.Invoke(this, new InstallPackageStateEventArgs
            {
                Package = args.Package
            });
    }
}
