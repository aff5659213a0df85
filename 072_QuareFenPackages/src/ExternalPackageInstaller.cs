/*
 * TryInstallExternalPackage returns an already completed task holding false for any id, and
 * InstallationProgress is declared for subscribers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Packages
{
    public class ExternalPackageInstaller : IExternalPackageInstaller
    {
        public event EventHandler<ExternalPackageInstallationProgressEventArgs>? InstallationProgress;

        public Task<bool> TryInstallExternalPackage(string packageId, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }
    }
}
