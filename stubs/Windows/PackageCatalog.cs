// Stand-in for the Windows Runtime's package catalog (Windows.ApplicationModel.PackageCatalog): the operating
// system's package manager is not rebuilt. No package is installed for this process, so the catalog opens but no
// package is ever uninstalled or updated in it.
using global::Windows.Foundation;

namespace Windows.ApplicationModel
{
    public sealed class PackageCatalog
    {
        private PackageCatalog()
        {
        }

        public static PackageCatalog OpenForCurrentUser() => new PackageCatalog();

        public event TypedEventHandler<PackageCatalog, PackageUninstallingEventArgs> PackageUninstalling;

        public event TypedEventHandler<PackageCatalog, PackageUpdatingEventArgs> PackageUpdating;
    }

    public sealed class PackageUninstallingEventArgs
    {
        private PackageUninstallingEventArgs()
        {
        }

        public Package Package { get; }
    }

    public sealed class PackageUpdatingEventArgs
    {
        private PackageUpdatingEventArgs()
        {
        }

        public Package SourcePackage { get; }
    }
}
