using System.Collections.Generic;
using Version = System.Version;

namespace QuareFen.PackageUpdater.Service
{
    /// <summary>
    /// Members describe the current package. The deprecated list is the optional packages whose
    /// names are absent from the supported list.
    /// </summary>
    internal interface IAppInfoProvider
    {
        string GetName();

        string GetPublisher();

        Version GetAppVersion();

        string GetAppFamilyName();
        string GetAppDisplayName();

        /// <summary>
        /// Returns the current optional packages
        /// </summary>
        IEnumerable<InstalledOptionalPackage> GetOptionalPackages();

        /// <summary>
        /// Returns the optional packages that are supposed to be deprecated
        /// </summary>
        IEnumerable<InstalledOptionalPackage> GetDeprecatedOptionalPackages(
            IEnumerable<string> allSupportedOptionalPackageNames);

        /// <summary>
        /// False when the app runs without package identity.
        /// </summary>
        bool HasPackage { get; }
    }
}
