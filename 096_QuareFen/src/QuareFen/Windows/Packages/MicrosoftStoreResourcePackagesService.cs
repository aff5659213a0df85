/*
 * Installs optional resource packages for a Store-installed app through the Windows
 * PackageCatalog, and reacts to system end-session messages. The install work is in
 * InstallResourcePackageInternal: it starts an AddResourcePackageAsync operation, forwards
 * progress and cancellation, and rethrows any error held in the result. The constructor subscribes
 * to the session end tracker. When the system asks the app to close, the handler registers the app
 * for restart and then raises the close request. Registering already installed packages is not
 * supported here and reports false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SessionManagement;

namespace QuareFen.Windows.Packages;

public class MicrosoftStoreResourcePackagesService : ResourcePackagesService
{
    private readonly ISessionEndTracker sessionEndTracker;
    private readonly IApplicationRestartRegister applicationRestartRegister;

    public MicrosoftStoreResourcePackagesService(
        IAppInfoProvider appInfoProvider,
        ILogger logger,
        ITelemetry telemetry,
        ISessionEndTracker sessionEndTracker,
        IApplicationRestartRegister applicationRestartRegister)
        : base(appInfoProvider, logger, telemetry)
    {
        this.sessionEndTracker = sessionEndTracker;
        this.applicationRestartRegister = applicationRestartRegister;

        // Wiring this in the constructor means end-session handling is active as soon as the
        // service exists, with no separate start call.
        this.sessionEndTracker.EndSessionMessageReceived += SessionEndTracker_EndSessionMessageReceived;
    }

    public override bool RegisterInstalledResourcePackages(IEnumerable<string> resourceIds, CancellationToken cancellationToken)
    {
        // Always false: this PackageCatalog-based service has no separate registration step for
        // already installed resource packages.
        return false;
    }

    protected override async Task InstallResourcePackageInternal(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        await InstallUsingPackageCatalog(resourceId, progressCallback, cancellationToken);
    }

    private async Task InstallUsingPackageCatalog(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        logger.LogInfo($"{nameof(ResourcePackagesService)}: Installing {resourceId} using {nameof(PackageCatalog)}");

        // Checked before the catalog is opened, so an already cancelled call starts no operation.
        cancellationToken.ThrowIfCancellationRequested();

        var catalog = PackageCatalog.OpenForCurrentPackage();

        uint lastReportedProgress = 0;

        // The flags let the operation shut down the target app if needed and apply an available
        // update of the package.
        IAsyncOperationWithProgress<PackageCatalogAddResourcePackageResult, PackageInstallProgress> operation =
            catalog.AddResourcePackageAsync(appInfoProvider.GetAppFamilyName(), resourceId, AddResourcePackageOptions.ForceTargetAppShutdown | AddResourcePackageOptions.ApplyUpdateIfAvailable);

        // Links the caller's token to the operation's Cancel. The registration is disposed when
        // the method exits, so a later cancellation no longer reaches the finished operation.
        using var cancellationTokenRegistration = cancellationToken.Register(operation.Cancel);

        operation.Progress = (result, progress) =>
        {
            // lastReportedProgress stays 0 here, so the value is just PercentComplete; 50 gives 0
            // + (100 - 0) * 50 / 100 = 50.
            progressCallback?.Invoke($"Staging {resourceId}", lastReportedProgress + (100 - lastReportedProgress) * progress.PercentComplete / 100);
        };

        logger.LogInfo($"{nameof(ResourcePackagesService)}: Installing Resource Package {resourceId} for package {appInfoProvider.GetAppFamilyName()} using {nameof(PackageCatalog)}...");

        using var cts = new CancellationTokenSource();
        var deploymentResult = await operation.AsTask(cts.Token).ConfigureAwait(false);

        // Failures arrive as an exception stored in the result rather than thrown by the await, so
        // the exception is rethrown here for the caller.
        if (deploymentResult.ExtendedError != null)
        {
            throw deploymentResult.ExtendedError;
        }
    }

    private void SessionEndTracker_EndSessionMessageReceived(object? sender, EndSessionMessageEventArgs e)
    {
        // Only a session-ending message with the close-app flag triggers restart registration;
        // other end-session messages are ignored.
        if (e.SessionEnding && e.EndSessionFlags.HasFlag(EndSessionFlags.ENDSESSION_CLOSEAPP))
        {
            try
            {
                applicationRestartRegister.Register();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }

            // A separate try block means a failed restart registration still lets the close
            // request be raised.
            try
            {
                RaiseCloseAppRequestedBySystem();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }
        }
    }
}
