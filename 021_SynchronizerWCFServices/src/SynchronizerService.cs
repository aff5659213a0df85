/*
 * Answers the TelreZo contract: it maps local paths under the account's sync root to synced-node
 * keys and back, and reports versions, pause state, profile and root. It also localizes strings
 * for clients. As a notification listener, it re-raises each incoming file notification as
 * NotificationReceived. Each account-bound call reads the account from the repository and checks
 * the caller's account name first. Failures reach clients as untyped FaultExceptions carrying one
 * of the fixed reason strings below.
 */
using System;
using System.ServiceModel;
using Synchronizer.Core.Notifications;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using Synchronizer.WCF.Contracts;
using Synchronizer.WCF.Contracts.DataContracts;
using System.IO;
using FileInfoNotification = Synchronizer.WCF.Contracts.DataContracts.FileInfoNotification;

namespace Synchronizer.WCF.Services
{
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single)]
    public class SynchronizerService : ITelreZoService, INotificationServiceListener
    {
        /// <summary>
        /// Sent to clients as the fault reason text.
        /// </summary>
        private const string MissingAccountInfo = "missing account info";
        private const string InvalidAccount = "invalid account";
        private const string InvalidRoot = "invalid root";
        private const string NotSyncedFile = "not synced file";

        /// <summary>
        /// Clients take a version of 1 or more as compatible.
        /// </summary>
        private const long ServiceVersion = 1;
        private const long ServiceApiVersion = 1;

        private readonly IAccountInfoRepository accountInfoRepository;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly ISettingsRepository settingsRepository;

        public SynchronizerService(
            IAccountInfoRepository accountInfoRepository,
            ISyncedNodeRepository syncedNodeRepository,
            ISettingsRepository settingsRepository)
        {
            this.accountInfoRepository = accountInfoRepository;
            this.syncedNodeRepository = syncedNodeRepository;
            this.settingsRepository = settingsRepository;
        }

        public event EventHandler<CloudInfoEventArgs> NotificationReceived;

        public SyncedFile GetSyncedFileByPath(string account, string filePath)
        {
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            ThrowIf(accountInfo.Account != account, InvalidAccount);
            // Example: with root "C:\Sync", "C:\Syncer\a" passes this prefix test but fails the
            // next, because the character after the root is 'r', not a separator.
            ThrowIf(!filePath.StartsWith(accountInfo.Path, StringComparison.OrdinalIgnoreCase), InvalidRoot);
            // A root ending in a separator, such as "C:\Sync\", already supplies the boundary, so
            // "C:\Sync\a" is accepted.
            ThrowIf(filePath.Length > accountInfo.Path.Length
                && filePath[accountInfo.Path.Length] != Path.DirectorySeparatorChar
                && !accountInfo.Path.EndsWith(Path.DirectorySeparatorChar.ToString()), InvalidRoot);

            // The root itself is always answered with an empty key and no node lookup.
            if (string.Equals(accountInfo.Path, filePath, StringComparison.OrdinalIgnoreCase))
            {
                return new SyncedFile
                {
                    Account = accountInfo.Account,
                    Key = string.Empty,
                    Path = filePath
                };
            }

            // Example: root "C:\Sync" and "C:\Sync\docs\a.txt" give "docs\a.txt". The trim also
            // covers roots written with or without a trailing separator.
            var localPath =
                filePath.Substring(accountInfo.Path.Length, filePath.Length - accountInfo.Path.Length)
                    .TrimStart(Path.DirectorySeparatorChar);
            var syncedNode = syncedNodeRepository.GetNodeByRelativeLocalPath(localPath);

            ThrowIf(syncedNode == null, NotSyncedFile);

            return new SyncedFile
            {
                Account = accountInfo.Account,
                Key = syncedNode.Cloud.Key,
                Path = filePath
            };
        }

        /// <summary>
        /// The stored synced record of a path is the last one known, so this answers as GetSyncedFileByPath.
        /// </summary>
        public SyncedFile GetLastKnownSyncedFileByPath(string account, string filePath) => GetSyncedFileByPath(account, filePath);

        public long GetVersion() => ServiceVersion;

        public long GetApiVersion() => ServiceApiVersion;

        /// <summary>
        /// No part holds what a program's recent-file request does: the synchroniser's recent files (027's
        /// RecentFilesViewModel) are the ones that its sync adds to its own repository.
        /// </summary>
        public void RecentFileRequest(string filePath, string recentFileCategory)
        {
            throw new NotSupportedException("Recent file requests are not served: the recent files are those that the sync adds.");
        }

        public SyncedFile GetSyncedFileByKey(string account, string key)
        {
            var accountInfo = accountInfoRepository.Read();
            ThrowIf(accountInfo == null, MissingAccountInfo);
            ThrowIf(accountInfo.Account != account, InvalidAccount);
            // The reverse of the path lookup: the node is found by key, and its relative path is
            // joined to the current root.
            var syncedNode = syncedNodeRepository.GetNode(key);

            ThrowIf(syncedNode == null, NotSyncedFile);

            string localPath = syncedNodeRepository.GetRelativeLocalPath(key);
            string filePath = Path.Combine(accountInfo.Path, localPath);
                         
            return new SyncedFile
            {
                Account = accountInfo.Account,
                Key = syncedNode.Cloud.Key,
                Path = filePath
            };
        }

        public bool IsSyncPaused()
        {
            bool? isPaused = settingsRepository.GetSyncPaused();
            // A pause setting that was never stored counts as not paused.
            return isPaused ?? false;
        }

        public void Send(FileInfoNotification notification)
        {
            CloudInfoEventArgs args;
            // Renames use the constructor taking the old name; other notifications carry the
            // deleted flag instead.
            if (notification.IsRenamed)
            {
               args = new CloudInfoEventArgs(
                    notification.Account,
                    notification.FileKey,
                    notification.Name,
                    notification.OperationsCount,
                    notification.OldName
                    );
            }
            else
            {
                args = new CloudInfoEventArgs(
                   notification.Account,
                   notification.FileKey,
                   notification.Name,
                   notification.OperationsCount,
                   notification.IsDeleted);
            }

            OnNotifcationReceived(args);
        }

        public Profile GetUserData()
        {
            AccountInfo account = accountInfoRepository.Read();
            ThrowIf(account == null, MissingAccountInfo);
            var profile = new Profile
            {
                Account = account.Account,
                SyncRoot = account.Path
            };
            return profile;
        }

        public string GetRootFolder()
        {
            var account = accountInfoRepository.Read();
            ThrowIf(account == null, MissingAccountInfo);
            return account.Path;
        }

        public string Localize(string key)
        {
            return OfficeSuite.Localization.LocalizersRegistry.Localize(key);

        }

        protected virtual void OnNotifcationReceived(CloudInfoEventArgs args)
        {
            // With no subscribers the notification is dropped.
            NotificationReceived?.Invoke(this, args);
        }

        private void ThrowIf(bool condition, string reason)
        {
            if (condition)
            {
                // Untyped fault, so clients get only the reason string.
                throw new FaultException(reason);
            }
        }
    }
}
