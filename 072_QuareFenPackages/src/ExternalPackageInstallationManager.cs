/*
 * Both methods answer negatively for any input: TryInstallPackage returns an already completed
 * task holding false, and IsInstalled returns false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Packages
{
    public class ExternalPackageInstallationManager : IExternalPackageInstallationManager
    {
        public Task<bool> TryInstallPackage(string packageId, Version versionToInstall, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public bool IsInstalled(string packageId, Version versionToInstall)
        {
            return false;
        }
    }
}
