using System;
using System.Threading.Tasks;

namespace QuareFen.Packages
{
    /// <summary>
    /// Installs packages from outside sources and reports its progress through an event.
    /// </summary>
    public interface IExternalPackageInstaller
    {
        public event EventHandler<ExternalPackageInstallationProgressEventArgs> InstallationProgress;

        /// <summary>
        /// Installs a Windows application package from an external internet resource.
        /// </summary>
        /// <param name="packageId">
        /// Represents the unique key of the package to be installed.  
        /// </param>
        /// <returns>
        /// Returns <c>true</c> when the operation is successful. In case of failure, returns <c>false</c>.
        /// In a case of canclelation, throws an Exection.
        /// </returns>
        /// <remarks>
        /// Any exceptions will be logged automatically.
        /// </remarks>
        public Task<bool> TryInstallExternalPackage(string packageId, System.Threading.CancellationToken cancellationToken);
    }
}
