/*
 * Reads the name, publisher, display name, family name, version and optional-package dependencies
 * of the app's current package through Package.Current, keeping no state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel;
using QuareFen.Windows;
using Version = System.Version;

namespace QuareFen.PackageUpdater.Service
{
    internal class AppInfoProvider : IAppInfoProvider
    {
        public string GetName() => Package.Current.Id.Name;

        public string GetPublisher() => Package.Current.Id.Publisher;

        public string GetAppDisplayName() => Package.Current.DisplayName;

        public string GetAppFamilyName() => Package.Current.Id.FamilyName;

        public Version GetAppVersion() => Package.Current.Id.Version.ToSystemVersion();

        /// <summary>
        /// This is a lazy query, so Package.Current is read again each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<InstalledOptionalPackage> GetOptionalPackages() =>
            Package.Current.Dependencies.Where(dep => dep.IsOptional)
                .Select(dep => new InstalledOptionalPackage
                {
                    FamilyName = dep.Id.FamilyName,
                    Name = dep.Id.Name
                });

        /// <summary>
        /// Returns optional dependencies whose name is not in the supported list, using an exact
        /// comparison: with supported names {"A"}, an installed "a" counts as deprecated. ToList
        /// fixes the result when the method is called.
        /// </summary>
        public IEnumerable<InstalledOptionalPackage> GetDeprecatedOptionalPackages(
            IEnumerable<string> allSupportedOptionalPackageNames)
            => Package.Current.Dependencies
                .Where(dep => dep.IsOptional)
                .Where(op => !allSupportedOptionalPackageNames.Contains(op.Id.Name))
                .Select(op => new InstalledOptionalPackage { Name = op.Id.Name, FamilyName = op.Id.FamilyName })
                .ToList();

        public bool HasPackage => MSPackage.TryGetCurrent(out _);
    }
}
