using System;
using Windows;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using Windows.System;

namespace QuareFen.Packages
{
    /// <summary>
    /// Checks per-user installation and returns the installed version through the out parameter.
    /// </summary>
    public interface IExternalPackageInstallationDetector
    {
        /// <summary>
        /// Determines whether a package is installed for the calling user.
        /// </summary>
        /// <param name="packageId">
        /// The id of the package to check for.
        /// </param>
        /// <returns>
        /// The function returns true if the package is installed for the calling user; otherwise, false.
        /// </returns>
        public bool IsPackageInstalled(string packageId, out Version installedVersion);
    }
}
