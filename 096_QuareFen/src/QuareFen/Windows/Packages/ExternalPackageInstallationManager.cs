/*
 * Lets only one process at a time install a given external package. It checks the installed
 * version, then takes a machine-wide named semaphore for that package id without waiting. After
 * taking it, it checks again, runs the installer and releases the semaphore. Failures after the
 * first check are logged and sent to telemetry, and the method reports false instead of throwing.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages
{
    public class ExternalPackageInstallationManager : IExternalPackageInstallationManager
    {
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;
        private readonly IExternalPackageInstallationDetector externalPackageInstallationDetector;
        private readonly IExternalPackageInstaller externalPackageInstaller;

        public ExternalPackageInstallationManager(
            IExternalPackageInstallationDetector externalPackageInstallationDetector,
            IExternalPackageInstaller externalPackageInstaller,
            ITelemetry telemetry,
            ILogger logger)
        {
            this.externalPackageInstallationDetector = externalPackageInstallationDetector;
            this.externalPackageInstaller = externalPackageInstaller;
            this.telemetry = telemetry;
            this.logger = logger;
        }

        #region Implementation of IExternalPackageInstallationManager
        public async Task<bool> TryInstallPackage(
            string packageId,
            Version versionToInstall,
            CancellationToken cancellationToken)
        {
            // A sufficient version already present returns true without touching the semaphore. An
            // unsupported package id throws from here, outside the try blocks.
            if (IsInstalled(packageId, versionToInstall))
            {
                logger.LogInfo($"{nameof(ExternalPackageInstallationManager)}: Package {packageId} is already installed");
                return true;
            }

            bool success = false;

            try
            {
                logger.LogInfo($"{nameof(ExternalPackageInstallationManager)}: Acquiring semaphore");

                // The Global\ prefix makes the name visible across sessions, and including the
                // package id lets different packages install in parallel. Counts of 1 and 1 make
                // it act as a lock; if the name already exists, the existing semaphore is opened
                // with its current count.
                using (var semaphore = new Semaphore(1, 1, $"Global\\{nameof(ExternalPackageInstallationManager)}_{packageId}"))
                {
                    var acquired = false;
                    try
                    {
                        // Waits zero milliseconds, so a held semaphore makes this call return
                        // false at once instead of queueing behind the other installer.
                        acquired = TryAcquireSemaphore(semaphore);
                        if (acquired)
                        {
                            logger.LogInfo($"{nameof(ExternalPackageInstallationManager)}: Semaphore acquired.");

                            // A package could be installed while the thread was wainting for the semaphore
                            if (IsInstalled(packageId, versionToInstall))
                            {
                                logger.LogInfo($"{nameof(ExternalPackageInstallationManager)}: Package {packageId} is already installed");
                                // Returning here still runs the finally block, so the semaphore is
                                // released.
                                return true;
                            }

                            success = await externalPackageInstaller.TryInstallExternalPackage(
                                packageId,
                                cancellationToken).ConfigureAwait(false);
                        }
                        else
                        {
                            logger.LogWarn($"{nameof(ExternalPackageInstallationManager)}: Another process is already installing {packageId}. Skipping.");

                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        // Installer exceptions end up here, leaving success false.
                        logger.LogError($"{nameof(ExternalPackageInstallationManager)}: Unexpected error occurred durring installation of {packageId} package", e);
                        telemetry.SendException(e, false);
                    }
                    finally
                    {
                        // Releasing without having acquired would raise the count above its
                        // maximum of 1, so a release only follows a successful wait.
                        if (acquired)
                        {
                            // A semaphore has no owning thread, so releasing it after the await,
                            // possibly on another thread, is allowed.
                            TryReleaseSemaphore(semaphore);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from creating or opening the named semaphore land here and leave the
                // result false.
                logger.LogError($"{nameof(ExternalPackageInstallationManager)}: Failed to create semaphore.", e);
                telemetry.SendException(e, false);
            }

            return success;
        }

        private bool TryAcquireSemaphore(Semaphore semaphore)
        {
            bool success = false;
            try
            {
                success = semaphore.WaitOne(0);
            }
            catch (Exception e)
            {
                telemetry.SendException(e, false);
                logger.LogError("Failed to acquire semaphore", e);
            }

            return success;
        }

        private bool TryReleaseSemaphore(Semaphore semaphore)
        {
            bool success = false;
            try
            {
                semaphore.Release();
                success = true;
            }
            catch (Exception e)
            {
                telemetry.SendException(e, false);
                logger.LogError("Failed to release semaphore", e);
            }

            return success;
        }

        public bool IsInstalled(string packageId, Version versionToInstall)
        {
            logger.LogInfo($"{nameof(ExternalPackageInstallationManager)}: Verifiyng if package {packageId} with version {versionToInstall} is installed");
            bool installed = false;
            if (externalPackageInstallationDetector.IsPackageInstalled(packageId, out Version installedVersion))
            {
                // Only a version at or above the requested one counts as installed: 1.2.0 against
                // 1.1 gives true, and 1.0 against 1.2 gives false. A detector that reports not
                // installed yields false regardless of version.
                installed = installedVersion >= versionToInstall;
            }

            return installed;
        }

        #endregion
    }
}
