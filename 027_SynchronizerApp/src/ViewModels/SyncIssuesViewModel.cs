/*
 * Builds and drives the dialog that lists sync issues. Load reads the pending local and cloud
 * nodes from the pendings manager and rebuilds the SyncIssues collection from scratch. Each node
 * becomes a SyncIssueViewModel with a localized error text, size and icon, and some local reasons
 * also get an upgrade action. While the dialog is open it listens to two messenger events: one
 * only flags that issues changed, the other reloads at once. Both subscriptions are disposed when
 * the dialog closes. Row commands reveal the item in Explorer, open its cloud web view, or publish
 * an upgrade request.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using Prism.Mvvm;
using Synchronizer.Common.Events;
using Synchronizer.Core;
using Synchronizer.Core.Pending;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Localization.Resources;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using QuareFen.Localization.Resources;
using SynchronizerApp.Analytics;
using SynchronizerApp.Conversations;
using SynchronizerApp.DataContract;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Media;
using SynchronizerApp.Messages;
using SynchronizerApp.Properties;
using SynchronizerApp.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MiraLor.Cloud;

namespace SynchronizerApp.ViewModels
{
    public class SyncIssuesViewModel : DialogAware
    {
        private readonly IFileSystemFacade fileSystem;
        private readonly ISyncUser syncUser;
        private readonly IIconLoader iconLoader;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;
        private readonly IProcessStarter processStarter;
        private readonly IPendingsManager pendingsManager;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly IMessenger messenger;
        private readonly IWebUrlBuilder urlBuilder;
        private readonly IUpgradeService upgradeService;
        private readonly ISyncConfig syncConfig;
        private readonly MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;
        /// <summary>
        /// Set when a change event arrives and cleared by every Load, so the view can show that the
        /// list is stale until it is refreshed.
        /// </summary>
        private bool issuesChanged;
        private DateTime lastUpdated;
        /// <summary>
        /// Tokens from the messenger subscriptions made in OnDialogOpened; OnDialogClosed disposes
        /// them to end those subscriptions.
        /// </summary>
        private readonly List<IDisposable> subsciptions;

        public SyncIssuesViewModel(
            IFileSystemFacade fileSystem, 
            ISyncUser syncUser,
            IDialogService dialogService, 
            IIconLoader iconLoader,
            ILogger logger,
            IProcessStarter processStarter,
            IPendingsManager pendingsManager,
            IFileSystemFacade fileSystemFacade,
            IMessenger messenger,
            IWebUrlBuilder urlBuilder,
            IUpgradeService upgradeService,
            ISyncConfig syncConfig,
            MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability)
        {
            CloseCommand = new DelegateCommand(Close);
            SyncIssues = [];

            this.fileSystem = fileSystem;
            this.dialogService = dialogService;
            this.logger = logger;
            this.syncUser = syncUser;
            this.processStarter = processStarter;
            this.pendingsManager = pendingsManager;
            this.fileSystemFacade = fileSystemFacade;
            this.messenger = messenger;
            this.urlBuilder = urlBuilder;
            this.upgradeService = upgradeService;
            this.syncConfig = syncConfig;
            this.trialAvailability = trialAvailability;
            this.iconLoader = iconLoader;

            OpenLocationCommand = new DelegateCommand<SyncIssueViewModel>(OpenLocation);
            ActionCommand = new DelegateCommand<SyncIssueViewModel>(ExecuteAction);
            // Refresh re-runs the same full Load, which also clears IssuesChanged and stamps
            // LastUpdated.
            RefreshCommand = new DelegateCommand(Load);

            subsciptions = [];
        }

        public ObservableCollection<SyncIssueViewModel> SyncIssues { get; }

        public ICommand CloseCommand { get; }

        public ICommand OpenLocationCommand { get; }

        public ICommand ActionCommand { get; }

        public ICommand RefreshCommand { get; }

        public bool IsEmpty => SyncIssues.Any();

        public bool IssuesChanged
        {
            get => issuesChanged;
            set => SetProperty(ref issuesChanged, value);
        }

        public DateTime LastUpdated
        {
            get => lastUpdated;
            set => SetProperty(ref lastUpdated, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // The initial list is built before the change and reload subscriptions are added.
            Load();

            subsciptions.Add(messenger.GetEvent<SyncIssuesChangedEvent>().Subscribe(OnSyncIssuesChanged));
            subsciptions.Add(messenger.GetEvent<ReloadSyncIssuesEvent>().Subscribe(OnReloadSyncIssues));
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            foreach (var item in subsciptions)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Both pending lists are fetched before the collection is cleared. The local list is read
        /// again inside the cloud loop to drop duplicates, and the state refresh at the end runs
        /// after every rebuild.
        /// </summary>
        public void Load()
        {
            var localPendings = pendingsManager.GetAllPendingLocalNodes();
            var cloudPendings = pendingsManager.GetAllPendingCloudNodes();

            // The collection is emptied and refilled rather than merged, so rows and any state set
            // on them are replaced on each load.
            SyncIssues.Clear();

            // Computed once per load and passed to InitAction for every local issue.
            var isUpgradeAvailable = upgradeService.CalculateIsUpgradeAvailable();

            foreach (var pendingLocalNode in localPendings)
            {
                // A local pending without a relative path produces no row at all.
                if (pendingLocalNode.LocalRelativePath != null)
                {
                    // For root C:\Sync and relative path Docs\a.txt, the absolute path is
                    // C:\Sync\Docs\a.txt and the displayed location is C:\Sync\Docs.
                    var absolutePath = Path.Combine(syncUser.RootPath, pendingLocalNode.LocalRelativePath);
                    var location = Path.GetDirectoryName(absolutePath);
                    // Files that IsFileLockedByDraraTorModule reports as locked are left out of
                    // the list; the check logs through logger.LogInfo.
                    if (fileSystem.IsFileLockedByDraraTorModule(absolutePath, logger.LogInfo))
                    {
                        continue;
                    }

                    var error = GetErrorMessage(pendingLocalNode.Reason);
                    var syncIssue = new SyncIssueViewModel(pendingLocalNode.Name, location, error, 
                        pendingLocalNode.SyncedCloudKey, pendingLocalNode.Created);
                    InitAction(syncIssue, pendingLocalNode.Reason, isUpgradeAvailable);
                    var isFolder = false;
                    // Size and the folder flag come from the live file system. If the item no
                    // longer exists or the lookup throws, Size stays null and the icon is chosen
                    // as for a file.
                    try
                    {
                        var fileSystemInfo = fileSystemFacade.GetFileSystemInfo(absolutePath);
                        if (fileSystemInfo.Exists)
                        {
                            // Only files get a size; a folder only sets isFolder, which selects
                            // the folder icon.
                            if (!fileSystemInfo.IsDirectory && fileSystemInfo is IFileInfo file)
                            {
                                syncIssue.Size = file.Length;
                            }
                            isFolder = fileSystemInfo.IsDirectory;
                        }
                    }
                    catch
                    {
                        // Ignore error
                    }

                    syncIssue.FileIcon = iconLoader.LoadOrDefault(pendingLocalNode.Name, isFolder);

                    SyncIssues.Add(syncIssue);
                }
            }

            foreach (var cloudPending in cloudPendings)
            {
                // A cloud pending with an inaccessible local path whose cloud key matches a local
                // pending's synced key is already shown through that local row, so it is skipped
                // to avoid listing the same item twice.
                if (cloudPending.NotAccessibleLocalRelativePath != null &&
                    localPendings.Any(x => x.SyncedCloudKey == cloudPending.CloudNodeKey))
                {
                    continue;
                }

                var error = GetErrorMessage(cloudPending.Reason);
                // Location here is the inaccessible local relative path and may be null, in which
                // case OpenLocation uses the browser view with the cloud key. Cloud rows never go
                // through InitAction, so they carry no upgrade action.
                var syncIssue = new SyncIssueViewModel(cloudPending.Name, 
                    cloudPending.NotAccessibleLocalRelativePath, error, cloudPending.CloudNodeKey, cloudPending.Created);

                // A size of zero or less is treated as unknown and leaves Size null.
                if (cloudPending.Size > 0)
                {
                    syncIssue.Size = cloudPending.Size;
                }
                syncIssue.FileIcon = iconLoader.LoadOrDefault(cloudPending.Name, false);

                SyncIssues.Add(syncIssue);
            }

            IssuesChanged = false;
            // IsEmpty is computed from the collection, so its change notification has to be raised
            // by hand after the rebuild.
            RaisePropertyChanged("IsEmpty");
            LastUpdated = DateTime.Now;
        }

        /// <summary>
        /// Adds an upgrade action only when an upgrade is available and the reason is FileSizeLimit
        /// or NoCloudSpace; any other row keeps no action and null text. The button reads as a
        /// trial start when a trial is available, otherwise as a plan upgrade. ActionReason records
        /// which limit was hit, for ExecuteAction to use.
        /// </summary>
        private void InitAction(
            SyncIssueViewModel syncIssue, 
            PendingLocalReason reason, 
            bool isUpgradeAvailable)
        {
            var supportsUpgrade = isUpgradeAvailable &&
                reason.IsOneOf(PendingLocalReason.FileSizeLimit, PendingLocalReason.NoCloudSpace);
            if (supportsUpgrade)
            {
                syncIssue.HasAvailableAction = supportsUpgrade;
                syncIssue.ActionText = trialAvailability.IsTrialAvailable ? SharedStrings.StartTrialButton : DriveStrings.OSS_UpgradePlan;

                syncIssue.ActionReason = reason == PendingLocalReason.FileSizeLimit ? 
                    SyncIssueActionReason.FileSizeLimit : SyncIssueActionReason.NotEnoughCloudSpace;
            }
        }

        private void OnSyncIssuesChanged(SyncIssuesChangedEvent obj)
        {
            IssuesChanged = true;
        }

        private void OnReloadSyncIssues(ReloadSyncIssuesEvent obj)
        {
            Load();
        }

        private void Close()
        {
            RaiseRequestClose(null);
        }

        /// <summary>
        /// Runs as an async void command handler, so both branches catch their own exceptions and
        /// report them through dialogs.
        /// </summary>
        private async void OpenLocation(SyncIssueViewModel syncIssue)
        {
            // A row with no local folder but with a cloud key opens in the browser. The URL is
            // built from the user's account, the token and the key, then handed to the associated
            // application.
            if (syncIssue.Location == null && syncIssue.Key != null)
            {
                try
                {
                    var url = await urlBuilder.BuildBrowserDriveUrl(
                        syncUser.User.Account, syncUser.User.Token, syncIssue.Key);

                    processStarter.OpenFileUsingAssociatedApplication(url);
                }
                catch (ServerUnavailableException)
                {
                    // A server-unavailable failure gets a no-connection message box; any other
                    // failure gets the generic error dialog.
                    var message = QuareFen.Localization.Resources.SharedStrings.NoConnectionError;
                    ShowErrorMessage(message);
                }
                catch (Exception)
                {
                    dialogService.ShowGenericError();
                }
            }
            else
            {
                try
                {
                    // Otherwise the folder is joined with the row's name, for example C:\Sync\Docs
                    // plus a.txt, and Explorer opens with that item selected.
                    var folder = syncIssue.Location;
                    if (fileSystem.DirectoryExists(folder))
                    {
                        var filePath = Path.Combine(folder, syncIssue.Name);
                        processStarter.ShowSelectedFileOrFolderInWindowsExplorer(filePath);
                    }
                    else
                    {
                        // A folder that no longer exists gets a notification instead of an attempt
                        // to open it.
                        dialogService.ShowErrorNotification(
                            DriveStrings.OSS_DirectoryMissingMessage,
                            DriveStrings.OSS_MessageBoxTitle);
                    }
                }
                catch (Exception ex)
                {
                    // Unexpected failures show the exception message inside the localized
                    // template, and the exception is also logged.
                    var message = string.Format(
                        DriveStrings.OSS_OpenDirectoryFailedMessage,
                        ex.Message);
                    dialogService.ShowErrorNotification(
                        message, 
                        DriveStrings.OSS_MessageBoxTitle);

                    logger.LogError("Directory open failed!", ex);
                }
            }
        }

        /// <summary>
        /// FileSizeLimit maps to the file-size source. Every other ActionReason value, including
        /// the default, maps to the storage source, and subscribers to UpgradeRequestEvent act on
        /// it.
        /// </summary>
        private void ExecuteAction(SyncIssueViewModel syncIssue)
        {
            var source = syncIssue.ActionReason == SyncIssueActionReason.FileSizeLimit ?
                UpgradeSource.FileSizeIssueWindow : UpgradeSource.NotEnoughStorageIssueWindow;
            var upgradeEvent = new UpgradeRequestEvent(source);
            messenger.Publish(upgradeEvent);
        }

        private void ShowErrorMessage(string message)
        {
            dialogService.ShowMessageBox(
                message,
                SharedStrings.ErrorTitle,
                MiraLor.GaldeTixButton.OK,
                MiraLor.GaldeTixImage.Error);
        }

        /// <summary>
        /// Removed shares the locked text used for locked cloud items, and AccessDenied and
        /// PathTooLong share the permissions text.
        /// </summary>
        private string GetErrorMessage(PendingLocalReason pendingLocalReason)
        {
            switch (pendingLocalReason)
            {
                case PendingLocalReason.Removed:
                    {
                        return DriveStrings.OSS_ReasonLocked;
                    }
                case PendingLocalReason.AccessDenied:
                    {
                        return DriveStrings.OSS_ReasonPermissions;
                    }
                case PendingLocalReason.PathTooLong:
                    {
                        return DriveStrings.OSS_ReasonPermissions;
                    }
                case PendingLocalReason.NoFreeSpace:
                    {
                        return DriveStrings.OSS_ReasonNoLocalSpaceForCopy;
                    }
                case PendingLocalReason.NoCloudSpace:
                    {
                        return DriveStrings.OSS_ReasonNoCloudSpace;
                    }
                case PendingLocalReason.FileSizeLimit:
                    {
                        // An upload limit of 0 or -1 is treated as unknown. Any other value is
                        // formatted into the message through BytesToString.Convert.
                        if (syncConfig.UploadFileSizeLimit == 0 || syncConfig.UploadFileSizeLimit == -1)
                        {
                            return DriveStrings.OSS_ReasonFileSizeLimitUnknown;
                        }

                        return string.Format(
                            DriveStrings.OSS_ReasonFileSizeLimit,
                            BytesToString.Convert(syncConfig.UploadFileSizeLimit));
                    }
                // Unlisted reasons fall back to the literal UNKNOWN, which is not localized.
                default:
                    {
                        return "UNKNOWN";
                    }
            }
        }

        /// <summary>
        /// Only Locked and NoLocalSpace have their own texts; every other cloud reason falls back
        /// to UNKNOWN.
        /// </summary>
        private string GetErrorMessage(PendingCloudReason pendingCloudReason)
        {
            switch (pendingCloudReason)
            {
                case PendingCloudReason.Locked:
                    {
                        return DriveStrings.OSS_ReasonLocked;
                    }
                case PendingCloudReason.NoLocalSpace:
                    {
                        return DriveStrings.OSS_ReasonNoLocalSpace;
                    }
                default:
                    {
                        return "UNKNOWN";
                    }
            }
        }
    }
}
