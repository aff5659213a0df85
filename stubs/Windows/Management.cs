// Stand-in for the Windows Runtime's package manager (Windows.Management.Deployment): the operating
// system's package store is not rebuilt. The process runs outside it, so no package is found for any user
// and none can be added or removed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        /// <summary>The packages installed for the user (an empty id is the current user): none here.</summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            return new Package[0];
        }

        /// <summary>
        /// The packages of the given family installed for the user (an empty id is the current user):
        /// none here.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return new Package[0];
        }

        public PackageVolume GetDefaultPackageVolume() => new PackageVolume();

        /// <summary>
        /// Adding the package that an App Installer file describes: there is no package store to add it
        /// to, so the operation ends with the package not registered.
        /// </summary>
        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> AddPackageByAppInstallerFileAsync(
            Uri appInstallerFileUri, AddPackageByAppInstallerOptions options, PackageVolume targetVolume)
        {
            return new TaskAsyncOperationWithProgress<DeploymentResult, DeploymentProgress>(
                Task.FromResult(new DeploymentResult("No package store is available to this process.")));
        }

        /// <summary>Removing a package: there is no package store to remove it from, so the operation ends with an error.</summary>
        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> RemovePackageAsync(string packageFullName)
        {
            return new TaskAsyncOperationWithProgress<DeploymentResult, DeploymentProgress>(
                Task.FromResult(new DeploymentResult("No package store is available to this process.")));
        }
    }

    public enum AddPackageByAppInstallerOptions
    {
        None = 0,
    }

    public sealed class PackageVolume
    {
    }

    public struct DeploymentProgress
    {
        public uint percentage;
    }

    public sealed class DeploymentResult
    {
        internal DeploymentResult(string errorText) => ErrorText = errorText;

        public string ErrorText { get; }

        public bool IsRegistered => false;

        public Exception ExtendedErrorCode => null;
    }
}
