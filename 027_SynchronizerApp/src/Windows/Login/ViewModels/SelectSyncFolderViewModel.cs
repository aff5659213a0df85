/*
 * Wizard step that settles where the synced folder lives and then finishes setup. On arrival it
 * reads the stored account info. When the same logged-in account still owns a folder with the
 * recorded index node, it reuses that folder at once; otherwise it preselects the stored folder's
 * parent as the root. The user can pick another parent in a folder browser, and
 * ValidateAndSetRootPath asks for confirmation before accepting an existing folder that is not
 * empty. Opening either reuses the recorded folder or creates it, calls dbCleaner.Clean and
 * Integrate, and writes new account info; it then sets the SyncUser and moves the wizard to Close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Partners;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Extensions;
using SynchronizerApp.SystemRegistry;

namespace SynchronizerApp.Windows.Login.ViewModels
{
    public class SelectSyncFolderViewModel : WizardStepViewModel
    {
        private readonly IAccountInfoRepository accountInfoRepository;

        private readonly IDBCleaner dbCleaner;

        private readonly IDialogService dialogService;

        private readonly IFileSystemFacade fileSystem;

        private readonly ExplorerIntegration explorerIntegration;

        private readonly IAnalytics analytics;

        private readonly ILoginBag loginBag;

        private readonly ILogger logger;

        private readonly IReservedFileSystemNames reservedFileSystemNames;

        private readonly ISyncFolder syncFolder;

        private readonly SyncUserStore syncUserStore;

        /// <summary>
        /// While true, ValidateAndSetRootPath skips the non-empty folder prompt; it is set by a Yes
        /// answer and cleared on each new folder browser pick.
        /// </summary>
        private bool useNotEmptyFolderConfirmed;

        public SelectSyncFolderViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            IFileSystemFacade fileSystem, ISyncFolder syncFolder, ILoginBag loginBag,
            IAccountInfoRepository accountInfoRepository, SyncUserStore syncUserStore, IDBCleaner dbCleaner,
            IDialogService dialogService, IReservedFileSystemNames reservedFileSystemNames, ILogger logger,
            IAnalytics analytics)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.fileSystem = fileSystem;
            this.syncFolder = syncFolder;
            this.loginBag = loginBag;
            this.accountInfoRepository = accountInfoRepository;
            this.syncUserStore = syncUserStore;
            this.dbCleaner = dbCleaner;
            this.dialogService = dialogService;
            this.logger = logger;
            this.analytics = analytics;
            this.reservedFileSystemNames = reservedFileSystemNames;

            explorerIntegration = new ExplorerIntegration(logger);

            OpenSyncFolderCommand = new DelegateCommand(OpenSyncFolder);
            ChangeSyncFolderCommand = new DelegateCommand(ChangeSyncFolder);
        }

        public override string Id => "SetupSyncFolder";

        public ICommand OpenSyncFolderCommand { get; }

        public ICommand ChangeSyncFolderCommand { get; }

        /// <summary>
        /// Not cached: each read asks syncFolder, so code that calls SetRoot raises PropertyChanged
        /// for this property to refresh bindings.
        /// </summary>
        public string SyncFolderPath => syncFolder.GetFullPath();

        public override void OnNavigatedTo(string navigateFrom)
        {
            var lastKnownInfo = accountInfoRepository.Read();

            // Reuse path: the SyncUser is built from the stored path, and the wizard closes
            // without validating, creating or cleaning anything.
            if (CanReuseLastKnownDirectory(lastKnownInfo))
            {
                syncUserStore.SyncUser = new SyncUser(loginBag.User.Account, loginBag.User.Token, loginBag.User.Name,
                    lastKnownInfo.Path);
                OpenSyncFolderAndGoToCloseStep(lastKnownInfo.Path);
            }
            else if (lastKnownInfo.IsReliable())
            {
                // A reliable record that cannot be reused still seeds the root with the stored
                // folder's parent; for example, D:\Sync\Drive gives the root D:\Sync.
                syncFolder.SetRoot(Path.GetDirectoryName(lastKnownInfo.Path));
                RaisePropertyChanged(nameof(SyncFolderPath));
            }
        }

        private void OpenSyncFolder()
        {
            analytics.TrackDriveOpenFolderClicked();

            // When the bag's user is not logged in, the wizard simply closes without touching the
            // disk.
            if (!loginBag.User.IsLogged)
            {
                stepTransition.GoToState("Close");
                return;
            }

            // Re-validates the parent of the current path, so an unconfirmed non-empty folder
            // still prompts; a false result leaves the wizard on this step.
            var resultSetRootPath = ValidateAndSetRootPath(Path.GetDirectoryName(SyncFolderPath));
            if (!resultSetRootPath)
            {
                return;
            }

            var lastKnownInfo = accountInfoRepository.Read();
            try
            {
                var directoryExists = fileSystem.DirectoryExists(SyncFolderPath);
                // Zero only fills the variable when no folder exists; in that case the && below
                // never calls IsSame.
                ulong syncFolderIndexNode = 0;

                if (directoryExists)
                {
                    syncFolderIndexNode = fileSystem.GetFileInformationByPath(SyncFolderPath, true).IndexNode;
                }

                // Same account, path and index node means this is the folder recorded earlier, so
                // CreateDirectory, dbCleaner.Clean and the account info rewrite are skipped.
                if (directoryExists && lastKnownInfo.IsSame(loginBag.User.Account, SyncFolderPath, syncFolderIndexNode))
                {
                    syncUserStore.SyncUser = new SyncUser(loginBag.User.Account, loginBag.User.Token, loginBag.User.Name,
                        SyncFolderPath);
                    OpenSyncFolderAndGoToCloseStep(SyncFolderPath);
                    analytics.TrackDriveFinishSetup();
                }
                else
                {
                    // Reached for a missing folder and for one that exists but does not match the
                    // record. The directory is created before its index node is read.
                    fileSystem.CreateDirectory(SyncFolderPath);
                    dbCleaner.Clean();

                    // The index node stored here lets a later CanReuseLastKnownDirectory tell this
                    // folder apart from another one created at the same path.
                    var sfInformations = fileSystem.GetFileInformationByPath(SyncFolderPath, true);
                    var accountInfo = new AccountInfo
                    {
                        Account = loginBag.User.Account, Path = SyncFolderPath, IndexNode = sfInformations.IndexNode
                    };

                    explorerIntegration.Integrate(SyncFolderPath);

                    // Account info is written before the SyncUser is set and the wizard closes, so
                    // a later OnNavigatedTo can find it.
                    accountInfoRepository.Write(accountInfo);
                    syncUserStore.SyncUser = new SyncUser(loginBag.User.Account, loginBag.User.Token, loginBag.User.Name,
                        SyncFolderPath);
                    OpenSyncFolderAndGoToCloseStep(SyncFolderPath);
                    analytics.TrackDriveFinishSetup();
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access denied anywhere in the try re-enters this same step with an error that
                // names the full folder path.
                var mssgDenided = string.Format(LocalizersRegistry.Localize("OSS_NoAccessToFolderErrorMessage"),
                    SyncFolderPath);
                dialogService.ShowErrorNotification(mssgDenided, LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                stepTransition.GoToState("SetupSyncFolder");
            }
            catch (SystemException)
            {
                // UnauthorizedAccessException derives from SystemException and is handled above;
                // every other system exception reports the root rather than the full path.
                var rootPath = syncFolder.GetRoot();
                var createDirectoryRestricted =
                    string.Format(LocalizersRegistry.Localize("OSS_ErrorCreatingSelectedRootPath"), rootPath);
                dialogService.ShowErrorNotification(createDirectoryRestricted,
                    LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                stepTransition.GoToState("SetupSyncFolder");
            }
        }

        /// <summary>
        /// A failure to launch the folder is only logged and tracked, and the wizard closes either
        /// way; every caller has already set the SyncUser.
        /// </summary>
        private void OpenSyncFolderAndGoToCloseStep(string syncFolderPath)
        {
            try
            {
                Process.Start(syncFolderPath);
            }
            catch (Exception ex)
            {
                logger.LogError($"Open sync folder failed: '{syncFolderPath}'", ex);
                analytics.TrackDriveSetupFailed(ex.Message);
            }

            stepTransition.GoToState("Close");
        }

        /// <summary>
        /// True only when the record is reliable, the same account is logged in, and a folder still
        /// exists at the path with the recorded index node. The &amp;&amp; order means the disk is
        /// queried only after the account checks pass. Access denied while probing counts as not
        /// reusable; any other exception propagates to OnNavigatedTo.
        /// </summary>
        private bool CanReuseLastKnownDirectory(AccountInfo lastKnownInfo)
        {
            bool canReuse;

            try
            {
                var currentUser = loginBag.User;

                canReuse = lastKnownInfo.IsReliable()

                           // it still owns wht was last known
                           && currentUser.IsLogged && currentUser.Account == lastKnownInfo.Account

                           // it check directory exists - for user may have renamed the root directory & then it points
                           // to new created one
                           && fileSystem.DirectoryExists(lastKnownInfo.Path)

                           // we need to re-validate after we check directory
                           && fileSystem.GetFileInformationByPath(lastKnownInfo.Path, true).IndexNode ==
                           lastKnownInfo.IndexNode;
            }
            catch (UnauthorizedAccessException)
            {
                canReuse = false;
            }

            return canReuse;
        }

        /// <summary>
        /// The command discards the bool; only the recursive call from ValidateAndSetRootPath uses
        /// it.
        /// </summary>
        private void ChangeSyncFolder()
        {
            ChangeSyncFolderCore();
        }

        private bool ChangeSyncFolderCore()
        {
            analytics.TrackDriveDirectoryChangeClicked();

            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // A cancelled browser returns false; an accepted one returns the result of
                // validating the picked parent.
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Cleared so a newly picked location gets its own non-empty check.
                    useNotEmptyFolderConfirmed = false;
                    return ValidateAndSetRootPath(folderBrowserDialog.SelectedPath);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Takes the parent directory, not the sync folder itself; the sync folder is newPath
        /// combined with syncFolder.FolderName, for example D:\Sync becomes
        /// D:\Sync\&lt;FolderName&gt;. It returns true only after the root is set.
        /// </summary>
        private bool ValidateAndSetRootPath(string newPath)
        {
            string newFullPath = Path.Combine(newPath, syncFolder.FolderName);

            try
            {
                // Only an existing, non-empty folder triggers the prompt, and the reserved names
                // are passed to IsDirectoryEmpty.
                if (!useNotEmptyFolderConfirmed && fileSystem.DirectoryExists(newFullPath) &&
                    !fileSystem.IsDirectoryEmpty(newFullPath, reservedFileSystemNames.Names))
                {
                    MiraLor.GaldeTixResult boxResult = dialogService.ShowMessage(
                        LocalizersRegistry.Localize("OSS_ConfirmTelreZoFolderAlreadyExist"),
                        LocalizersRegistry.Localize("OSS_MessageBoxTitle"),
                        MiraLor.GaldeTixButton.YesNo,
                        MiraLor.GaldeTixImage.Exclamation);
                    // Yes falls through to set the root, No reopens the folder browser and returns
                    // its result, and any other answer returns false.
                    if (boxResult == MiraLor.GaldeTixResult.Yes)
                    {
                        useNotEmptyFolderConfirmed = true;
                    }
                    else if (boxResult == MiraLor.GaldeTixResult.No)
                    {
                        return ChangeSyncFolderCore();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                var mssgDenided = string.Format(LocalizersRegistry.Localize("OSS_NoAccessToFolderErrorMessage"),
                    newFullPath);
                dialogService.ShowErrorNotification(mssgDenided, LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                return false;
            }

            // The change is counted only when the root differs; string.Equals is ordinal, so a
            // path that differs only in letter case counts as a change.
            if (!newPath.Equals(syncFolder.GetRoot()))
            {
                analytics.TrackDriveDirectoryChanged();
            }

            // SetRoot runs even when the root is unchanged, and the bound path is refreshed
            // afterwards.
            syncFolder.SetRoot(newPath);

            RaisePropertyChanged(nameof(SyncFolderPath));

            return true;
        }
    }
}
