/*
 * Installs resource packages for a side-loaded app and registers them against the running package
 * with PackageManager. An install resolves the app's MSIX bundle URL and downloads the resource
 * package through the provider, which reports 0–90% progress. It then stages the downloaded file,
 * using the last 10%. Staging does not register the package. RegisterInstalledResourcePackages
 * builds full package names from the current package identity and registers them with a 15-minute
 * limit. If that wait is cancelled, it counts as success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Management.Deployment;
using Windows.System;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows.Packages;

public class SideLoadingResourcePackagesService : ResourcePackagesService
{
    private readonly IAppInstallerResourcePackagesProvider appInstallerResourcePackagesProvider;
    private readonly IAppUriProvider appUriProvider;

    public SideLoadingResourcePackagesService(
        IAppInstallerResourcePackagesProvider appInstallerResourcePackagesProvider,
        IAppInfoProvider appInfoProvider,
        IAppUriProvider appUriProvider,
        ILogger logger,
        ITelemetry telemetry)
        : base(appInfoProvider, logger, telemetry)
    {
        this.appInstallerResourcePackagesProvider = appInstallerResourcePackagesProvider;
        this.appUriProvider = appUriProvider;
    }

    protected override async Task InstallResourcePackageInternal(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        string? packageUri = await appUriProvider.GetMsixUrlAsync(cancellationToken);
        // With no bundle URL there is nothing to download from, so the method fails before any
        // download or staging starts.
        if (packageUri == null)
        {
            throw new InvalidOperationException($"Package with version {appInfoProvider.GetAppVersion()} does not have a MSIXBundle uploaded.");
        }

        Uri msixBundleUri = new Uri(packageUri);

        await InstallUsingPackageManager(msixBundleUri, resourceId, progressCallback, cancellationToken);
    }

    /// <summary>
    /// Returns true when registration completed without an error or was cancelled; thrown
    /// exceptions and failed DeploymentResults return false.
    /// </summary>
    public override bool RegisterInstalledResourcePackages(IEnumerable<string> resourceIds, CancellationToken cancellationToken)
    {
        bool success = false;

        PackageManager packageManager = new PackageManager();

        DeploymentResult? deploymentResult = null;
        bool registrationFailed = false;

        try
        {
            logger.LogInfo("Registering package update...");

            MSPackageId package = MSPackage.Current.Id;
            // Each id becomes a full name of the form
            // Name_{version}_neutral_{resourceId}_PublisherId, where Name, version and PublisherId
            // come from the current package.
            IEnumerable<string> resourceFullNames = resourceIds.Select(x => $"{package.Name}_{package.Version.ToSystemVersion()}_{ProcessorArchitecture.Neutral.ToString().ToLower()}_{x}_{package.PublisherId}");

            using var cts = new CancellationTokenSource();

            // The blocking WinRT call runs on a pool thread inside ExecuteWithTimeoutAsync with a
            // 15-minute limit. DeploymentOptions.ForceApplicationShutdown lets registration close
            // the running app.
            var task = AsyncMethodExecutor.ExecuteWithTimeoutAsync(async () => await Task.Run(() => packageManager.RegisterPackageByFullNameAsync(package.FullName, resourceFullNames, DeploymentOptions.ForceApplicationShutdown).AsTask(cts.Token).GetAwaiter().GetResult()), TimeSpan.FromMinutes(15)/* 15 minutes should be enough for this task */, cancellationToken/* ServiceHost cancellationToken will be cancelled when update is applied */);
            // Wait throws OperationCanceledException when the token fires. That leaves
            // deploymentResult null, and the finally block then reports success.
            task.Wait(cancellationToken);

            deploymentResult = task.Result;
        }
        catch (OperationCanceledException)
        {
            logger.LogInfo("ServiceHost cancellationToken was cancelled. That is indication the update was applied and we need to stop the current proccess to complete the registration");
        }
        catch (System.Runtime.InteropServices.COMException comException)
        {
            // Set so the finally block returns false without looking at deploymentResult.
            registrationFailed = true;
            logger.LogError(comException);

            telemetry.SendComException(comException);
        }
        catch (Exception ex)
        {
            registrationFailed = true;
            logger.LogError(ex);

            telemetry.SendException(ex);
        }
        finally
        {
            // A result that carries an error code or error text is treated as a failure.
            if (registrationFailed)
            {
                success = false;
            }
            else if (deploymentResult == null || (deploymentResult.ExtendedErrorCode == null && string.IsNullOrEmpty(deploymentResult.ErrorText)))
            {
                // Reached when there is no result (the cancellation path) or when the result has
                // neither an error code nor error text.
                logger.LogInfo("Package update registered successfully.");

                success = true;
            }
            else
            {
                success = false;
                logger.LogError($"PackageRegistration failed.\n DeploymentResult.ErrorText: {deploymentResult.ErrorText}\n DeploymentResult.ExtendedErrorCode: {deploymentResult?.ExtendedErrorCode?.Message}");

                // Telemetry sends the exception object when one exists, and otherwise only the
                // error text as an error message.
                if (deploymentResult.ExtendedErrorCode != null)
                {
                    telemetry.SendException(deploymentResult.ErrorText, deploymentResult.ExtendedErrorCode);
                }
                else
                {
                    telemetry.SendMessage(deploymentResult.ErrorText, SeverityLevel.Error);
                }
            }
        }

        return success;
    }

    private async Task InstallUsingPackageManager(Uri msixBundleUri, string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        uint lastReportedProgress = 0;

        logger.LogInfo($"{nameof(ResourcePackagesService)}: Installing {resourceId} using {nameof(PackageManager)}");

        cancellationToken.ThrowIfCancellationRequested();

        // Scales download progress into 0–90 and saves it in lastReportedProgress, which the
        // staging callback then builds on; a download at 100 gives 100 * 9 / 10 = 90.
        void onDownloadProgress(string name, uint progress)
        {
            // Reserve 10% for staging and registration
            lastReportedProgress = progress * 9 / 10;
            progressCallback(name, lastReportedProgress);
        }

        var packageManager = new PackageManager();

        var resourcePackage = await appInstallerResourcePackagesProvider.GetResourcePackageAsync(msixBundleUri, resourceId, onDownloadProgress, cancellationToken);

        // The Uri constructor requires resourcePackage.Path to be absolute; a relative path throws
        // here, before staging.
        Uri resourcePackageUri = new(resourcePackage.Path, UriKind.Absolute);

        // StagePackageAsync is given no dependency packages and no options.
        IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> operation =
            packageManager.StagePackageAsync(resourcePackageUri, Enumerable.Empty<Uri>(), DeploymentOptions.None);

        // Cancelling the caller's token cancels staging; disposing the registration on exit stops
        // later cancellations from reaching the finished operation.
        using var cancellationTokenRegistration = cancellationToken.Register(operation.Cancel);

        operation.Progress = (result, progress) =>
        {
            // Staging fills the space above the download share; after a full download at 90,
            // staging at 50 gives 90 + (100 - 90) * 50 / 100 = 95.
            progressCallback?.Invoke($"Staging {resourceId}", lastReportedProgress + (100 - lastReportedProgress) * progress.percentage / 100);
        };

        logger.LogInfo($"{nameof(ResourcePackagesService)}: Installing Resource Package {resourceId} for package {appInfoProvider.GetAppFamilyName()} using {nameof(PackageManager)}...");

        using var cts = new CancellationTokenSource();
        var deploymentResult = await operation.AsTask(cts.Token).ConfigureAwait(false);

        // A staging failure arrives as an exception stored in the result, not thrown by the await,
        // so it is rethrown here for the caller.
        if (deploymentResult.ExtendedErrorCode != null)
        {
            throw deploymentResult.ExtendedErrorCode;
        }
    }
}
