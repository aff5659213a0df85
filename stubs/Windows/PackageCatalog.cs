// Stand-in for the Windows Runtime's package catalog (Windows.ApplicationModel.PackageCatalog): the operating
// system's package manager is not rebuilt. No package is installed for this process, so the user's catalog opens but no
// package is ever installed, uninstalled or updated in it, and the current package's catalog (resource packages) cannot be opened.
using System;
using System.Threading;
using System.Threading.Tasks;
using global::Windows.Foundation;

namespace Windows.ApplicationModel
{
    public sealed class PackageCatalog
    {
        private PackageCatalog()
        {
        }

        public static PackageCatalog OpenForCurrentUser() => new PackageCatalog();

        public static PackageCatalog OpenForCurrentPackage() => throw new InvalidOperationException("The process has no package identity.");

        public IAsyncOperationWithProgress<PackageCatalogAddResourcePackageResult, PackageInstallProgress> AddResourcePackageAsync(
            string resourcePackageFamilyName, string resourceId, AddResourcePackageOptions options) =>
            throw new InvalidOperationException("The process has no package identity.");

        public event TypedEventHandler<PackageCatalog, PackageUninstallingEventArgs> PackageUninstalling;

        public event TypedEventHandler<PackageCatalog, PackageUpdatingEventArgs> PackageUpdating;

        public event TypedEventHandler<PackageCatalog, PackageInstallingEventArgs> PackageInstalling;
    }

    public sealed class PackageInstallingEventArgs
    {
        private PackageInstallingEventArgs()
        {
        }

        public bool IsComplete { get; }

        public Package Package { get; }
    }

    public sealed class PackageUninstallingEventArgs
    {
        private PackageUninstallingEventArgs()
        {
        }

        public bool IsComplete { get; }

        public Package Package { get; }
    }

    public sealed class PackageUpdatingEventArgs
    {
        private PackageUpdatingEventArgs()
        {
        }

        public Package SourcePackage { get; }
    }

    [Flags]
    public enum AddResourcePackageOptions : uint
    {
        None = 0,
        ForceTargetAppShutdown = 1,
        ApplyUpdateIfAvailable = 2,
    }

    public sealed class PackageCatalogAddResourcePackageResult
    {
        private PackageCatalogAddResourcePackageResult()
        {
        }

        public Exception ExtendedError { get; }
    }

    public struct PackageInstallProgress
    {
        public uint PercentComplete;
    }
}
