/*
 * Installs an external package by id through the Windows Package Manager COM API, reports its
 * progress through an event and wraps the attempt in a telemetry transaction.
 * TryInstallExternalPackage calls Install. Install takes the running operation from
 * InstallInternal, forwards its progress to InstallationProgress and awaits the result. If the COM
 * path throws for the WebView2 id, the separate WebView2 installer is tried before giving up.
 * Failures and cancellation are logged, recorded on the transaction and turned into a false
 * result, and exceptions are reported through SendExceptionToTelemetry.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Windows.Foundation;
using Microsoft.Management.Deployment;

namespace QuareFen.Windows.Packages
{
    public class ExternalPackageInstaller : IExternalPackageInstaller
    {
        /// <summary>
        /// Fixed value set as CorrelationData on every InstallOptions that InstallInternal builds.
        /// </summary>
        private const string DefaultCorrelationData = "CorrelationData";
        /// <summary>
        /// Raised from the progress callback attached in Install, carrying the package id with the
        /// download and installation progress values reported by the package manager.
        /// </summary>
        public event EventHandler<ExternalPackageInstallationProgressEventArgs>? InstallationProgress;
        /// <summary>
        /// Creates the package manager COM objects used by InstallInternal; a null result for the
        /// manager, options or filter becomes an InvalidOperationException there.
        /// </summary>
        private readonly IComInstanceProvider comInstanceProvider;
        /// <summary>
        /// Used only as the fallback when the COM install of the WebView2 id fails.
        /// </summary>
        private readonly IWebView2Installer webView2Installer;
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;

        public ExternalPackageInstaller(IComInstanceProvider comInstanceProvider, IWebView2Installer webView2Installer, ITelemetry telemetry, ILogger logger)
        {
            this.comInstanceProvider = comInstanceProvider;
            this.webView2Installer = webView2Installer;
            this.telemetry = telemetry;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true when the package was installed by the COM path or, for WebView2, by the
        /// fallback, and false on cancellation or any failure, so exceptions from either path never
        /// reach the caller. Example: a non-WebView2 id finishes with a non-Ok status, so Install
        /// throws and the exception is rethrown to the outer handler, which logs it, sends it to
        /// telemetry, finishes the transaction as InternalError and returns false.
        /// </summary>
        public async Task<bool> TryInstallExternalPackage(string packageId, CancellationToken cancellationToken)
        {
            // Declared outside the try so the outer handlers can finish it; it stays null if
            // StartTransaction itself throws, which is why those handlers use null-conditional
            // calls.
            ITransaction? transaction = null;
            try
            {
                transaction = telemetry.StartTransaction("ExternalPackageInstall", packageId);
                ISpan comInstallSpan = transaction.StartChild("install.externalPackage.com");
                comInstallSpan.SetTag("methodUsed", "com");
                try
                {

                    logger.LogInfo("ExternalPackageInstaller: Installation begin");
                    await Install(packageId, cancellationToken);
                    comInstallSpan.SetTag("methodUsed", "com");
                    comInstallSpan.Finish();
                    transaction.Finish();
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // Re-throw outer handling below will log/finish.
                    throw;
                }
                catch (Exception ex)
                {
                    // COM install failed - try fallback for WebView2 only
                    comInstallSpan.Finish(ex);
                    logger.LogInfo("COM installation failed with error.", ex);
                    // Only the WebView2 id has a second install route; any other id rethrows
                    // below.
                    if (packageId == ExternalPackageNames.WebView2)
                    {
                        logger.LogInfo("Falling back to old fashioned MSI installation method");
                        var msiDownloadSpan = transaction.StartChild("install.webView2.msi");
                        msiDownloadSpan.SetTag("methodUsed", "webview2msi");
                        try
                        {

                            // This route takes no cancellation token, so cancelling after the COM
                            // failure does not stop it.
                            await webView2Installer.InstallWebView2();
                            msiDownloadSpan.Finish();
                            transaction.Finish();
                            logger.LogInfo("Package installed successfully");
                            return true;
                        }
                        catch (Exception fallbackEx)
                        {
                            logger.LogError("Old fashioned MSI installation method failed.", fallbackEx);

                            // Fallback also failed - finish the span with error and propagate
                            msiDownloadSpan.Finish(fallbackEx);
                            // Rethrows the fallback error, not the COM error, to the outer
                            // handler, which reports it and returns false.
                            throw;
                        }
                    }
                    else
                    {
                        // Rethrows the original COM exception with its stack trace preserved, so
                        // the outer handler logs and reports it; the return after it is never
                        // reached and exists only because the language requires a return on every
                        // path.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                        return false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation requested through the token passed to AsTask ends here: the
                // transaction is marked Cancelled and nothing is reported as an exception.
                logger.LogInfo($"ExternalPackageInstaller: Installation of {packageId} was canceled.");
                transaction?.Finish(SpanStatus.Cancelled);
            }
            catch (Exception ex)
            {
                logger.LogError($"ExternalPackageInstaller: Failed installing Package {packageId}", ex);
                // The transaction is attached to the telemetry scope so the exception report is
                // linked to this install attempt.
                telemetry.WithScope(scope =>
                {
                    scope.Transaction = transaction;
                    SendExceptionToTelemetry(ex);
                });
                transaction?.Finish(ex, SpanStatus.InternalError);
            }
            return false;
        }

        /// <summary>
        /// Starts the install through InstallInternal, forwards each progress report to
        /// InstallationProgress and awaits completion with the caller's token. Any status other
        /// than Ok becomes an InvalidOperationException carrying the status and both error codes,
        /// and TryInstallExternalPackage treats it like any other COM failure.
        /// </summary>
        private async Task Install(string packageId, CancellationToken cancellationToken)
        {
            IAsyncOperationWithProgress<InstallResult, InstallProgress> result = InstallInternal(packageId);
            result.Progress = (result, progress) =>
            {
                logger.LogInfo($"ExternalPackageInstaller: Installation progress {packageId}; Download: {progress.DownloadProgress}; Install: {progress.InstallationProgress}");
                InstallationProgress?.Invoke(this, new ExternalPackageInstallationProgressEventArgs(packageId, progress.DownloadProgress, progress.InstallationProgress));
            };

            // AsTask ties the token to the WinRT operation, so cancelling the token requests
            // cancellation of the install and surfaces here as OperationCanceledException;
            // ConfigureAwait(false) means the code after the await does not resume on the captured
            // context.
            var installResult = await result.AsTask(cancellationToken).ConfigureAwait(false);

            logger.LogInfo($"ExternalPackageInstaller: Installation completed with status {installResult.Status}");

            if (installResult.Status != InstallResultStatus.Ok)
            {
                throw new InvalidOperationException($"ExternalPackageInstaller: Package {packageId} installation failed unexpectedly. Status: {installResult.Status}; InstallerErrorCode: {installResult.InstallerErrorCode}; ExtendedErrorCode: {installResult.ExtendedErrorCode}");
            }
        }

        /// <summary>
        /// Runs the lookup steps synchronously and starts the install without awaiting it. It
        /// creates a PackageManager, connects to the predefined DesktopFrameworks catalog, finds
        /// the package by exact id and calls InstallPackageAsync with silent, forced options that
        /// accept agreements. A null or non-Ok result at any step throws InvalidOperationException,
        /// and a null or empty id throws ArgumentNullException; the caller's COM-failure handling
        /// receives all of these.
        /// </summary>
        private IAsyncOperationWithProgress<InstallResult, InstallProgress> InstallInternal(string packageId)
        {
            if (string.IsNullOrEmpty(packageId))
            {
                throw new ArgumentNullException(nameof(packageId));
            }

            var packageManager = comInstanceProvider.CreateInstance<PackageManager>() ?? throw new InvalidOperationException("Failed to Create instance of PackageManager");

            ConnectResult connectResult = (packageManager.GetPredefinedPackageCatalog(Microsoft.Management.Deployment.PredefinedPackageCatalog.DesktopFrameworks)
                                           ?? throw new InvalidOperationException("GetPredefinedPackageCatalog returned null")).Connect()
                                          ?? throw new InvalidOperationException("catalog.Connect returned null");
            logger.LogInfo($"connectResult.Status: {connectResult.Status}");
            logger.LogInfo($"connectResult.ExtendedErrorCode: {connectResult.ExtendedErrorCode}");

            // Connect can return a result without a catalog, so the status and extended error go
            // into the message to tell such failures apart in logs.
            if (connectResult.PackageCatalog == null)
            {
                throw new InvalidOperationException($"PackageCatalog.Connect() failed to establish an internet connection and returned null PackageCatalog. Status: {connectResult.Status}; ExtendedErrorCode: {connectResult.ExtendedErrorCode}; StackTrace: {connectResult.ExtendedErrorCode.StackTrace}");
            }

            var findPackagesOptions = comInstanceProvider.CreateInstance<FindPackagesOptions>() ?? throw new InvalidOperationException("Failed to Create instance of FindPackagesOptions");
            var filter = comInstanceProvider.CreateInstance<PackageMatchFilter>() ?? throw new InvalidOperationException("Failed to Create instance of PackageMatchFilter");
            filter.Field = PackageMatchField.Id;
            filter.Value = packageId;
            // Exact match, so an id that is the start of other package ids finds only the
            // requested package; only the first match is installed.
            filter.Option = PackageFieldMatchOption.EqualsCaseInsensitive;
            findPackagesOptions.Filters.Add(filter);

            FindPackagesResult findResult = connectResult.PackageCatalog.FindPackages(findPackagesOptions) ?? throw new InvalidOperationException("connectResult.PackageCatalog returned null");

            if (findResult.Status != FindPackagesResultStatus.Ok)
            {
                throw new InvalidOperationException($"Failed to find package catalog. Status: {findResult.Status}; Error code: {findResult.ExtendedErrorCode}");
            }

            // An empty match list throws here, so the install below always receives a catalog
            // package.
            MatchResult? packageMatch = findResult.Matches.FirstOrDefault() ?? throw new InvalidOperationException($"ExternalPackageInstaller: Failed to find package with Id: {packageId}");

            logger.LogInfo($"ExternalPackageInstaller: Found package Id: {packageMatch.CatalogPackage.Id}; Name: {packageMatch.CatalogPackage.Name}");

            InstallOptions installOptions = comInstanceProvider.CreateInstance<InstallOptions>()!;

            //add to assume acceptance, i.e) (AcceptPackageAgreements = true)
            installOptions.AcceptPackageAgreements = true;

            //add ExternalCorrelationId
            installOptions.CorrelationData = DefaultCorrelationData;

            //which to overwrite and install again
            installOptions.Force = true;

            //install silently
            installOptions.PackageInstallMode = PackageInstallMode.Silent;

            // The operation is returned without being awaited; Install attaches the progress
            // handler and awaits it.
            IAsyncOperationWithProgress<InstallResult, InstallProgress> installProgress = packageManager.InstallPackageAsync(packageMatch.CatalogPackage, installOptions!)!;
            return installProgress;
        }

        /// <summary>
        /// COMException instances go to the dedicated COM report; every other exception goes to the
        /// general report.
        /// </summary>
        private void SendExceptionToTelemetry(Exception exception)
        {
            if (exception is COMException comException)
            {
                telemetry.SendComException(comException);
            }
            else
            {
                telemetry.SendException(exception);
            }
        }
    }
}
