/*
 * Wizard step where the user picks and confirms the local sync folder. On arrival it either closes
 * the wizard at once, when the stored account info still matches the logged-in user and the folder
 * on disk by path and index node, or clears earlier directory choices and prefills the last known
 * parent folder. Folder choices go through ValidateAndSetRootPath, which asks before using a
 * non-empty folder. Opening either reuses the matching folder or creates it, calls dbCleaner.Clean
 * and writes new AccountInfo, then ensures auto-start registration; the chosen user and path go
 * into the SetupStore shared with the wizard.
 */
using Synchronizer.Core.Join;
using Synchronizer.Core.SelectiveSync;
using Synchronizer.FileSystem;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MiraLor;
using MiraLor.Controls.Dialogs;
using Synchronizer.Storage;
using Synchronizer.Common.ReservedNames;
using System.Windows.Forms;
using MiraLor.DialogServices;
using Synchronizer.Storage.Contracts;
using Synchronizer.Localization.Resources;
using Synchronizer.Drive;
using Synchronizer.Core.Errors;
using SynchronizerApp.DialogServices;
using Synchronizer.Common;
using SynchronizerApp.Extensions;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using SynchronizerApp.SystemIntegration;
using QuareFen.BrivoVia;
using Synchronizer.Core.Synchronization;
using SynchronizerApp.Dialogs.DialogParameters;
using QuareFen.BrivoVia.Login;
using Synchronizer.Storage.Data;
using Synchronizer.Core.SelectiveSync.Tree;
using SynchronizerApp.Exceptions;
using Synchronizer.Storage.Enumerations;
using OfficeSuite.TagManager;
using Synchronizer.Core.Service.SelectiveSync;
using SynchronizerApp.Dialogs.DialogResults;
using System.Buffers;
using NativeWrappers.Utilities;
using Synchronizer.Core.SelectiveSync.CacheFile;
using Synchronizer.Core.SelectiveSync.Tree.IdentifyingNodes.Services;
using Synchronizer.Core.SelectiveSync.Scanning.Services;
using SynchronizerApp.SystemRegistry;

namespace SynchronizerApp.Login.ViewModels;

public class SelectSyncFolderViewModel : WizardStepViewModel
{
    private readonly ISyncFolder syncFolder;
    private readonly IFileSystemFacade fileSystem;
    private readonly ILogger logger;
    private readonly IAccountInfoRepository accountInfoRepository;
    private readonly SetupStore setupStore;
    private readonly IDBCleaner dbCleaner;
    private readonly IDialogService dialogService;
    private readonly IReservedFileSystemNames reservedFileSystemNames;
    private readonly IExplorerIntegration explorerIntegration;
    /// <summary>
    /// Called with true throughout this class; the service it returns is cleared on arrival and
    /// read after the selective sync dialog.
    /// </summary>
    private readonly Func<bool, ISelectiveSyncService> selectiveSyncServiceFactory;
    private readonly IBrivoViaService brivoViaService;
    private readonly IAutoStart autoStart;
    /// <summary>
    /// Set once the user agrees to use a non-empty folder, so revalidating that same path in
    /// OpenSyncFolder does not ask again; reset whenever a new folder is picked in the browser.
    /// </summary>
    private bool useNotEmptyFolderConfirmed;

    public SelectSyncFolderViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IFileSystemFacade fileSystem, ISyncFolder syncFolder, IAccountInfoRepository accountInfoRepository, SetupStore setupStore, IDBCleaner dbCleaner, IDialogService dialogService, IReservedFileSystemNames reservedFileSystemNames, ILogger logger, IExplorerIntegration explorerIntegration, Func<bool, ISelectiveSyncService> selectiveSyncServiceFactory, IBrivoViaService brivoViaService, IAutoStart autoStart)
        : base(stepTransition, defaultNavigateBackStep)        
    {
        this.fileSystem = fileSystem;
        this.syncFolder = syncFolder;
        this.accountInfoRepository = accountInfoRepository;
        this.setupStore = setupStore;
        this.dbCleaner = dbCleaner;
        this.dialogService = dialogService;
        this.logger = logger;
        this.reservedFileSystemNames = reservedFileSystemNames;
        this.explorerIntegration = explorerIntegration;
        this.selectiveSyncServiceFactory = selectiveSyncServiceFactory;
        this.brivoViaService = brivoViaService;

        // Prism re-queries CanExecuteOpenSyncFolder whenever IsBusy changes, so the command is
        // disabled while an open is running and a second click cannot start another.
        OpenSyncFolderCommand = new DelegateCommand(OpenSyncFolder, CanExecuteOpenSyncFolder).ObservesProperty(() => IsBusy);
        ChangeSyncFolderCommand = new DelegateCommand(ChangeSyncFolder);
        SelectiveSyncCommand = new DelegateCommand(SelectiveSync);
        this.autoStart = autoStart;
    }

    public override string Id => "SetupSyncFolder";

    public ICommand OpenSyncFolderCommand { get; }

    public ICommand ChangeSyncFolderCommand { get; }

    public ICommand SelectiveSyncCommand { get; }

    /// <summary>
    /// Derived from syncFolder each time it is read and raises no change notification of its own,
    /// so every SetRoot is followed by RaisePropertyChanged("SyncFolderPath").
    /// </summary>
    public string SyncFolderPath => syncFolder.GetFullPath();

    public override void OnNavigatedTo(string navigateFrom)
    {
        var lastKnownInfo = accountInfoRepository.Read();
        var user = brivoViaService.User;

        // Fast path: the stored folder still exists for the same account with the same index node,
        // so setup closes with that path, OpenFolderClicked false and no earlier directory
        // selections.
        if (CanReuseLastKnownDirectory(lastKnownInfo, user))
        {
            setupStore.SyncUser = new SyncUser(user.Account, user.Token, user.Name, lastKnownInfo.Path);
            setupStore.CloudDirectories = null;
            setupStore.SelectiveSyncDirectories = null;
            setupStore.OpenFolderClicked = false;
            GoToCloseStep();

            return;
        }

        // Otherwise selection starts from scratch: previous cloud and selective-sync choices are
        // dropped both in the store and in the service.
        setupStore.CloudDirectories = null;
        setupStore.SelectiveSyncDirectories = null;
        selectiveSyncServiceFactory(true).Clear();

        // The root is set to the parent of the last folder, because the sync folder is the root
        // joined with FolderName, as ValidateAndSetRootPath also assumes.
        if(lastKnownInfo.IsReliable())
        {
            syncFolder.SetRoot(Path.GetDirectoryName(lastKnownInfo.Path));
            RaisePropertyChanged("SyncFolderPath");
        }
    }

    /// <summary>
    /// Runs from OpenSyncFolderCommand; IsBusy stays true for the whole run, including the awaited
    /// auto-start calls, and finally resets it on every exit path.
    /// </summary>
    private async void OpenSyncFolder()
    {
        try
        {
            IsBusy = true;

            // A session that is no longer logged in ends the wizard without touching the file
            // system.
            if (!brivoViaService.User.IsLogged)
            {
                stepTransition.GoToState("Close");
            }
            else if (!ValidateAndSetRootPath(Path.GetDirectoryName(this.SyncFolderPath)))
            {
                // Reached when validation fails: the confirmation or picker was cancelled or
                // access was denied. Answering No to the confirmation opens the picker instead,
                // and a valid new choice there lets this method go on with that folder.
                return;
            }
            else
            {
                var lastKnownInfo = accountInfoRepository.Read();
                try
                {
                    bool directoryExists = fileSystem.DirectoryExists(SyncFolderPath);
                    // Stays 0 when the folder is missing; the && below then skips IsSame, so this
                    // 0 is never compared.
                    ulong indexNode = 0;
                    if (directoryExists)
                    {
                        FileInformation fileInfo = fileSystem.GetFileInformationByPath(SyncFolderPath);
                        indexNode = fileInfo.IndexNode;
                    }

                    // Same account, path and index node means the folder is the one already
                    // recorded, so it is reused without being recreated and without cleaning the
                    // database.
                    if (directoryExists && lastKnownInfo.IsSame(brivoViaService.User.Account, SyncFolderPath, indexNode))
                    {
                        // remember the user and the path for easier switch
                        setupStore.SyncUser = new SyncUser(brivoViaService.User.Account, brivoViaService.User.Token, brivoViaService.User.Name, SyncFolderPath);
                        setupStore.OpenFolderClicked = true;

                        GoToCloseStep();
                    }
                    else
                    {
                        // unregistering cloud files shell extension, only if we are coming from different AlreadyCreated path or first time login
                        if (lastKnownInfo != null)
                            explorerIntegration.TryUnregisterSyncRoot();

                        // The folder must exist before its index node can be read; storing that
                        // index node in AccountInfo lets a later run tell a folder recreated at
                        // the same path from the recorded one.
                        fileSystem.CreateDirectory(SyncFolderPath);

                        dbCleaner.Clean();

                        var currentIndexNode = fileSystem.GetFileInformationByPath(SyncFolderPath);
                        var accountInfo = new AccountInfo
                        {
                            Account = brivoViaService.User.Account,
                            Path = SyncFolderPath,
                            IndexNode = currentIndexNode.IndexNode
                        };

                        accountInfoRepository.Write(accountInfo);

                        // remember the user and the path for easier switch
                        setupStore.SyncUser = new SyncUser(brivoViaService.User.Account, brivoViaService.User.Token, brivoViaService.User.Name, SyncFolderPath);
                        setupStore.OpenFolderClicked = true;

                        // Navigation is requested before the auto-start check below, which runs
                        // after either branch.
                        GoToCloseStep();
                    }

                    // register drive to auto start if it's not already registered
                    if (!await autoStart.IsAppRegisteredToAutoStart())
                        await autoStart.RegisterAppToAutoStart();
                }
                catch (UnauthorizedAccessException)
                {
                    // Access denied anywhere in the block, index node reads included, returns to
                    // this step with a message naming the full sync folder path.
                    var message = string.Format(DriveStrings.OSS_NoAccessToFolderErrorMessage, SyncFolderPath);
                    dialogService.ShowErrorNotification(message, DriveStrings.OSS_MessageBoxTitle);
                    stepTransition.GoToState("SetupSyncFolder");
                }
                catch (SystemException ex)
                {
                    // Any other SystemException, such as an IOException from CreateDirectory,
                    // reports the parent root path and is logged; UnauthorizedAccessException
                    // derives from SystemException, so its catch must stay first.
                    string rootPath = syncFolder.GetRoot();
                    string message = string.Format(DriveStrings.OSS_ErrorCreatingSelectedRootPath, rootPath);
                    dialogService.ShowErrorNotification(message, DriveStrings.OSS_MessageBoxTitle);
                    stepTransition.GoToState("SetupSyncFolder");

                    logger.LogError("Open sync folder failed: ", ex);
                }
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void GoToCloseStep()
    {
        stepTransition.GoToState("Close");
    }

    /// <summary>
    /// The &amp;&amp; chain short-circuits, so the file system is queried only for the same
    /// logged-in account, and file info is read only when the folder exists; access denied counts
    /// as not reusable, other exceptions propagate.
    /// </summary>
    private bool CanReuseLastKnownDirectory(AccountInfo lastKnownInfo, User user)
    {
        bool result;

        try
        {
            result = lastKnownInfo.IsReliable() &&
                user.IsLogged && user.Account == lastKnownInfo.Account &&
                fileSystem.DirectoryExists(lastKnownInfo.Path) &&
                fileSystem.GetFileInformationByPath(lastKnownInfo.Path).IndexNode == lastKnownInfo.IndexNode;  
        }
        catch (UnauthorizedAccessException)
        {
            result = false;
        }

        return result;
    }

    private void ChangeSyncFolder()
    {
        ChangeSyncFolderCore();
    }

    /// <summary>
    /// The dialog callback reads results from a fresh service from the factory; cloud directories
    /// are stored for any SelectiveSyncDialogResult, selective-sync directories only when
    /// HasChanges is true.
    /// </summary>
    private void SelectiveSync()
    {
        var user = brivoViaService.User;
        var parameters = new SelectiveSyncDialogParameters(new MSUser(user.Account, user.Token, user.Name));
        dialogService.ShowSelectiveSyncFromSetup(parameters, r =>
        {
            var service = selectiveSyncServiceFactory(true);
            if(r is SelectiveSyncDialogResult result)
            {
                setupStore.CloudDirectories = service.GetCloudDirectories();
                if (result.HasChanges)
                    setupStore.SelectiveSyncDirectories = service.GetSelectiveSyncDirectories();
            }
        });
    }

    /// <summary>
    /// Shows the folder browser and returns true only when a folder is picked and validates; a new
    /// pick clears the earlier non-empty confirmation because that applied to another path.
    /// </summary>
    private bool ChangeSyncFolderCore()
    {
        using (var dialog = new FolderBrowserDialog())
        {
            var dialogResult = dialog.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                useNotEmptyFolderConfirmed = false;
                return ValidateAndSetRootPath(dialog.SelectedPath);
            }
        }

        return false;
    }

    /// <summary>
    /// newPath is the parent, and the folder checked is newPath joined with FolderName; for example
    /// picking C:\Data checks C:\Data\FolderName, where entries listed in reserved names do not
    /// count as content.
    /// </summary>
    private bool ValidateAndSetRootPath(string newPath)
    {
        var testPath = Path.Combine(newPath, syncFolder.FolderName);
        try
        {
            // if selected path is not empty, show confirmation message
            if (!useNotEmptyFolderConfirmed &&
                fileSystem.DirectoryExists(testPath) &&
                !fileSystem.IsDirectoryEmpty(testPath, reservedFileSystemNames.Names))
            {
                var result = dialogService.ShowMessageBox(DriveStrings.OSS_ConfirmTelreZoFolderAlreadyExist, DriveStrings.OSS_MessageBoxTitle,
                    GaldeTixButton.YesNo, GaldeTixImage.Warning);

                // Yes records the confirmation and falls through to SetRoot; No reopens the picker
                // and returns its result; any other answer returns false and keeps the old root.
                if (result == GaldeTixResult.Yes)
                {
                    useNotEmptyFolderConfirmed = true;
                }
                else if (result == GaldeTixResult.No)
                {
                    return ChangeSyncFolderCore();
                }
                else
                    return false;
            }
        }
        catch (UnauthorizedAccessException)
        {
            var message = string.Format(DriveStrings.OSS_NoAccessToFolderErrorMessage, testPath);
            dialogService.ShowErrorNotification(message, DriveStrings.OSS_MessageBoxTitle);
            return false;
        }

        // The root changes only when the target is missing, empty or confirmed.
        syncFolder.SetRoot(newPath);
        RaisePropertyChanged("SyncFolderPath");

        return true;
    }

    private bool CanExecuteOpenSyncFolder()
    {
        return !IsBusy;
    }
}
