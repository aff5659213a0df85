/*
 * Combines sync-root registration and the navigation pane shortcut into one setup call and one
 * teardown call, logging any exception instead of passing it on.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;

namespace SynchronizerApp.SystemRegistry
{
    public class ExplorerIntegration
    {
        private readonly NavigationPaneShortcut navigationPaneShortcut;
        private readonly SyncRootProviderRegistry syncRootProviderRegister;
        private readonly ILogger logger;

        public ExplorerIntegration(ILogger logger)
        {
            navigationPaneShortcut = new NavigationPaneShortcut();
            syncRootProviderRegister = new SyncRootProviderRegistry();
            this.logger = logger;
        }

        public void Integrate(string syncFolderPath)
        {
            try
            {
                // If sync-root registration throws, the shortcut is not created, and the failure
                // only appears in the log.
                syncRootProviderRegister.RegisterAsSyncRootProvider(syncFolderPath);
                navigationPaneShortcut.Create(syncFolderPath);
            }
            catch (Exception ex)
            {
                logger.LogError("Explorer Integration failed: ", ex);
            }
        }

        public void Remove()
        {
            try
            {
                // Removal runs in the opposite order to Integrate; a throw from Delete skips
                // Unregister.
                navigationPaneShortcut.Delete();
                syncRootProviderRegister.Unregister();
            }
            catch (Exception ex)
            {
                logger.LogError("Remove Explorer Integration failed: ", ex);
            }
        }
    }
}
