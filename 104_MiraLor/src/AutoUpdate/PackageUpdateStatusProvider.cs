/*
 * Reports whether automatic updates apply and whether a staged package update is waiting for a
 * restart. Automatic updates count as enabled only when the deployment type is a package. The
 * pending-restart check then reads the staged update info from the repository and compares its
 * version with the installed app version.
 */
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using System;

namespace MiraLor.AutoUpdate
{
    public sealed class PackageUpdateStatusProvider : IPackageUpdateStatusProvider
    {
        private readonly IPackageUpdateRepository packageUpdateRepository;
        private readonly IAppInfoProvider appInfoProvider;
        private readonly IDeploymentContext deploymentContext;

        public PackageUpdateStatusProvider(
            IPackageUpdateRepository packageUpdateRepository,
            IAppInfoProvider appInfoProvider,
            IDeploymentContext deploymentContext)
        {
            // All three dependencies are required, so a null one throws here rather than later
            // inside a property getter.
            this.packageUpdateRepository = packageUpdateRepository ?? throw new ArgumentNullException(nameof(packageUpdateRepository));
            this.appInfoProvider = appInfoProvider ?? throw new ArgumentNullException(nameof(appInfoProvider));
            this.deploymentContext = deploymentContext ?? throw new ArgumentNullException(nameof(deploymentContext));
        }

        public bool AreAutomaticUpdatesEnabled => deploymentContext.DeploymentType.IsPackage();

        public bool IsUpdatePendingRestart
        {
            get
            {
                // Short-circuits: outside a package deployment the repository is never read, and a
                // failed read also gives false.
                if (!AreAutomaticUpdatesEnabled || !packageUpdateRepository.TryReadStagedUpdateInfo(out var packageUpdateInfo))
                {
                    return false;
                }

                var installedVersion = appInfoProvider.GetAppVersion();
                // Only a strictly newer staged version counts, so a staged version equal to the
                // installed one gives false.
                return packageUpdateInfo.StagedVersion > installedVersion;
            }
        }
    }
}
