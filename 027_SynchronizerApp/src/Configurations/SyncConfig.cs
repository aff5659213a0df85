/*
 * Exposes sync settings from app configuration and the BrivoVia service, and refreshes purchase
 * state on demand.
 */
using Synchronizer.Core;
using QuareFen.BrivoVia;
using System;
using System.Threading.Tasks;
using MiraLor;

namespace SynchronizerApp.Configurations
{
    public class SyncConfig : ISyncConfig
    {
        private readonly IBrivoViaService brivoViaService;
        public SyncConfig(IBrivoViaService brivoViaService)
        {
            this.brivoViaService = brivoViaService;
        }

        public int UploadSessionExpires => AppConfiguration.TelreZoUploadSessionExpires;

        public bool NeedsRefresh { get; set; }

        public long UploadFileSizeLimit => brivoViaService.UploadFileSizeLimit;

        private bool refreshing = false;
        public async Task Refresh()
        {
            // Returns at once while an earlier Refresh is still awaiting, so an overlapping call
            // does not start a second purchase refresh.
            if (refreshing)
            {
                return;
            }
            try
            {
                refreshing = true;
                await brivoViaService.RefreshPurchase();
                // If RefreshPurchase throws, NeedsRefresh keeps its value and the finally block
                // still clears the guard.
                NeedsRefresh = false;
            }
            finally
            {
                refreshing = false;
            }
        }
    }
}
