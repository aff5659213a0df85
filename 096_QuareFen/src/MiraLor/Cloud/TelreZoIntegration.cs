/*
 * Gives callers one place to query the local sync app and to start it. Queries run through
 * WithinCallTimeout, which bounds each call with a timeout linked to the caller's token. The
 * profile queries first require a compatible service version and fold every failure into (false,
 * null). IsUnderRoot decides whether a path lies in the sync root, both for the profile check and
 * for recording autosave sessions under a root-relative key. Starting the app runs the executable
 * on desktop installs and uses a protocol launch otherwise.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using QuareFen.Windows.Installations;
using QuareFen.Windows.Registries;
using MiraLor.Utils.UriProtocols;
using MiraLor.WCF;
using NativeWrappers.User;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    public class TelreZoIntegration : ITelreZoIntegration
    {
        private readonly ILogger logger;
        private readonly IAutoSaveSessionsStorage storage;
        private readonly IAppInstallStateChecker installStateChecker;
        private readonly ProductRegistries registries;
        private readonly TelreZoServiceWrapper telreZoService;
        private readonly TimeSpan callTimeout;

        /// <summary>
        /// Used by the public constructor; the internal one accepts any wrapper and timeout.
        /// </summary>
        internal static readonly TimeSpan DefaultCallTimeout = TimeSpan.FromSeconds(100);

        public TelreZoIntegration(ILogger logger, IAutoSaveSessionsStorage storage, IAppInstallStateChecker installStateChecker, ProductRegistries registries)
            : this(logger, storage, installStateChecker, registries, new TelreZoServiceWrapper(), DefaultCallTimeout)
        {
        }

        internal TelreZoIntegration(ILogger logger, IAutoSaveSessionsStorage storage, IAppInstallStateChecker installStateChecker, ProductRegistries registries, TelreZoServiceWrapper telreZoService, TimeSpan callTimeout)
        {
            this.logger = logger;
            this.storage = storage;
            this.installStateChecker = installStateChecker;
            this.registries = registries;
            this.telreZoService = telreZoService;
            this.callTimeout = callTimeout;
        }

        public Task<Result<SyncedFileResponce>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken)
        {
            return WithinCallTimeout((token) => telreZoService.TryGetSyncedFileByPath(account, path, token), cancellationToken);
        }

        public Task<Result<SyncedFileResponce>> TryGetLastKnownSyncedFileByPath(string account, string path, CancellationToken cancellationToken)
        {
            return WithinCallTimeout((token) => telreZoService.TryGetLastKnownSyncedFileByPath(account, path, token), cancellationToken);
        }

        public Task<Result<ProfileResponce>> IsFileInsideTelreZoSyncFolder(string filePath, CancellationToken cancellationToken)
        {
            // One timeout covers both the version query and the profile query.
            return WithinCallTimeout(async (token) => {
                var serviceIsCompatible = await telreZoService.IsServiceCompatible(token);
                if (!serviceIsCompatible)
                {
                    // An incompatible or unreachable service returns the same (false, null) as a
                    // file outside the sync root, so callers cannot tell these cases apart.
                    return new Result<ProfileResponce>(false, null);
                }
                var telreZoProfile = await telreZoService.TryGetTelreZoProfile(token);
                // Ordinal, case-insensitive prefix match on the sync root that must end at a
                // folder boundary.
                if (telreZoProfile.IsSuccess && IsUnderRoot(telreZoProfile.Response.SyncRoot, filePath))
                {
                    return telreZoProfile;
                }
                else
                {
                    return new Result<ProfileResponce>(false, null);
                }
            }, cancellationToken);
        }

        public Task<Result<SyncedFileResponce>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken)
        {
            return WithinCallTimeout((token) => telreZoService.TryGetSyncedFileByKey(account, key, token), cancellationToken);
        }

        public Task<Result<ProfileResponce>> TryGetTelreZoProfile(CancellationToken cancellationToken)
        {
            return WithinCallTimeout(async (token) => {
                var serviceIsCompatible = await telreZoService.IsServiceCompatible(token);
                if (!serviceIsCompatible)
                    return new Result<ProfileResponce>(false, null);
                var telreZoProfile = await  telreZoService.TryGetTelreZoProfile(token);
                if (telreZoProfile.IsSuccess)
                    return telreZoProfile;
                else
                    return new Result<ProfileResponce>(false, null);
                }, cancellationToken);
        }

        public bool IsTelreZoInstalled()
        {
            return installStateChecker.IsTelreZoInstalled(DeploymentTypeDetector.DeploymentType);
        }

        public Task<Result<SyncPausedResponce>> TryGetTelreZoIsPaused(CancellationToken cancellationToken)
        {
            return WithinCallTimeout((token) => telreZoService.TryGetTelreZoIsPaused(token), cancellationToken);
        }

        public async Task StartTelreZo()
        {
            // The desktop path reads the registry and starts a process synchronously, so it runs
            // on a pool thread; the protocol launcher already returns a task.
            if (DeploymentTypeDetector.DeploymentType.IsDesktop())
            {
                await Task.Run(() => StartDesktopTelreZo());
            }
            else
            {
                await StatPackageTelreZo();
            }
        }

        public bool TryAddOrUpdateAutoSaveSession(string syncRoot, string filePath, string checksum)
        {
            if (IsUnderRoot(syncRoot, filePath))
            {
                // Example: root C:\Sync and file C:\Sync\docs\a.txt give \docs\a.txt, which is
                // trimmed to docs\a.txt. A root that ends in a separator gives the same key, and a
                // file equal to the root gives an empty key.
                var path = filePath.Substring(syncRoot.Length, filePath.Length - syncRoot.Length).TrimStart(Path.DirectorySeparatorChar);
                storage.AddOrUpdateSession(path, checksum);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example with root C:\Sync: C:\Sync\a.txt matches because the next character is a
        /// separator, and C:\Sync matches by equal length. C:\SyncOld\a.txt fails because the next
        /// character is O. A root that ends in either separator matches any path starting with it.
        /// </summary>
        private static bool IsUnderRoot(string root, string path)
        {
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return false;
            return path.Length == root.Length
                || root.EndsWith(Path.DirectorySeparatorChar.ToString())
                || root.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                || path[root.Length] == Path.DirectorySeparatorChar
                || path[root.Length] == Path.AltDirectorySeparatorChar;
        }

        /// <summary>
        /// The timeout is checked only after the call returns. A timed-out wrapper call comes back
        /// as a failed result rather than an exception, because CallService catches its exceptions.
        /// No warning is logged when the caller's own token caused the cancellation. The result is
        /// returned unchanged either way.
        /// </summary>
        private async Task<Result<T>> WithinCallTimeout<T>(Func<CancellationToken, Task<Result<T>>> call, CancellationToken cancellationToken)
        {
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeout.CancelAfter(callTimeout);
                var result = await call.Invoke(timeout.Token);
                if (!result.IsSuccess && timeout.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
                {
                    logger.LogWarn("TelreZo took the call and did not answer before it timed out.");
                }
                return result;
            }
        }

        private Task StatPackageTelreZo()
        {
            // Non-desktop installs are started by launching the Drive module's URI protocol rather
            // than a file path.
            var appClrBridgeProtocolLauncher = new ProtocolLauncher();
            return appClrBridgeProtocolLauncher.Launch(QuareFen.Modules.Modules.Drive);
        }

        private void StartDesktopTelreZo()
        {
            registries.TryReadTelreZoInstallLocation(out var installationFolder);

            var telreZoFileName = Path.Combine(installationFolder, "TelreZo.exe");

            var startInfo = new ProcessStartInfo
            {
                FileName = telreZoFileName,
                UseShellExecute = true
            };

            // With UseShellExecute, Process.Start can return null when it starts no new process.
            // Only a started process gets AllowSetForegroundWindow, which lets it bring its window
            // to the front.
            using (var process = Process.Start(startInfo))
            {
                if (process != null)
                {
                    var isAllowed = User32.AllowSetForegroundWindow(process.Id);
                }
            }
        }
    }
}
