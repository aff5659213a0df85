/*
 * Queries and creates the registry records of packages' desktop shortcuts under one root key. Each
 * query builds a fresh PackagesRegistry over the root and calls Create before reading Packages, so
 * results reflect the registry at the time of the read. The iterator methods read the registry
 * only when they are enumerated, and again on each new enumeration.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Appx
{
    public class PackageDesktopShortcutsRegistry : IPackageDesktopShortcutsRegistry
    {
        private readonly IMsRegistryKeyInfo msRegistryKeyInfo;
        private readonly ILogger logger;

        public PackageDesktopShortcutsRegistry(IMsRegistryKeyInfo msRegistryKeyInfo, ILogger logger)
        {
            this.msRegistryKeyInfo = msRegistryKeyInfo;
            this.logger = logger;
        }

        public IEnumerable<PackageRegistry> GetPackageRegistries()
        {
            var packagesRegistry = new PackagesRegistry(this.msRegistryKeyInfo);
            packagesRegistry.Create();

            foreach (var packageRegistry in packagesRegistry.Packages)
            {
                yield return packageRegistry;
            }
        }

        public IEnumerable<PackageRegistry> GetPackageRegistries(string packageFamilyName)
        {
            var packagesRegistry = new PackagesRegistry(this.msRegistryKeyInfo);
            packagesRegistry.Create();

            foreach (var packageRegistry in packagesRegistry.Packages)
            {
                // Family names are compared with ordinary string equality, which is
                // case-sensitive.
                if (packageRegistry.PackageInfo.FamilyName == packageFamilyName)
                {
                    yield return packageRegistry;
                }
            }
        }

        public PackageRegistry? GetCurrentPackageRegistry(IRegistryPackageInfo registryPackageInfo)
        {
            var packagesRegistry = new PackagesRegistry(this.msRegistryKeyInfo);
            packagesRegistry.Create();

            // Matches both the family and the exact version string. Returns the first match, or
            // null.
            return packagesRegistry.Packages.Where(x => x.PackageInfo.FamilyName == registryPackageInfo.FamilyName && x.PackageInfo.Version == registryPackageInfo.Version).FirstOrDefault();
        }

        public IEnumerable<RegistryShortcutInfo> GetPreviousShortcutInfos(IRegistryPackageInfo registryPackageInfo)
        {
            var packagesRegistry = new PackagesRegistry(this.msRegistryKeyInfo);
            packagesRegistry.Create();

            var previousPackages = packagesRegistry.Packages.Where(x => x.PackageInfo.FamilyName == registryPackageInfo.FamilyName && x.PackageInfo.Version != registryPackageInfo.Version).OrderByDescending(x => System.Version.TryParse(x.PackageInfo.Version, out var parsedVersion) ? parsedVersion : new System.Version()).ThenByDescending(x => x.PackageInfo.Version);

            foreach (var previousPackage in previousPackages)
            {
                foreach (var applicationRegistry in previousPackage.Applications)
                {
                    // A null ShortcutFilePath becomes an empty string. ShortcutPath and AliasPath
                    // pass through as stored and may be null.
                    yield return new RegistryShortcutInfo(applicationRegistry.AppId, applicationRegistry.ShortcutPath, applicationRegistry.AliasPath, applicationRegistry.ShortcutFilePath ?? string.Empty);
                }
            }
        }

        public PackageRegistry CreatePackageRegistry(string packageFullName)
        {
            using MsRegistryKey msRegistryKey = new(this.msRegistryKeyInfo.Name, writable: true);

            // A new, never-opened wrapper for the root key is handed to PackageRegistry, whose
            // Create builds the package's record. The wrapper is disposed when this method
            // returns.
            var packageRegistry = new PackageRegistry(msRegistryKey, packageFullName);
            packageRegistry.Create();

            return packageRegistry;
        }
    }
}
