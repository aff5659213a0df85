/*
 * Shares a synced file by public link. ShareFile turns the full path into a path relative to the
 * current SyncUser and looks up the synced node for it. It then hands the rest to ExecuteShareLink
 * on the UI dispatcher and does not wait for it. ExecuteShareLink requests a read-only public link
 * for the node's cloud key, copies the link to the clipboard and shows a toast that reports
 * success or failure with the relative path. SyncUser must be set before ShareFile is called.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Localization;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Storage.Contracts;
using Synchronizer.WCF.Services;
using Synchronizer.WCF.Services.Exceptions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SynchronizerApp.Services
{
    public class FileShareService : IFileShareService
    {
        private readonly IFiles files;
        private readonly ILogger logger;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly IDispatcher uiDispatcher;
        private readonly ToastNotificationsService toastNotificationsService;

        public FileShareService(
            IFiles files,
            ISyncedNodeRepository syncedNodeRepository,
            IDispatcher uiDispatcher,
            ToastNotificationsService toastNotificationsService,
            ILogger logger)
        {
            this.files = files;
            this.syncedNodeRepository = syncedNodeRepository;
            this.uiDispatcher = uiDispatcher;
            this.toastNotificationsService = toastNotificationsService;
            this.logger = logger;
        }

        /// <summary>
        /// Settable from outside; ShareFile reads it once into a local, so a later change does not
        /// affect a share already in progress.
        /// </summary>
        public ISyncUser SyncUser { get; set; }

        public void ShareFile(string fullPath, CancellationToken ct)
        {
            ISyncUser syncUser = SyncUser;
            if (syncUser == null)
            {
                throw new InvalidOperationException("SyncUser is not initialized");
            }

            var relativePath = syncUser.GetRelativePath(fullPath);
            var node = syncedNodeRepository.GetNodeByRelativeLocalPath(relativePath);
            if (node == null)
            {
                throw new FileNotSyncedException("File is not synced");
            }

            // Errors above are thrown on the caller's thread. From here on the work runs later on
            // the UI thread, where WPF's Clipboard must be used, and ShareFile returns before the
            // link exists.
            uiDispatcher.InvokeAsync(async () =>
            {
                await ExecuteShareLink(syncUser, node, relativePath, ct);
            }).Forget(logger);
        }

        private async Task ExecuteShareLink(ISyncUser syncUser, Synchronizer.Common.SyncedNode node, string relativePath, CancellationToken ct)
        {
            // Stays null when the request throws, so a failed call and an empty result both lead
            // to the failure toast.
            string link = null;
            try
            {
                link = await files.SharePubliclyWithAccess(syncUser.User.Account, syncUser.User.Token, new FileId { Account = syncUser.User.Account, Key = node.Cloud.Key }, ShareAccess.Read, ct);
            }
            catch
            {
            }

            try
            {
                string message;
                if (string.IsNullOrEmpty(link))
                {
                    message = string.Format(LocalizersRegistry.Localize("OSS_ShareFileFailed"), relativePath);
                }
                else
                {
                    Clipboard.SetText(link);
                    message = string.Format(LocalizersRegistry.Localize("OSS_ShareLinkCopiedNotificationText"), relativePath);
                }

                this.toastNotificationsService.ShowToastNotification(message);
            }
            catch
            {
            }
        }
    }
}
