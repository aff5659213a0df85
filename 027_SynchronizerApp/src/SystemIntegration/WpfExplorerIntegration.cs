using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using SynchronizerApp.SystemRegistry;
using Synchronizer.WindowsIntegration.FileExplorer;

namespace SynchronizerApp.SystemIntegration
{
    using System;

    /// <summary>
    /// Explorer integration that works through a navigation pane shortcut and the sync root
    /// provider registry instead of the storage provider API.
    /// </summary>
    public class WpfExplorerIntegration : IExplorerIntegration
    {
        private readonly NavigationPaneShortcut navigationPaneShortcut;
        private readonly SyncRootProviderRegistry syncRootProviderRegister;
        private readonly ExplorerRestarter explorerRestarter;
        private readonly FolderCustomSettings folderCustomSettings;
        private readonly ILogger logger;

        public WpfExplorerIntegration(ILogger logger, DeploymentContext deploymentContext)
        {
            this.navigationPaneShortcut = new NavigationPaneShortcut();
            this.syncRootProviderRegister = new SyncRootProviderRegistry(deploymentContext);
            this.explorerRestarter = new ExplorerRestarter(logger);
            this.folderCustomSettings = new FolderCustomSettings();
            this.logger = logger;
        }

        /// <summary>
        /// Tries to unregister the sync root from the system.
        /// </summary>
        /// <returns>True or false value that indicated if the operation was completed with success.</returns>
        public bool TryUnregisterSyncRoot()
        {
            // The shortcut is deleted first; if it fails, the registry entry is left registered.
            try
            {
                this.navigationPaneShortcut.Delete();
                this.syncRootProviderRegister.Unregister();
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError("Remove Explorer Integration failed: ", ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the icon for the sync root folder icon.
        /// </summary>
        /// <param name="folderPath">
        /// Absolute path to the root folder of the sync root.
        /// </param>
        public void SetRootFolderIcon(string folderPath)
        {
            this.folderCustomSettings.SetRootFolderIcon(folderPath);
        }

        /// <summary>
        /// Registration always reports success here without doing any work.
        /// </summary>
        public Task<bool> TryRegisterSyncRoot(string rootPath)
        {
            return Task.FromResult(true);
        }
    }
}
