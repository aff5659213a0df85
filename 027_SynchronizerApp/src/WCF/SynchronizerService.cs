/*
 * Serves one shared WCF instance that answers a client about the single stored account: it maps
 * absolute local paths to cloud keys and back, and reports the sync root, profile, pause state and
 * localized strings. Each account call reads the account info fresh from its repository. A missing
 * or mismatched account ends the call with a FaultException carrying a short reason text, before
 * the synced-node repository is consulted. Incoming file notifications are turned into
 * CloudInfoEventArgs and raised as NotificationReceived.
 */
using QuareFen.Core.Contracts;
using OfficeSuite.Localization;
using Synchronizer.Core.Notifications;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using System;
using System.IO;
using System.Reactive.Linq;
using System.ServiceModel;
using MiraLor.WCF;
using MiraLor.WCF.DataContracts;
using FileInfoNotification = MiraLor.WCF.DataContracts.FileInfoNotification;
using INotificationServiceListener = Synchronizer.Core.Notifications.INotificationServiceListener;

namespace SynchronizerApp.WCF
{
    /// <summary>
    /// Single instance mode means one object serves every client call, so the host must be given
    /// that object. Disabling the synchronization context lets calls and event handlers run on WCF
    /// dispatch threads rather than a UI thread.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single)]
    public class SynchronizerService : ITelreZoService, INotificationServiceListener
    {
        public event EventHandler<CloudInfoEventArgs> NotificationReceived;

        private const string MissingAccountInfo = "missing account info";
        private const string InvalidAccount = "invalid account";
        private const string InvalidRoot = "invalid root";
        private const string NotSyncedFile = "not synced file";
        private readonly IAccountInfoRepository accountInfoRepository;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly ISettingsRepository settingsRepository;


        public SynchronizerService(IAccountInfoRepository accountInfoRepository, ISyncedNodeRepository syncedNodeRepository, ISettingsRepository settingsRepository)
        {
            this.accountInfoRepository = accountInfoRepository;
            this.syncedNodeRepository = syncedNodeRepository;
            this.settingsRepository = settingsRepository;
        }

        public SyncedFile GetSyncedFileByPath(string account, string filePath)
        {
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            ThrowIf(accountInfo.Account != account, InvalidAccount);
            // Ordinal prefix match, so only the root recorded for the account passes; the prefix
            // must end at a directory boundary so a sibling folder sharing it does not pass.
            ThrowIf(!filePath.StartsWith(accountInfo.Path), InvalidRoot);
            // With root "C:\Sync", the path "C:\Sync2\a.txt" passes the prefix test but is
            // rejected because index 7 holds '2'. "C:\Sync\a.txt" passes. A path equal to the root
            // also passes and yields an empty relative path.
            ThrowIf(filePath.Length > accountInfo.Path.Length
                && filePath[accountInfo.Path.Length] != Path.DirectorySeparatorChar
                && !accountInfo.Path.EndsWith(Path.DirectorySeparatorChar.ToString()), InvalidRoot);

            var relativePathStart = accountInfo.Path.Length;
            // Strips the root and any leading separators, so roots "C:\Sync" and "C:\Sync\" both
            // turn "C:\Sync\a.txt" into "a.txt".
            var relativePath = filePath.Substring(relativePathStart, filePath.Length - relativePathStart).TrimStart(Path.DirectorySeparatorChar);

            var node = syncedNodeRepository.GetNodeByRelativeLocalPath(relativePath);
            ThrowIf(node == null, NotSyncedFile);

            // The caller's path is returned unchanged; only the key comes from the stored node.
            return new SyncedFile { Account = accountInfo.Account, Key = node.Cloud.Key, Path = filePath };
        }

        public SyncedFile GetSyncedFileByKey(string account, string key)
        {
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            ThrowIf(accountInfo.Account != account, InvalidAccount);

            var node = syncedNodeRepository.GetNode(key);
            ThrowIf(node == null, NotSyncedFile);

            // The node check above means this is reached only for keys known to the repository.
            var relativePath = syncedNodeRepository.GetRelativeLocalPath(key);
            // The root comes from the account info checked above.
            var absPath = Path.Combine(accountInfo.Path, relativePath);

            return new SyncedFile { Account = accountInfo.Account, Key = node.Cloud.Key, Path = absPath };
        }

        public bool IsSyncPaused()
        {
            // A setting that was never stored counts as not paused.
            return settingsRepository.GetSyncPaused() ?? false;
        }

        public void Send(FileInfoNotification notification)
        {
            CloudInfoEventArgs args;
            // A renamed notification uses the overload carrying OldName and drops IsDeleted, so
            // the rename flag wins when both flags are set.
            if (notification.IsRenamed)
                args = new CloudInfoEventArgs(notification.Account, notification.FileKey, notification.Name, notification.OperationsCount, notification.OldName);
            else
                args = new CloudInfoEventArgs(notification.Account, notification.FileKey, notification.Name, notification.OperationsCount, notification.IsDeleted);

            OnNotifcationReceived(args);
        }

        public Profile GetUserData()
        {
            // As in the lookups, a missing account surfaces as a named fault.
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            return new Profile { Account = accountInfo.Account, SyncRoot = accountInfo.Path };
        }

        public string GetRootFolder()
        {
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            return accountInfo.Path;
        }

        public string Localize(string key)
        {
            return LocalizersRegistry.Localize(key);
        }

        /// <summary>
        /// The null-conditional invoke makes sending with no subscribers a no-op.
        /// </summary>
        protected virtual void OnNotifcationReceived(CloudInfoEventArgs args)
        {
            NotificationReceived?.Invoke(this, args);
        }

        /// <summary>
        /// The reason text is sent to the client as the fault message, which is how it learns why a
        /// lookup failed.
        /// </summary>
        private void ThrowIf(bool condition, string reason)
        {
            if (condition)
                throw new FaultException(reason);
        }
    }
}
