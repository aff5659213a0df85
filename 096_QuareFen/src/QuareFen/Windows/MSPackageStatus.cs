using Windows.ApplicationModel;
using System;

namespace QuareFen.Windows
{
    /// <summary>
    /// Each status flag is read once from the PackageStatus object given at construction and then
    /// reused, so a later change in the live package status is not shown here.
    /// </summary>
    public sealed class MSPackageStatus
    {
        private readonly Lazy<bool> dataOfflineLazy;
        private readonly Lazy<bool> dependencyIssueLazy;
        private readonly Lazy<bool> deploymentInProgressLazy;
        private readonly Lazy<bool> disabledLazy;
        private readonly Lazy<bool> isPartiallyStagedLazy;
        private readonly Lazy<bool> licenseIssueLazy;
        private readonly Lazy<bool> modifiedLazy;
        private readonly Lazy<bool> needsRemediationLazy;
        private readonly Lazy<bool> notAvailableLazy;
        private readonly Lazy<bool> packageOfflineLazy;
        private readonly Lazy<bool> servicingLazy;
        private readonly Lazy<bool> tamperedLazy;

        /// <summary>
        /// Gets whether the package's data is not available for use on this device.
        /// </summary>
        public bool DataOffline => dataOfflineLazy.Value;

        /// <summary>
        /// Gets whether the package has dependency issues and is not available for use on this device.
        /// </summary>
        public bool DependencyIssue => dependencyIssueLazy.Value;

        /// <summary>
        /// Gets a value indicating whether the package's deployment is currently in progress.
        /// </summary>
        public bool DeploymentInProgress => deploymentInProgressLazy.Value;

        /// <summary>
        /// Gets a value indicating whether your app is disabled in deployment.
        /// </summary>
        public bool Disabled => disabledLazy.Value;

        public bool IsPartiallyStaged => isPartiallyStagedLazy.Value;

        /// <summary>
        /// Gets whether the package has license issues and is not available for use on this device.
        /// </summary>
        public bool LicenseIssue => licenseIssueLazy.Value;

        /// <summary>
        /// Gets whether the package has been modified and is not available for use on this device.
        /// </summary>
        public bool Modified => modifiedLazy.Value;

        /// <summary>
        /// Gets a value indicating whether the package needs remediation.
        /// </summary>
        public bool NeedsRemediation => needsRemediationLazy.Value;

        /// <summary>
        /// Gets whether the package is not available for use on this device.
        /// </summary>
        public bool NotAvailable => notAvailableLazy.Value;

        /// <summary>
        /// Gets whether the package is not available for use on this device because the package has not been streamed.
        /// </summary>
        public bool PackageOffline => packageOfflineLazy.Value;

        /// <summary>
        /// Gets whether an update of the package is being applied.
        /// </summary>
        public bool Servicing => servicingLazy.Value;

        /// <summary>
        /// Gets whether the package is tampered and is not available for use on this device.
        /// </summary>
        public bool Tampered => tamperedLazy.Value;

        /// <summary>
        /// Internal so that instances come only from MSPackage.Status. The cached flags hold their
        /// first read values for the lifetime of the wrapper.
        /// </summary>
        internal MSPackageStatus(global::Windows.ApplicationModel.PackageStatus snapshot)
        {
            dataOfflineLazy = new Lazy<bool>(() => snapshot.DataOffline);
            dependencyIssueLazy = new Lazy<bool>(() => snapshot.DependencyIssue);
            deploymentInProgressLazy = new Lazy<bool>(() => snapshot.DeploymentInProgress);
            disabledLazy = new Lazy<bool>(() => snapshot.Disabled);
            isPartiallyStagedLazy = new Lazy<bool>(() => snapshot.IsPartiallyStaged);
            licenseIssueLazy = new Lazy<bool>(() => snapshot.LicenseIssue);
            modifiedLazy = new Lazy<bool>(() => snapshot.Modified);
            needsRemediationLazy = new Lazy<bool>(() => snapshot.NeedsRemediation);
            notAvailableLazy = new Lazy<bool>(() => snapshot.NotAvailable);
            packageOfflineLazy = new Lazy<bool>(() => snapshot.PackageOffline);
            servicingLazy = new Lazy<bool>(() => snapshot.Servicing);
            tamperedLazy = new Lazy<bool>(() => snapshot.Tampered);
        }
    }
}
