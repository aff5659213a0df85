/*
 * Backs the Save As dialog, which offers several places to save, each option opening its own child
 * view model inside the dialog. The constructor wires the shared services, fills base-class fields
 * with defaults, and builds the option list. OnDialogOpened then applies the dialog parameters,
 * builds the cloud view model, and selects the default option. Child view models receive
 * RaiseRequestClose as their close callback, so whatever they report becomes the dialog result.
 * While the dialog is open, a DialogHiddenEvent on the messenger hides it through Hide; the
 * subscription is removed again in OnDialogClosed.
 */
using System;
using Prism.Commands;
using Prism.Events;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.FileDialogs;
using MiraLor.FileSystemInteractions;
using MiraLor.OfficeSuiteUrl;
using MiraLor.PubSubEvents;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

public class SaveAsDialogViewModel : SaveAsOptionVisitorViewModel, IDialogAware
{
    private readonly IEventAggregator messenger;
    private readonly IRecoveryFilesManager recoveryFilesManager;
    private readonly IGA4Analytics ga4Analytics;
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    private bool isVisible;
    /// <summary>
    /// Set only from SaveAsDialogParameters. It is passed to the recent-folders view model and the
    /// local file selector, and it overrides names chosen by the base class.
    /// </summary>
    private string forcedFileName;
    private string title;

    public SaveAsDialogViewModel(
        IEventAggregator messenger,
        IOfficeSuiteUrlBuilder urlBuilder,
        IRecoveryFilesManager recoveryFilesManager,
        IGA4Analytics ga4Analytics,
        ISharedSettingsRepository sharedSettingsRepository,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations,
        QuareFen.BrivoVia.IBrivoViaService brivoViaService,
        IRecentFoldersStorage recentFoldersStorage,
        IFunctionalitySupport functionalitySupport)
        : base(
            telreZoIntegration,
            telreZoLocations,
            brivoViaService,
            recentFoldersStorage,
            new CommonSaveExtension(),
            functionalitySupport)
    {
        this.messenger = messenger;
        this.recoveryFilesManager = recoveryFilesManager;
        this.ga4Analytics = ga4Analytics;
        this.sharedSettingsRepository = sharedSettingsRepository;
        // These are base-class fields. fileTypes starts as every supported type and is narrowed in
        // OnDialogOpened when the parameters name an extension.
        this.urlBuilder = urlBuilder;
        dialogService = new CommonDialogService();
        fileTypes = new SupportedFileTypes();
        lastUsedFileStore = EldaNix.Current.LastUsedDocumentStore;
        signInViewModel = new Common.ViewModels.SignInViewModel(
            dialogService,
            sharedSettingsRepository,
            brivoViaService,
            telreZoLocations);
        SelectOptionCommand = new DelegateCommand(SelectOption);

        IsVisible = true;
        Title = QuareFen.Localization.Resources.SharedStrings.miStartFileMenuSaveAs;

        // Runs last, after every service and view model above has been assigned.
        InitOptions();
    }

    /// <summary>
    /// Raised only through RaiseRequestClose; a null result means the dialog closed without
    /// choosing a file.
    /// </summary>
    public event Action<IDialogResult> RequestClose;
    public event Action<IDialogResult> ResultChanged;

    public string Title
    {
        get => title;
        private set => SetProperty(ref title, value);
    }

    public bool IsVisible
    {
        get => isVisible;
        set => SetProperty(ref isVisible, value);
    }

    #region IDialogAware
    /// <summary>
    /// Closing is never vetoed.
    /// </summary>
    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        // Pairs with the Subscribe in OnDialogOpened, so a closed dialog no longer reacts to
        // DialogHiddenEvent.
        messenger.GetEvent<DialogHiddenEvent>().Unsubscribe(Hide);
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        messenger.GetEvent<DialogHiddenEvent>().Subscribe(Hide);
        if (parameters is SaveAsDialogParameters saveAsDialogParameters)
        {
            Title = saveAsDialogParameters.Title;
            forcedFileName = saveAsDialogParameters.ForcedFileName;
            // Only a non-null SaveExtension replaces saveExtension and narrows fileTypes to that
            // one extension; otherwise the constructor defaults stay (CommonSaveExtension and all
            // types).
            saveExtension = saveAsDialogParameters.SaveExtension ?? saveExtension;
            fileTypes = saveAsDialogParameters.SaveExtension != null ? new SupportedFileTypes(saveAsDialogParameters.SaveExtension.Extension) : fileTypes;
        }
        // Rebuilt on every opening and after the parameters are applied, so it sees the narrowed
        // file types.
        saveAsCloudViewModel = new SaveAsCloudDialogViewModel(
            urlBuilder,
            dialogService,
            fileTypes,
            brivoViaService,
            recoveryFilesManager,
            RaiseRequestClose,
            ga4Analytics,
            sharedSettingsRepository,
            telreZoIntegration,
            telreZoLocations);

        SelectDefaultOption();
    }

    public override void Visit(RecentFoldersOptionViewModel recentFoldersOption)
    {
        // Created on the first visit only, capturing forcedFileName and saveExtension as they are
        // at that moment; later visits reuse it and just reactivate it.
        recentFoldersViewModel ??= new SaveInRecentFoldersDialogViewModel(
            messenger,
            forcedFileName,
            saveExtension,
            lastUsedFileStore,
            ga4Analytics,
            RaiseRequestClose,
            recentFoldersStorage);

        recentFoldersViewModel.Activate();
        SelectedViewModel = recentFoldersViewModel;
    }
    #endregion

    protected virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose?.Invoke(dialogResult);
    }

    protected override bool ShouldUpdateSelectedViewModel(MiraLor.EventArguments.UserInfoArgs e)
    {
        // A change of user info refreshes the shown view model only while the drive option is
        // selected.
        return SelectedItem is OfficeSuiteDriveOptionViewModel;
    }

    protected override void SaveInLocalFile(string directory, string key)
    {
        // The dialog is hidden before the file selector appears. If TryGetFileName fails, for
        // example because the user cancels, dialogResult stays null and the dialog closes with no
        // result.
        IsVisible = false;
        IDialogResult dialogResult = null;
        var fileSelectorService = new SaveAsFileSelector(lastUsedFileStore);

        fileSelectorService.ForcedFileName = forcedFileName;
        // CommonSaveExtension means no restriction; any other extension is added as the only
        // forced filter.
        if (saveExtension is not CommonSaveExtension)
        {
            fileSelectorService.ForcedFilter.Add(saveExtension.Extension);
        }

        if (fileSelectorService.TryGetFileName(directory, key, out string fileName, out string format, out string extensionName))
        {
            dialogResult = new SaveAsLocalFileDialogResult(fileName, format, extensionName);
            // The chosen file's folder is added to recents only after a successful pick.
            AddFolderToRecents(fileName);
        }
        RaiseRequestClose(dialogResult);
    }

    protected override SaveAsLocalViewModel GetOrCreateSaveAsLocalViewModel(SaveAsLocalViewModel oldViewModel, global::ProfileResponce user)
    {
        // The old view model is reused unless there is none yet or its Root differs from the
        // user's current SyncRoot, as when another account is signed in.
        if (oldViewModel is null || oldViewModel.Root != user.SyncRoot)
        {
            return new SaveAsLocalDialogViewModel(
                user.SyncRoot,
                urlBuilder,
                dialogService,
                fileTypes,
                RaiseRequestClose,
                brivoViaService,
                telreZoIntegration,
                telreZoLocations);
        }

        return oldViewModel;
    }

    protected override void SelectFileNameAndFileType(ISaveAsViewModel saveAsViewModel, FileEntry openedFile)
    {
        base.SelectFileNameAndFileType(saveAsViewModel, openedFile);
        // A blank or whitespace forced name leaves the base class's choice untouched.
        if (!string.IsNullOrWhiteSpace(forcedFileName))
        {
            saveAsViewModel.FileName = forcedFileName;
        }
    }

    private void Hide()
    {
        IsVisible = false;
    }
}
