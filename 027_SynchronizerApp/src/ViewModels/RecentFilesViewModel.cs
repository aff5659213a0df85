/*
 * Keeps an observable list of recently added or modified synced files for the UI and handles the
 * commands run on its items. Events from the synchronizer (added, updated, deleted, directory
 * renamed) only write to the recent-file repository, while RecentFiles changes in OnNext as the
 * repository reports changes. The list is loaded, and the repository subscription made, the first
 * time the main window becomes visible. While the window is visible, share state is refreshed from
 * the cloud and icons are loaded off the calling thread. A timer publishes a periodic event that
 * makes every item re-announce its access time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.DialogServices.Parameters;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Prism.Commands;
using Prism.Mvvm;
using Synchronizer.Common;
using Synchronizer.Common.Events;
using Synchronizer.Core.Messages;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive.Notification;
using Synchronizer.Drive.Notification.EventArguments;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.Storage.Repository;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs;
using SynchronizerApp.Media;
using SynchronizerApp.Messages;
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace SynchronizerApp.ViewModels
{
    /// <summary>
    /// Owns the RecentFileViewModel items in RecentFiles and disposes them when they are removed or
    /// when it is disposed itself.
    /// </summary>
    public class RecentFilesViewModel : BindableBase, IDisposable
    {
        private readonly ILimitedRecentRepository recentRepository;
        private readonly IEventPublisher eventPublisher;
        private readonly IFileSystemFacade fileSystem;
        private readonly ISyncUser syncUser;
        private readonly IIconLoader iconLoader;
        private readonly OfficeSuite.BrivoVia.Contracts.IBrivoVia cloudFiles;
        private readonly IMSCNotificationListener brivoViaNotificationListener;
        private readonly IDispatcher mainDispatcher;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IProcessStarter processStarter;
        private readonly IDialogService dialogService;
        private readonly IWebUrlBuilder cloudUrlBuilder;
        private readonly ILogger logger;
        private readonly IAnalytics analytics;
        /// <summary>
        /// Publishes PeriodicUpdateEvent from a thread-pool thread; each RecentFileViewModel
        /// observes it on its own synchronization context.
        /// </summary>
        private readonly Timer periodicUpdateTimer;
        private readonly IDisposable addedSyncedNodeSubscription;
        private readonly IDisposable deletedSyncedNodeSubscription;
        private readonly IDisposable deletedSyncedNodesSubscription;
        private readonly IDisposable updatedSyncedNodeSubscription;
        private readonly IDisposable directoryRenamedSubscription;
        private readonly IDisposable mainWindowVisibilitySubscription;
        /// <summary>
        /// Set only on first activation and stays null if the window was never shown, hence the
        /// null-conditional call in Dispose.
        /// </summary>
        private IDisposable repoNotificationUnsubscriber;
        private bool disposed;
        /// <summary>
        /// True once the repository contents have been copied into RecentFiles; guards against
        /// loading and subscribing twice.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Mirrors main window visibility; share-state queries and icon loading for new or changed
        /// items are skipped while it is false.
        /// </summary>
        private bool activated;
        /// <summary>
        /// The version history or share window this class opened, or null. Each is cleared by its
        /// dialog's close callback and closed before a new one is opened.
        /// </summary>
        private IWindow versionHistoryWindow;
        private IWindow shareWindow;

        public RecentFilesViewModel(ILimitedRecentRepository recentRepository,
                                    IEventPublisher eventPublisher,
                                    IFileSystemFacade fileSystem,
                                    ISyncUser syncUser,
                                    IIconLoader iconLoader,
                                    OfficeSuite.BrivoVia.Contracts.IBrivoVia cloudFiles,
                                    IMSCNotificationListener brivoViaNotificationListener,
                                    IDispatcher mainDispatcher,
                                    IOfficeSuiteUrlBuilder urlBuilder,
                                    IProcessStarter processStarter,
                                    IDialogService dialogService,
                                    IWebUrlBuilder cloudUrlBuilder,
                                    ILogger logger,
                                    IAnalytics analytics)
        {
            this.recentRepository = recentRepository;
            this.eventPublisher = eventPublisher;
            this.fileSystem = fileSystem;
            this.syncUser = syncUser;
            this.iconLoader = iconLoader;
            this.cloudFiles = cloudFiles;
            this.brivoViaNotificationListener = brivoViaNotificationListener;
            this.mainDispatcher = mainDispatcher;
            this.urlBuilder = urlBuilder;
            this.processStarter = processStarter;
            this.dialogService = dialogService;
            this.cloudUrlBuilder = cloudUrlBuilder;
            this.logger = logger;
            this.analytics = analytics;
            // Due time 0 and period 30000 ms: the first tick fires at once, then every 30 seconds
            // until Dispose.
            periodicUpdateTimer = new Timer(UpdateTimer_Tick, null, 0, 30000);
            RecentFiles = new ObservableCollection<RecentFileViewModel>();

            this.eventPublisher = eventPublisher;
            this.brivoViaNotificationListener.NotificationReceived += NotificationReceived;

            // Each subscription observes on the synchronization context current while the
            // constructor runs, so the handlers run on that context instead of the publishing
            // thread.
            mainWindowVisibilitySubscription = this.eventPublisher.GetEvent<MainWindowVisibleEvent>()
                                                   .ObserveOn(SynchronizationContext.Current)
                                                   .Subscribe(ActivateOrDeactivate);

            addedSyncedNodeSubscription = this.eventPublisher.GetEvent<AddedFileEvent>()
                                              .ObserveOn(SynchronizationContext.Current)
                                              .Subscribe(AddedSyncedNode);

            deletedSyncedNodeSubscription = this.eventPublisher.GetEvent<DeletedFileEvent>()
                                                .ObserveOn(SynchronizationContext.Current)
                                                .Subscribe(DeletedSyncedNode);

            deletedSyncedNodesSubscription = this.eventPublisher.GetEvent<DeletedFilesEvent>()
                                                .ObserveOn(SynchronizationContext.Current)
                                                .Subscribe(DeletedSyncedNodes);

            updatedSyncedNodeSubscription = this.eventPublisher.GetEvent<UpdatedFileEvent>()
                                                .ObserveOn(SynchronizationContext.Current)
                                                .Subscribe(UpdatedSyncedNode);

            directoryRenamedSubscription = this.eventPublisher.GetEvent<DirectoryRenamedEvent>()
                                               .ObserveOn(SynchronizationContext.Current)
                                               .Subscribe(DirectoryRenamed);

            // Each command receives the bound item as its parameter.
            OpenFileCommand = new DelegateCommand<RecentFileViewModel>(OpenFile);
            ShareFileCommand = new DelegateCommand<RecentFileViewModel>(ShareFile);
            CopyShareableLinkCommand = new DelegateCommand<RecentFileViewModel>(CopyShareableLink);
            ViewInFileExplorerCommand = new DelegateCommand<RecentFileViewModel>(ViewInFileExplorer);
            ViewInWebCommand = new DelegateCommand<RecentFileViewModel>(ViewInWeb);
            ShowVersionHistoryCommand = new DelegateCommand<RecentFileViewModel>(ShowVersionHistory);
            OpenDirectoryCommand = new DelegateCommand<RecentFileViewModel>(OpenDirectory);
        }

        public ObservableCollection<RecentFileViewModel> RecentFiles { get; }
        public ICommand OpenFileCommand { get; }
        public ICommand ShareFileCommand { get; }
        public ICommand CopyShareableLinkCommand { get; }
        public ICommand ViewInFileExplorerCommand { get; }
        public ICommand ViewInWebCommand { get; }
        public ICommand ShowVersionHistoryCommand { get; }
        public ICommand OpenDirectoryCommand { get; }

        private bool shareableLinkCopiedToClipboard;

        /// <summary>
        /// Within one CopyShareableLink call this is set true and then false, so bound views see a
        /// brief pulse per successful copy rather than a lasting state.
        /// </summary>
        public bool ShareableLinkCopiedToClipboard
        {
            get => shareableLinkCopiedToClipboard;
            private set => SetProperty(ref shareableLinkCopiedToClipboard, value);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; only the disposing path releases
        /// subscriptions, the timer, child items and open windows.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Detaching the handler and disposing the subscriptions stops further events from
                // reaching this instance.
                brivoViaNotificationListener.NotificationReceived -= NotificationReceived;
                addedSyncedNodeSubscription.Dispose();
                deletedSyncedNodeSubscription.Dispose();
                deletedSyncedNodesSubscription.Dispose();
                updatedSyncedNodeSubscription.Dispose();
                directoryRenamedSubscription.Dispose();
                mainWindowVisibilitySubscription.Dispose();
                periodicUpdateTimer.Dispose();
                repoNotificationUnsubscriber?.Dispose();
                // Each item holds its own periodic-update subscription, so it must be disposed
                // here as well.
                foreach (var recentFile in RecentFiles)
                {
                    recentFile.Dispose();
                }
                EnsureVersionHistoryWindowIsClosed();
                EnsureShareWindowIsClosed();
            }

            disposed = true;
        }

        private async Task Activate()
        {
            activated = true;

            // The repository is read and subscribed to only once; later activations reuse
            // RecentFiles, which OnNext keeps current even while the window is hidden.
            if (!loaded)
            {
                foreach (var recentFile in recentRepository.GetAll())
                {
                    var vm = ToViewModel(recentFile);
                    RecentFiles.Add(vm);
                }

                loaded = true;

                // subscribe for further collection changes
                var observer = new Observer<RepositoryNotification<DbRecentFile>>(OnNext);
                repoNotificationUnsubscriber = recentRepository.Subscribe(observer);
            }

            // Both refreshes are started before either is awaited, so the cloud query and the icon
            // loading overlap.
            var isSharedTask = UpdateIsShared(RecentFiles.Select(rf => rf.CloudFileKey));
            var iconsTask = UpdateIcons(RecentFiles);

            await Task.WhenAll(isSharedTask, iconsTask);
        }

        /// <summary>
        /// Snapshots each item's path on the caller's thread, then checks files and loads icons on
        /// the thread pool. An existing file gets its loaded icon. A missing file gets the default
        /// icon only if it has none yet, so a previously loaded icon survives the file
        /// disappearing.
        /// </summary>
        private async Task UpdateIcons(System.Collections.Generic.IEnumerable<RecentFileViewModel> items)
        {
            var recentFiles = items.ToDictionary(key => key, value => value.FullPath);
            await Task.Run(() =>
            {
                foreach (var pair in recentFiles)
                {
                    if (fileSystem.FileExists(pair.Value))
                    {
                        var extractedIcon = iconLoader.LoadOrDefault(pair.Value);
                        UpdateFileIcon(pair, extractedIcon);
                    }
                    else if (pair.Key.FileIcon == null)
                    {
                        var extractedIcon = iconLoader.GetDefault();
                        UpdateFileIcon(pair, extractedIcon);
                    }
                }
            });
        }

        /// <summary>
        /// Posts the assignment to the main dispatcher because FileIcon is a bound property. The
        /// icon is applied only if FullPath still equals the snapshotted path. For example, if an
        /// item moved from a.docx to b.docx while the icon for a.docx was loading, that icon is
        /// dropped.
        /// </summary>
        private void UpdateFileIcon(System.Collections.Generic.KeyValuePair<RecentFileViewModel, string> pair, ImageSource extractedIcon)
        {
            mainDispatcher.InvokeAsync(() =>
            {
                if (pair.Value == pair.Key.FullPath)
                {
                    pair.Key.FileIcon = extractedIcon;
                }
            });
        }

        /// <summary>
        /// Builds an item from a stored record. The full path is the sync root combined with the
        /// relative path, e.g. root C:\Sync and docs\a.txt give C:\Sync\docs\a.txt.
        /// </summary>
        private RecentFileViewModel ToViewModel(DbRecentFile item)
        {
            var fullPath = Path.Combine(syncUser.RootPath, item.RelativePath);

            var recentFileViewModel = new RecentFileViewModel(item.CloudFileKey, eventPublisher)
            {
                Accessed = item.Occurred,
                Status = item.Status,
                SizeInBytes = item.Size,
                FullPath = fullPath,
                IsShared = item.IsShared,
                SharedLink = item.SharedLink
            };
            return recentFileViewModel;
        }

        /// <summary>
        /// Writes only to the repository and does not touch RecentFiles; OnNext adds items when the
        /// repository reports them.
        /// </summary>
        private async void AddedSyncedNode(AddedFileEvent message)
        {
            var recentFile = CreateDbRecentFile(message, RecentStatus.Added);
            recentRepository.Add(recentFile);

            // Then asks the cloud whether the new file is shared; UpdateIsShared does nothing
            // while the window is hidden.
            await UpdateIsShared(new[] { message.CloudFileKey });
        }

        /// <summary>
        /// An existing record is changed in place and written back with Add, while an unknown key
        /// gets a new record. Either way the time becomes now (UTC) and the status Modified.
        /// </summary>
        private async void UpdatedSyncedNode(UpdatedFileEvent message)
        {
            var recentFile = recentRepository.GetByKey(message.CloudFileKey);
            if (recentFile is not null)
            {
                recentFile.Occurred = DateTime.UtcNow;
                recentFile.Size = message.Size;
                recentFile.RelativePath = message.RelativePath;
                recentFile.Status = RecentStatus.Modified;
                recentRepository.Add(recentFile);
            }
            else
            {
                var updatedRecentFile = CreateDbRecentFile(message, RecentStatus.Modified);
                recentRepository.Add(updatedRecentFile);
            }

            await UpdateIsShared(new[] { message.CloudFileKey });
        }

        /// <summary>
        /// Rewrites the stored relative path of every record lying inside the renamed directory.
        /// </summary>
        private void DirectoryRenamed(DirectoryRenamedEvent message)
        {
            foreach (var item in recentRepository.GetAll())
            {
                // Appending the separator limits the match to entries inside the directory, so
                // renaming Docs leaves Docs2\a.txt alone.
                if (item.RelativePath.StartsWith(message.OldPath + Path.DirectorySeparatorChar))
                {
                    // Strips the old prefix and its separator, then prepends the new path. With
                    // old Docs, new Archive\Docs and item Docs\a\b.txt, Remove(0, 5) gives
                    // a\b.txt, and combining gives Archive\Docs\a\b.txt.
                    var relativePath = item.RelativePath.Remove(0, message.OldPath.Length + 1);
                    var newRelativePath = Path.Combine(message.NewPath, relativePath);
                    item.RelativePath = newRelativePath;
                    recentRepository.Add(item);
                }
            }
        }

        /// <summary>
        /// A visible event activates and refreshes. A hidden event only clears the activated flag,
        /// leaving the list and its repository subscription in place.
        /// </summary>
        private async void ActivateOrDeactivate(MainWindowVisibleEvent message)
        {
            if (message.Visible)
            {
                await Activate();
            }
            else
            {
                Deactivate();
            }
        }

        private void Deactivate()
        {
            activated = false;
        }

        /// <summary>
        /// Only the repository is changed; the matching item leaves RecentFiles in OnNext.
        /// </summary>
        private void DeletedSyncedNode(DeletedFileEvent message)
        {
            recentRepository.RemoveByKey(message.CloudFileKey);
        }

        private void DeletedSyncedNodes(DeletedFilesEvent message)
        {
            recentRepository.RemoveByKeys(message.DeletedFiles);
        }

        private void NotificationReceived(object sender, PushInfoEventArg e)
        {
            // Only share-change pushes matter here; the refresh for that single key is posted to
            // the dispatcher.
            if (e.Action == NotificationAction.FileShareChanged)
            {
                // avoid blocking other observers
                mainDispatcher.InvokeAsync(async () => { await UpdateIsShared(new[] { e.Entry.Key }); });
            }
        }

        /// <summary>
        /// Fetches cloud details for all given keys in one request and writes each file's
        /// public-share flag and link to the repository. Returns at once while hidden, and checks
        /// again after the request because the window may have been hidden meanwhile. Failures are
        /// logged and not rethrown.
        /// </summary>
        private async Task UpdateIsShared(IEnumerable<string> keys)
        {
            if (!activated)
            {
                return;
            }

            // Every key is paired with the signed-in user's account.
            var fileIds = keys.Select(key => new FileId
            {
                Account = syncUser.User.Account,
                Key = key
            }).ToArray();

            try
            {
                var syncResult = await cloudFiles.MultiFileDetails(syncUser.User.Account,
                                                                   syncUser.User.Token,
                                                                   fileIds,
                                                                   CancellationToken.None);

                if (!activated)
                {
                    return;
                }

                var details = syncResult.Result;

                foreach (var item in details)
                {
                    // A missing ShareInformation yields a null link.
                    ShareFile(item.Key, item.PubliclyShared, item.ShareInformation?.PublicShareLink);
                }
            }
            catch (Exception e)
            {
                logger.LogError("Update recent files failed!", e);
            }
        }

        /// <summary>
        /// Builds the browser URL for the file on the thread pool and opens it with the associated
        /// application. On failure an error notification is shown and the error is logged; the
        /// analytics event is sent in both cases.
        /// </summary>
        private async void ViewInWeb(RecentFileViewModel vm)
        {
            try
            {
                await Task.Run(async () =>
                {
                    var url = await cloudUrlBuilder.BuildBrowserDriveUrl(syncUser.User.Account,
                                                                      syncUser.User.Token,
                                                                      vm.CloudFileKey,
                                                                      CancellationToken.None);

                    processStarter.OpenFileUsingAssociatedApplication(url);
                });
            }
            catch (Exception e)
            {
                dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSS_ViewInWebFailedMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                logger.LogError("View in web failed!", e);
            }

            analytics.TrackDriveViewInWeb();
        }

        /// <summary>
        /// Failures show a localized error and are logged; the analytics event is sent either way.
        /// </summary>
        private void ViewInFileExplorer(RecentFileViewModel vm)
        {
            try
            {
                processStarter.ShowSelectedFileOrFolderInWindowsExplorer(vm.FullPath);
            }
            catch (Exception e)
            {
                dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSS_ViewInFileExplorerFailedMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                logger.LogError("View in file explorer!", e);
            }

            analytics.TrackDriveViewInFileExplorer();
        }

        /// <summary>
        /// Copies the file's public link to the clipboard, first creating a read-only public share
        /// when the item is not shared yet. The new link is stored on the item and, through
        /// ShareFile, in the repository. Errors show a notification and are logged, and analytics
        /// is tracked regardless.
        /// </summary>
        private async void CopyShareableLink(RecentFileViewModel vm)
        {
            try
            {
                var file = new FileId
                {
                    Account = syncUser.User.Account,
                    Key = vm.CloudFileKey
                };

                if (!vm.IsShared)
                {
                    var sharedLink = await cloudFiles.SharePubliclyWithAccess(syncUser.User.Account,
                                                                               syncUser.User.Token,
                                                                               file,
                                                                               OfficeSuite.BrivoVia.Data.ShareAccess.Read,
                                                                               CancellationToken.None);

                    vm.SharedLink = sharedLink;

                    ShareFile(file.Key, true, sharedLink);
                }

                // When the item was already shared, this copies its existing SharedLink without
                // contacting the cloud.
                Clipboard.SetText(vm.SharedLink);

                ShareableLinkCopiedToClipboard = true;
            }
            catch (Exception e)
            {
                dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSS_ShareFileFailedMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));

                logger.LogError("Share file failed", e);
            }
            finally
            {
                // Resetting in finally means the flag never stays true after the call returns.
                ShareableLinkCopiedToClipboard = false;
            }

            analytics.TrackDriveCopyLink();
        }

        /// <summary>
        /// Writes share state to the stored record only when the flag or the link differs, so
        /// repeated identical results cause no write. Keys with no stored record are ignored.
        /// </summary>
        private void ShareFile(string fileKey, bool share, string sharedLink)
        {
            var recentFile = recentRepository.GetByKey(fileKey);

            if (recentFile is not null)
            {
                if (recentFile.IsShared != share || recentFile.SharedLink != sharedLink)
                {
                    recentFile.IsShared = share;
                    recentFile.SharedLink = sharedLink;
                    recentRepository.Add(recentFile);
                }
            }
        }

        /// <summary>
        /// A new FileOpener is built for each call from this class's services.
        /// </summary>
        private void OpenFile(RecentFileViewModel vm)
        {
            var opener = new FileOpener(fileSystem, dialogService, analytics, logger);
            opener.Open(vm.FullPath);
            analytics.TrackDriveOpenFile();
        }

        /// <summary>
        /// Runs on a thread-pool thread; subscribers move to their own contexts through ObserveOn.
        /// </summary>
        private void UpdateTimer_Tick(object state)
        {
            eventPublisher.Publish(new PeriodicUpdateEvent());
        }

        /// <summary>
        /// Shared record shape for added and updated files, stamped with the current UTC time.
        /// </summary>
        private DbRecentFile CreateDbRecentFile(FileEvent message, RecentStatus status)
        {
            var recentFile = new DbRecentFile
            {
                CloudFileKey = message.CloudFileKey,
                RelativePath = message.RelativePath,
                Status = status,
                Occurred = DateTime.UtcNow,
                Size = message.Size
            };
            return recentFile;
        }

        /// <summary>
        /// Applies repository changes to RecentFiles after the initial load in Activate. Icons for
        /// new or changed items are loaded only while activated; otherwise the next Activate loads
        /// them all.
        /// </summary>
        private void OnNext(RepositoryNotification<DbRecentFile> repoNotification)
        {
            switch (repoNotification.Action)
            {
                case ActionType.Add:
                    foreach (var item in repoNotification.NewItems)
                    {
                        var vm = ToViewModel(item);
                        RecentFiles.Add(vm);
                        if (activated)
                        {
                            UpdateIcons(new[] { vm });
                        }
                    }
                    break;

                case ActionType.Remove:
                    foreach (var item in repoNotification.NewItems)
                    {
                        // Expects an item with that key; First throws if none exists. Disposing
                        // the item ends its periodic subscription.
                        var vm = RecentFiles.First(rf => rf.CloudFileKey == item.CloudFileKey);
                        vm.Dispose();
                        RecentFiles.Remove(vm);
                    }
                    break;
                case ActionType.Update:
                    foreach (var item in repoNotification.NewItems)
                    {
                        // The existing instance is updated rather than replaced, so the list keeps
                        // the same bound object and only properties whose values changed raise
                        // notifications.
                        var vm = RecentFiles.First(rf => rf.CloudFileKey == item.CloudFileKey);
                        // A temporary view model is used only to resolve the full path; it is
                        // disposed once its values are copied.
                        var itemViewModel = ToViewModel(item);
                        vm.Accessed = itemViewModel.Accessed;
                        vm.FullPath = itemViewModel.FullPath;
                        vm.IsShared = itemViewModel.IsShared;
                        vm.SharedLink = itemViewModel.SharedLink;
                        vm.SizeInBytes = itemViewModel.SizeInBytes;
                        vm.Status = itemViewModel.Status;
                        itemViewModel.Dispose();
                        if (activated)
                        {
                            UpdateIcons(new[] { vm });
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Closes any version history window this class opened before opening one for the item; the
        /// close callback clears the field.
        /// </summary>
        private void ShowVersionHistory(RecentFileViewModel vm)
        {
            analytics.TrackDriveOpenVersionHistoryClicked();
            EnsureVersionHistoryWindowIsClosed();

            var parameters = new Dialogs.DialogParameters.ManageVersionHistoryParameters(syncUser, vm.CloudFileKey, vm.FullPath);

            versionHistoryWindow = dialogService.ShowVersionHistory(parameters, closedCallback: (result) =>
            {
                versionHistoryWindow = null;
            });
        }

        private void EnsureVersionHistoryWindowIsClosed()
        {
            versionHistoryWindow?.Close();
        }

        /// <summary>
        /// Same single-window pattern as ShowVersionHistory; the existing link is passed only when
        /// the item is marked shared.
        /// </summary>
        private void ShareFile(RecentFileViewModel vm)
        {
            EnsureShareWindowIsClosed();

            var parameters = new ShareFileParameters(syncUser.User.Account,
                                                     syncUser.User.Token,
                                                     vm.CloudFileKey,
                                                     Path.GetFileName(vm.FullPath),
                                                     syncUser.User.Name,
                                                     vm.IsShared ? vm.SharedLink : null,
                                                     "read",
                                                     false);

            shareWindow = dialogService.ShowShareWindow(parameters, result =>
            {
                shareWindow = null;
            });
        }

        private void EnsureShareWindowIsClosed()
        {
            shareWindow?.Close();
        }

        /// <summary>
        /// If the containing directory still exists, Explorer opens with the file selected;
        /// otherwise a directory-missing notification appears. Exceptions are logged and shown with
        /// their message inserted into the localized text.
        /// </summary>
        private void OpenDirectory(RecentFileViewModel obj)
        {
            try
            {
                var dir = Path.GetDirectoryName(obj.FullPath);
                if (fileSystem.DirectoryExists(dir))
                {
                    processStarter.ShowSelectedFileOrFolderInWindowsExplorer(obj.FullPath);
                }
                else
                {
                    dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSS_DirectoryMissingMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                }
            }
            catch (Exception e)
            {
                string message = string.Format(LocalizersRegistry.Localize("OSS_OpenDirectoryFailedMessage"), e.Message);
                dialogService.ShowErrorNotification(message, LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                logger.LogError("Directory open failed!", e);
            }
        }
    }

    /// <summary>
    /// One row in the recent list, keyed by its cloud file key. Each instance subscribes to
    /// PeriodicUpdateEvent in its constructor and must be disposed to end that subscription.
    /// </summary>
    public class RecentFileViewModel : BindableBase, IDisposable
    {
        private readonly IDisposable updateSubscriber;

        private ImageSource fileIcon;
        private bool isShared;
        private DateTime accessed;
        private RecentStatus status;
        private string fullPath;
        private string sharedLink;
        private long sizeInBytes;
        private bool disposed;

        public RecentFileViewModel(string cloudFileKey, IEventPublisher eventPublisher)
        {
            CloudFileKey = cloudFileKey;

            // Observes on the context current at construction, like the owning view model's
            // subscriptions.
            updateSubscriber = eventPublisher.GetEvent<PeriodicUpdateEvent>()
                                             .ObserveOn(SynchronizationContext.Current)
                                             .Subscribe(PeriodicUpdate);
        }

        /// <summary>
        /// Fixed at construction; RecentFilesViewModel matches repository notifications to items by
        /// this key.
        /// </summary>
        public string CloudFileKey { get; }

        public DateTime Accessed
        {
            get => accessed;
            set => SetProperty(ref accessed, value);
        }

        public RecentStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        public string FullPath
        {
            get => fullPath;
            set => SetProperty(ref fullPath, value);
        }

        public long SizeInBytes
        {
            get => sizeInBytes;
            set => SetProperty(ref sizeInBytes, value);
        }

        public ImageSource FileIcon
        {
            get => fileIcon;
            set => SetProperty(ref fileIcon, value);
        }

        public bool IsShared
        {
            get => isShared;
            set => SetProperty(ref isShared, value);
        }

        public string SharedLink
        {
            get => sharedLink;
            set => SetProperty(ref sharedLink, value);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                updateSubscriber.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Raises a change notification for Accessed without changing it, so bindings re-read the
        /// value on every timer tick.
        /// </summary>
        private void PeriodicUpdate(PeriodicUpdateEvent message)
        {
            RaisePropertyChanged(nameof(Accessed));
        }
    }
}
