/*
 * Registers a folder as a Windows cloud-files sync root through StorageProviderSyncRootManager,
 * with an id taken from the base class GetSyncRootId for the current deployment type.
 * TryRegisterSyncRoot first reads any registration already on the folder. If there is none, it
 * registers. If the id matches this deployment, it re-registers only when the path differs or the
 * registered version is legacy. If the id belongs to the personal deployment, it unregisters that
 * root, runs a registry cleanup batch file and registers again. Any other owner causes a failure.
 * Errors are wrapped in SyncRootRegistrationException, and the public Try methods log them and
 * return false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen;
using QuareFen.Platform;
using QuareFen.Utils;
using QuareFen.Windows;
using Synchronizer.FileSystem;
using SynchronizerApp.Configurations;
using SynchronizerApp.Exceptions;

namespace SynchronizerApp.SystemIntegration
{
    public class PackageExplorerIntegration : ExplorerIntegration, IExplorerIntegration
    {
        private const string ProviderName = "TelreZo";

        /// <summary>
        /// Captured once from the deployment context, so every id this instance computes uses the
        /// same deployment type.
        /// </summary>
        private readonly DeploymentType deploymentType;
        private readonly ILogger logger;
        private readonly IAppConfig appConfig;
        private readonly IFileSystemFacade fileSystem;

        public PackageExplorerIntegration(IDeploymentContext deploymentContext, ILogger logger, IAppConfig appConfig, IFileSystemFacade fileSystem)
        {
            this.deploymentType = deploymentContext.DeploymentType;
            this.logger = logger;
            this.appConfig = appConfig;
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Builds the registration from the folder, the current app version, the icon path and the
        /// sync root id, and stores the id as UTF-8 bytes in the Context field. Any failure,
        /// including a path that can't be opened as a StorageFolder, is rethrown as
        /// SyncRootCannotBeRegistered.
        /// </summary>
        private async Task Register(string syncFolderPath)
        {
            try
            {
                // The id has the form "TelreZo!<user SID>!<tag>", so each Windows user and
                // deployment type gets its own sync root.
                var syncRootId = this.GetSyncRootId(this.deploymentType);
                var version = ApplicationVersion.GetCurrentApplicationVersion().ToString();
                var folder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(path: syncFolderPath);
                var contextBytes = Windows.Security.Cryptography.CryptographicBuffer.ConvertStringToBinary(syncRootId, Windows.Security.Cryptography.BinaryStringEncoding.Utf8);

                this.logger.LogInfo($"Registering sync root with id: {syncRootId}");

                // Falls back to a single-space string when the icon file is missing.
                var iconResource = GetIconResource();

                Windows.Storage.Provider.StorageProviderSyncRootManager.Register(new Windows.Storage.Provider.StorageProviderSyncRootInfo
                {
                    AllowPinning = false,
                    DisplayNameResource = PackageExplorerIntegration.ProviderName,
                    HardlinkPolicy = Windows.Storage.Provider.StorageProviderHardlinkPolicy.None,
                    HydrationPolicy = Windows.Storage.Provider.StorageProviderHydrationPolicy.Full,
                    HydrationPolicyModifier = Windows.Storage.Provider.StorageProviderHydrationPolicyModifier.None,
                    Id = syncRootId,
                    InSyncPolicy = Windows.Storage.Provider.StorageProviderInSyncPolicy.PreserveInsyncForSyncEngine,
                    PopulationPolicy = Windows.Storage.Provider.StorageProviderPopulationPolicy.AlwaysFull,
                    ProtectionMode = Windows.Storage.Provider.StorageProviderProtectionMode.Unknown,
                    Version = version,
                    IconResource = iconResource,
                    ShowSiblingsAsGroup = false,
                    RecycleBinUri = null,
                    Context = contextBytes,
                    Path = folder,
                });

                // Wait for explorer to display sync root registration
                await Task.Delay(1000);
            }
            catch (Exception ex)
            {
                throw new SyncRootRegistrationException(RegistrationError.SyncRootCannotBeRegistered, "Could not register the sync root", ex);
            }
        }

        /// <summary>
        /// Swallows the SyncRootCannotBeUnRegistered exception from the core method, logs it and
        /// reports the result as a bool.
        /// </summary>
        public bool TryUnregisterSyncRoot()
        {
            try
            {
                this.UnregisterSyncRootCore();
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError("Could not unregister the sync root", ex);
                return false;
            }
        }

        private void UnregisterSyncRootCore()
        {
            var syncRootId = this.GetSyncRootId(this.deploymentType);

            this.UnregisterSyncRootCore(syncRootId);
        }

        /// <summary>
        /// The overload that takes an id lets TryRegisterSyncRoot remove a root owned by another
        /// deployment type, not only the current one.
        /// </summary>
        private void UnregisterSyncRootCore(string id)
        {
            try
            {
                Windows.Storage.Provider.StorageProviderSyncRootManager.Unregister(id);
            }
            catch (Exception ex)
            {
                throw new SyncRootRegistrationException(RegistrationError.SyncRootCannotBeUnRegistered, "Could not unregister the sync root", ex);
            }
        }

        public void SetRootFolderIcon(string folderPath)
        {
        }

        /// <summary>
        /// Returns true when the folder ends up registered for this deployment and false on any
        /// logged failure.
        /// </summary>
        public async Task<bool> TryRegisterSyncRoot(string rootPath)
        {
            Windows.Storage.Provider.StorageProviderSyncRootInfo info = null;

            try
            {
                var rootFolder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(path: rootPath);
                // A folder that can't be opened or isn't a sync root lands in the catch below, and
                // both cases are treated as unregistered.
                info = Windows.Storage.Provider.StorageProviderSyncRootManager.GetSyncRootInformationForFolder(rootFolder);
            }
            catch
            {
                // The folder is not registered as a sync root.
                info = null;
            }

            try
            {
                if (info == null)
                {
                    await this.Register(rootPath);
                }
                else
                {
                    var syncRootId = this.GetSyncRootId(this.deploymentType);

                    // The registered sync root matches the current version of the app.
                    if (info.Id == syncRootId)
                    {
                        // The path check is an ordinal string comparison, so a change only in
                        // letter case or a trailing separator also triggers re-registration.
                        if ((info.Path.Path != rootPath) || this.IsLegacySyncRootIconRegistration(info))
                        {
                            // The unregister result is ignored; a failure is logged inside
                            // TryUnregisterSyncRoot and registration is attempted anyway.
                            this.TryUnregisterSyncRoot();
                            await this.Register(rootPath);
                        }
                    }
                    else if (info.Id == this.GetSyncRootId(DeploymentType.Personal))
                    {
                        // If the current sync root belongs to the personal version, we need to clean all the registry and unregister it.
                        //  The personal version will be removed by the user (if we don't remove it, we will end up with 2 TelreZo folders,
                        //  one for the personal version and one for the store version).
                        this.UnregisterSyncRootCore(id: info.Id);
                        // CleanRegistries never throws, so registration goes ahead even when the
                        // cleanup script fails.
                        await this.CleanRegistries();
                        await this.Register(rootPath);
                    }
                    else
                    {
                        // This is caught by the handler below, so the caller sees false and a
                        // logged error rather than the exception.
                        throw new SyncRootRegistrationException(RegistrationError.SyncRootRegisteredByOtherSyncProvider, "Sync root has already been registered by other sync provider!");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError("Could not register the sync root", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs CleanMsiRegistries.bat through the shell in a hidden window on a thread-pool
        /// thread. It waits at most 3 seconds. On a timeout it only logs, and leaves the process
        /// running.
        /// </summary>
        private async Task CleanRegistries()
        {
            try
            {
                await Task.Run(() =>
                {
                    var processStartInfo = new ProcessStartInfo("CleanMsiRegistries.bat")
                    {
                        UseShellExecute = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    using (var process = Process.Start(processStartInfo))
                    {
                        if (!process.WaitForExit(TimeSpan.FromSeconds(3)))
                        {
                            this.logger.LogError("CleanMsiRegistries.bat does not exited on time!");
                        }
                    }
                });               
            }
            catch (Exception ex)
            {
                this.logger.LogError("Clean registries failed", ex);
            }
        }

        /// <summary>
        /// Uses the configured app icon path only if the file exists there, which is the file
        /// TelreZoResourceStorage.ExportToLocalAppData copies to the same path.
        /// </summary>
        private string GetIconResource()
        {
            var iconPath = this.appConfig.GetAppIconPath();

            if (this.fileSystem.FileExists(iconPath))
            {
                return iconPath;
            }

            this.logger.LogWarn("App icon not found! Register sync root with default icon");

            return " ";
        }

        private bool IsLegacySyncRootIconRegistration(Windows.Storage.Provider.StorageProviderSyncRootInfo info)
        {
            // The custom sync root icon was registered only in the store beta version (4.1.61702) 
            //  and we need to force a re-registration to update the icon in those cases 

            try
            {
                // A version that doesn't parse falls through and returns false, so no
                // re-registration is forced.
                if (Version.TryParse(info.Version, out var version))
                {
                    var betaVersion = new Version(4, 1, 61702, 0);
                    return version <= betaVersion;
                }
            }
            catch (Exception ex)
            {
                logger.LogError($"Could not parse registered sync root version", ex);
            }

            return false;
        }
    }
}
