/*
 * Exposes identity details of the running app's package by reading MSPackage.Current on every
 * call, so nothing is cached and each getter reflects the current package. The dependency methods
 * filter MSPackage.Current.Dependencies into resource or optional package entries. HasPackage lets
 * callers check first through TryGetCurrent. The two constructor values are only stored and
 * returned by their properties.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows.Packages
{
    public class AppInfoProvider : IAppInfoProvider
    {
        public AppInfoProvider(string applicationName, string msixFilePrefix)
        {
            this.ApplicationName = applicationName;
            this.MsixFilePrefix = msixFilePrefix;
        }

        public string GetName()
        {
            return MSPackage.Current.Id.Name;
        }

        public string GetPublisher()
        {
            return MSPackage.Current.Id.Publisher;
        }
        public string GetAppDisplayName()
        {
            return MSPackage.Current.DisplayName;
        }
        public string GetAppFamilyName()
        {
            return MSPackage.Current.Id.FamilyName;
        }

        public System.Version GetAppVersion()
        {
            // Converts the package's own version type to System.Version through the
            // ToSystemVersion extension.
            return MSPackage.Current.Id.Version.ToSystemVersion();
        }

        public IEnumerable<InstalledResourcePackage> GetResourcePackages()
        {
            // This is a deferred LINQ query, so the dependencies are read each time the result is
            // enumerated, not when this method is called.
            return MSPackage.Current.Dependencies
                .Where(dep => dep.IsResourcePackage)
                .Select(dep => new InstalledResourcePackage
                {
                    ResourceId = dep.Id.ResourceId
                });
        }

        public IEnumerable<InstalledOptionalPackage> GetOptionalPackages()
        {
            return MSPackage.Current.Dependencies
                .Where(dep => dep.IsOptional)
                .Select(dep => new InstalledOptionalPackage
                {
                    FamilyName = dep.Id.FamilyName,
                    Name = dep.Id.Name,
                });
        }

        /// <summary>
        /// Returns the installed optional packages whose names are not in the supported list, using
        /// default case-sensitive string equality; for example, supported {A, B} with A and C
        /// installed yields only C. ToList makes the result a snapshot, unlike the lazy queries
        /// above.
        /// </summary>
        public IEnumerable<InstalledOptionalPackage> GetDeprecatedOptionalPackages(IEnumerable<string> allSupportedOptionalPackageNames)
        {
            return MSPackage.Current.Dependencies
                .Where(dep => dep.IsOptional)
                .Where(op => !allSupportedOptionalPackageNames.Contains(op.Id.Name))
                .Select(op => new InstalledOptionalPackage
                {
                    Name = op.Id.Name,
                    FamilyName = op.Id.FamilyName     
                })
                .ToList();
        }

        public bool HasPackage
        {
            get
            {
                // Only the success flag matters here, so the out value is discarded.
                return MSPackage.TryGetCurrent(out _);
            }
        }

        public string ApplicationName { get; }

        public string MsixFilePrefix { get; }
    }
}
