using System;
using System.Threading;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Provides an implementation for package watching used to detect when a package is installed or uninstalled.
/// </summary>
public class PackageWatcher : IPackageWatcher
{
    private readonly PackageCatalog packageCatalog;

    /// <inheritdoc/>
    public event EventHandler<InstallPackageStateEventArgs> PackageUninstalled;

    /// <inheritdoc/>
    public event EventHandler<InstallPackageStateEventArgs> PackageInstalled;

    /// <summary>
    /// Initializes a new instance of the <see cref="PackageWatcher"/> class.
    /// </summary>
    public PackageWatcher()
    {
        // The catalog is kept in a field so the subscriptions below stay attached for the lifetime
        // of this watcher.
        packageCatalog = PackageCatalog.OpenForCurrentUser();
        packageCatalog.PackageUninstalling += PackageCatalog_PackageUninstalling;
        packageCatalog.PackageInstalling += PackageCatalog_PackageInstalling;
    }

    private void PackageCatalog_PackageUninstalling(PackageCatalog sender, PackageUninstallingEventArgs args)
    {
        // The catalog raises this event repeatedly while the operation progresses; only the final
        // notification is forwarded, so subscribers see one event per uninstall.
        if (args.IsComplete)
        {
            // Reading the delegate once means a subscriber removed on another thread cannot turn
            // it null between the check and the call.
            Volatile.Read(ref PackageUninstalled)?.Invoke(this, new InstallPackageStateEventArgs
            {
                Package = args.Package,
            });
        }
    }

    private void PackageCatalog_PackageInstalling(PackageCatalog sender, PackageInstallingEventArgs args)
    {
        // Progress notifications are ignored here too; PackageInstalled fires only once the
        // install has completed.
        if (args.IsComplete)
        {
            Volatile.Read(ref PackageInstalled)?.Invoke(this, new InstallPackageStateEventArgs
            {
                Package = args.Package,
            });
        }
    }
}
