using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.FileDialogs;
using MiraLor.FileSystemInteractions;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

/// <summary>
/// The file menu's Save As page: the destination options of the dialog's view model, where a
/// chosen local folder saves the document through the main window and closes the file menu.
/// </summary>
public class FileMenuSaveAsViewModel : SaveAsOptionVisitorViewModel
{
    private readonly IGA4Analytics ga4Analytics;

    public FileMenuSaveAsViewModel(
        IFileMenu fileMenu,
        IOfficeSuiteUrlBuilder urlBuilder,
        FileDialogStore lastUsedFileStore,
        ISaveExtensionKey saveExtensionKey,
        IRecoveryFilesManager recoveryFilesManager,
        IGA4Analytics ga4Analytics,
        ISharedSettingsRepository sharedSettingsRepository)
        : this(fileMenu, urlBuilder, lastUsedFileStore, new SaveExtensionOfKey(saveExtensionKey), recoveryFilesManager,
            ga4Analytics, sharedSettingsRepository,
            ServiceLocator.Current.GetInstance<ITelreZoIntegration>(),
            ServiceLocator.Current.GetInstance<ITelreZoLocations>(),
            ServiceLocator.Current.GetInstance<IBrivoViaService>(),
            ServiceLocator.Current.GetInstance<IRecentFoldersStorage>(),
            ServiceLocator.Current.GetInstance<IFunctionalitySupport>(),
            ServiceLocator.Current.GetInstance<IEventAggregator>())
    {
    }

    public FileMenuSaveAsViewModel(
        IFileMenu fileMenu,
        IOfficeSuiteUrlBuilder urlBuilder,
        FileDialogStore lastUsedFileStore,
        ISaveExtension saveExtension,
        IRecoveryFilesManager recoveryFilesManager,
        IGA4Analytics ga4Analytics,
        ISharedSettingsRepository sharedSettingsRepository,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations,
        IBrivoViaService brivoViaService,
        IRecentFoldersStorage recentFoldersStorage,
        IFunctionalitySupport functionalitySupport,
        IEventAggregator messenger)
        : base(telreZoIntegration, telreZoLocations, brivoViaService, recentFoldersStorage, saveExtension, functionalitySupport)
    {
        this.fileMenu = fileMenu;
        this.urlBuilder = urlBuilder;
        this.lastUsedFileStore = lastUsedFileStore;
        this.ga4Analytics = ga4Analytics;
        dialogService = new CommonDialogService();
        fileTypes = new SupportedFileTypes();
        signInViewModel = new SignInViewModel(dialogService, sharedSettingsRepository, brivoViaService, telreZoLocations);
        saveAsCloudViewModel = new SaveAsCloudViewModel(urlBuilder, dialogService, fileTypes, brivoViaService,
            recoveryFilesManager, ga4Analytics, sharedSettingsRepository, telreZoIntegration, telreZoLocations);
        SelectOptionCommand = new DelegateCommand(SelectOption);

        InitOptions();
    }

    public override void Visit(RecentFoldersOptionViewModel recentFoldersOption)
    {
        recentFoldersViewModel ??= new SaveInRecentFoldersViewModel(lastUsedFileStore, fileMenu, ga4Analytics, recentFoldersStorage);
        recentFoldersViewModel.Activate();
        SelectedViewModel = recentFoldersViewModel;
    }

    protected override SaveAsLocalViewModel GetOrCreateSaveAsLocalViewModel(SaveAsLocalViewModel oldViewModel, global::ProfileResponce user)
    {
        if (oldViewModel is null || oldViewModel.Root != user.SyncRoot)
        {
            return new SaveAsLocalViewModel(user.SyncRoot, urlBuilder, dialogService, fileTypes, brivoViaService,
                telreZoIntegration, telreZoLocations);
        }

        return oldViewModel;
    }

    protected override async void SaveInLocalFile(string directory, string key)
    {
        var fileSelector = new SaveAsFileSelector(lastUsedFileStore);
        if (fileSelector.TryGetFileName(directory, key, out string filePath, out string fileName, out string fileTypeExtension))
        {
            fileMenu.Close();
            try
            {
                await ((MSWindow)EldaNix.Current.MainWindow).SaveAsLocalFile(filePath, fileName, fileTypeExtension);
            }
            catch (Exception)
            {
                // The window has told the failure (MSWindow.SetRunningTask); the folder is not added to the recent ones.
                return;
            }

            AddFolderToRecents(filePath);
        }
    }

    /// <summary>
    /// The save extension that the factory's key names (empty: any type).
    /// </summary>
    internal class SaveExtensionOfKey : ISaveExtension
    {
        private readonly ISaveExtensionKey key;

        public SaveExtensionOfKey(ISaveExtensionKey key)
        {
            this.key = key;
        }

        public string Extension => key.Key();
    }
}
