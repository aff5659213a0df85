using global::Windows.Foundation;
using global::Windows.Management.Deployment;

namespace QuareFen.Windows.Installations;

/// <summary>
/// Provides the AddPackageByAppInstallerFileAsync operation.
/// </summary>
public static class AppInstallerDeploymentOperation
{
    /// <param name="appInstallerUri">The URI of the AppInstaller file describing the package to add.</param>
    /// <param name="progress">Optional progress reporter. <see cref="IProgress{T}.Report"/> will be called with the download percentage.</param>
    /// <param name="cancellationToken">Optional cancellation token.</param>
    /// <returns><see langword="true"/> if the package was successfully deployed, <see langword="false"/> otherwise.</returns>
    public static async Task<bool> DeployAsync(Uri appInstallerUri, IProgress<uint> progress, CancellationToken cancellationToken)
    {
        // Rejects a null URI before any thread-pool work is queued, so the caller gets the
        // exception right away.
        ArgumentNullException.ThrowIfNull(appInstallerUri);

        // Run long-running operations on a thread pool thread, so that we don't block a UI thread
        return await Task.Run(async () =>
        {
            // PackageManager and the deployment call run on the thread pool so the slow WinRT
            // deployment never blocks a UI thread.
            var packageManager = new PackageManager();

            var deploymentOperation = packageManager.AddPackageByAppInstallerFileAsync(
                appInstallerUri,
                AddPackageByAppInstallerOptions.None,
                packageManager.GetDefaultPackageVolume());

            if (progress != null)
            {
                // Progress is reported from the deployment's callback thread, so the caller's
                // IProgress must handle cross-thread reports.
                deploymentOperation.Progress = (_, deploymentProgress) => progress.Report(deploymentProgress.percentage);
            }

            // Cancelling the token cancels the WinRT operation through AsTask; the cancellation
            // then surfaces as an exception, not as a false result.
            using var deploymentCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // The result is true only when the package ended up registered.
            return (await deploymentOperation.AsTask(deploymentCancellation.Token)).IsRegistered;
        }, cancellationToken).ConfigureAwait(false);
    }
}
