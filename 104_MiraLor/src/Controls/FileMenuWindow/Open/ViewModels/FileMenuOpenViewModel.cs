using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.RecentFiles;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.DialogServices;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.Logging;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.Settings;
using Prism.Events;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// The file menu's Open page: the recent files, the drive (its synced folder, or sign-in), and the
/// installed sync folders and the browse option, which open a file picker in their folder. With no
/// synced folder the drive's files are browsed in the cloud.
/// </summary>
public class FileMenuOpenViewModel : OptionVisitorViewModel
{
    private readonly RecentFilesViewModel recentFilesViewModel;
    protected readonly IFileMenu _fileMenu;
    protected readonly IOfficeSuiteUrlBuilder _urlBuilder;
    protected readonly string _fileFilter;
    protected readonly ITelreZoIntegration _telreZoIntegration;
    protected readonly CommonDialogService _dialogService = new CommonDialogService();
    private readonly FileDialogStore lastUsedFileStore;
    private readonly IRecoveryFilesManager recoveryFilesManager;
    private readonly ILocalFileOpener localFileOpener;
    private readonly IDirectoryFileOpener directoryFileOpener;
    private readonly ITelreZoLocations telreZoLocations;
    private readonly IBrivoViaService brivoViaService;
    private readonly ILogger logger;
    private readonly SignInViewModel signInViewModel;
    private readonly DriveCardsViewModel driveCardsViewModel;
    private OptionViewModelBase selectedItem;
    private BindableBase selectedViewModel;
    private OpenLocalMyFilesViewModel openLocalViewModel;
    private OpenCloudViewModel openCloudViewModel;

    public FileMenuOpenViewModel(
        IFileMenu fileMenu,
        RecentFilesViewModel recentFilesViewModel,
        IOfficeSuiteUrlBuilder urlBuilder,
        FileDialogStore lastUsedFileStore,
        IRecoveryFilesManager recoveryFilesManager,
        ILocalFileOpener localFileOpener,
        IDirectoryFileOpener directoryFileOpener,
        ISharedSettingsRepository sharedSettingsRepository,
        string fileFilter,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations,
        IBrivoViaService brivoViaService,
        IFunctionalitySupport functionalitySupport,
        IEventAggregator eventAggregator,
        ILogger logger) : base(brivoViaService)
    {
        _fileMenu = fileMenu;
        this.recentFilesViewModel = recentFilesViewModel;
        _urlBuilder = urlBuilder;
        this.lastUsedFileStore = lastUsedFileStore;
        this.recoveryFilesManager = recoveryFilesManager;
        this.localFileOpener = localFileOpener;
        this.directoryFileOpener = directoryFileOpener;
        _fileFilter = fileFilter;
        _telreZoIntegration = telreZoIntegration;
        this.telreZoLocations = telreZoLocations;
        this.brivoViaService = brivoViaService;
        this.logger = logger;
        signInViewModel = new SignInViewModel(_dialogService, sharedSettingsRepository, brivoViaService, telreZoLocations);
        driveCardsViewModel = new DriveCardsViewModel(brivoViaService, _dialogService, urlBuilder, sharedSettingsRepository, telreZoIntegration, telreZoLocations);

        Options = new ObservableCollection<OptionViewModelBase>
        {
            new RecentFoldersOptionViewModel(SharedStrings.miRecentFolders, "Recent")
        };
        var driveOptions = new DriveOptionViewModel[]
        {
            new OneDriveOptionViewModel(SharedStrings.miStartFileMenuOneDrive, "OneDrive"),
            new GoogleDriveOpitonViewModel(SharedStrings.miStartFileMenuGoogleDrive, "GoogleDrive"),
            new DropboxOptionViewModel(SharedStrings.miStartFileMenuDropbox, "DropBox"),
            new BoxDriveOptionViewModel(SharedStrings.miStartFileMenuBoxDrive, "BoxLogo"),
            new YandexDiskOptionViewModel(InternationalStrings.miStartFileMenuYandexDisk, "YandexDisk")
        };
        var myWorkDriveOption = new MyWorkDriveOptionViewModel(this, InternationalStrings.miStartFileMenuMyWorkDrive, "MyWorkDrive");
        Options.Add(new SeparatorOptionViewModel());
        if (functionalitySupport.SupportsTelreZo)
        {
            Options.Add(new OfficeSuiteDriveOptionViewModel(InternationalStrings.miStartFileMenuTelreZo, "TelreZo"));
        }
        foreach (DriveOptionViewModel option in driveOptions)
        {
            if (option.IsInstalled)
            {
                Options.Add(option);
            }
        }
        if (myWorkDriveOption.IsInstalled)
        {
            Options.Add(myWorkDriveOption);
        }
        Options.Add(new SeparatorOptionViewModel());
        Options.Add(new DirectoryBrowseOptionViewModel(SharedStrings.miStartFileMenuBrowse, "Browse"));
    }

    /// <summary>
    /// A page that opens what is chosen through the given actions: a drive file, a local file, and a
    /// file picked in a folder. The account and the drive's places are the program's own.
    /// </summary>
    public FileMenuOpenViewModel(
        IFileMenu fileMenu,
        RecentFilesViewModel recentFilesViewModel,
        IOfficeSuiteUrlBuilder urlBuilder,
        FileDialogStore lastUsedFileStore,
        IRecoveryFilesManager recoveryFilesManager,
        Action<DriveFile> openDriveFile,
        Action<string> openLocalFile,
        Action<string> openFileFromDirectory,
        ISharedSettingsRepository sharedSettingsRepository,
        string fileFilter,
        ITelreZoIntegration telreZoIntegration)
        : this(fileMenu, recentFilesViewModel, urlBuilder, lastUsedFileStore, recoveryFilesManager,
            new ActionFileOpener(openDriveFile, openLocalFile, openFileFromDirectory), new ActionFileOpener(openDriveFile, openLocalFile, openFileFromDirectory),
            sharedSettingsRepository, fileFilter, telreZoIntegration, ServiceLocator.Current.GetInstance<ITelreZoLocations>(), BrivoVia.BrivoVia.Instance,
            ServiceLocator.Current.GetInstance<IFunctionalitySupport>(), ServiceLocator.Current.GetInstance<IEventAggregator>(), new Logger())
    {
    }

    public ObservableCollection<OptionViewModelBase> Options { get; }

    public OptionViewModelBase SelectedItem
    {
        get => selectedItem;
        set => SetProperty(ref selectedItem, value);
    }

    public BindableBase SelectedViewModel
    {
        get => selectedViewModel;
        private set => SetProperty(ref selectedViewModel, value);
    }

    /// <summary>
    /// Selects the option at the index (as another page's SubMenuItemParameters names it) and runs it.
    /// </summary>
    public void SelectOption(int index)
    {
        if (index < 0 || index >= Options.Count)
        {
            return;
        }

        SelectedItem = Options[index];
        SelectedItem.Accept(this);
    }

    /// <summary>
    /// On activation: the drive page is reloaded; any other choice goes back to the recent files.
    /// </summary>
    public void RefreshSelectedOption()
    {
        if (SelectedItem is OfficeSuiteDriveOptionViewModel)
        {
            SelectViewModel();
        }
        else
        {
            SelectOption(0);
        }
    }

    public override void Visit(RecentFoldersOptionViewModel recentFoldersOption) => SelectedViewModel = recentFilesViewModel;

    public override void Visit(OfficeSuiteDriveOptionViewModel officeSuiteDriveOption) => SelectViewModel();

    public override void Visit(DirectoryBrowseOptionViewModel directoryBrowseOption) =>
        _ = directoryFileOpener.OpenFileFromDirectory(lastUsedFileStore?.LastUsedFilePath);

    public override void Visit(DropboxOptionViewModel dropBoxOption) => _ = directoryFileOpener.OpenFileFromDirectory(dropBoxOption.GetCachedDirectory());

    public override void Visit(GoogleDriveOpitonViewModel googleDriveOption) => _ = directoryFileOpener.OpenFileFromDirectory(googleDriveOption.GetCachedDirectory());

    public override void Visit(OneDriveOptionViewModel oneDriveOption) => _ = directoryFileOpener.OpenFileFromDirectory(oneDriveOption.GetCachedDirectory());

    public override void Visit(BoxDriveOptionViewModel boxDriveOption) => _ = directoryFileOpener.OpenFileFromDirectory(boxDriveOption.GetCachedDirectory());

    public override void Visit(YandexDiskOptionViewModel yandexDiskDriveOption) => _ = directoryFileOpener.OpenFileFromDirectory(yandexDiskDriveOption.GetCachedDirectory());

    public override void Visit(MyWorkDriveOptionViewModel myWorkDriveDriveOption) => _ = directoryFileOpener.OpenFileFromDirectory(myWorkDriveDriveOption.DriveLetter);

    protected override bool ShouldUpdateSelectedViewModel(MiraLor.EventArguments.UserInfoArgs e) => SelectedItem is OfficeSuiteDriveOptionViewModel;

    /// <summary>
    /// The drive's files when its synced folder is known, else from the cloud; sign-in when no user
    /// is signed in.
    /// </summary>
    protected override async void SelectViewModel()
    {
        if (!brivoViaService.User.IsLogged)
        {
            SelectedViewModel = signInViewModel;
            return;
        }

        Result<ProfileResponce> profileResult = await _telreZoIntegration.TryGetTelreZoProfile();
        if (profileResult.IsSuccess)
        {
            if (openLocalViewModel is null || openLocalViewModel.Root != profileResult.Response.SyncRoot)
            {
                openLocalViewModel = new OpenLocalMyFilesViewModel(profileResult.Response.SyncRoot, _fileFilter, _urlBuilder,
                    _dialogService, localFileOpener, brivoViaService, _telreZoIntegration, telreZoLocations, logger);
            }

            openLocalViewModel.Refresh();
            SelectedViewModel = openLocalViewModel;
        }
        else
        {
            openCloudViewModel ??= new OpenCloudViewModel(
                CreateCloudFilesFactory(recoveryFilesManager, driveFile => localFileOpener.OpenOrRecoverCloudFile(driveFile).Forget(logger)),
                driveCardsViewModel);
            openCloudViewModel.Refresh();
            SelectedViewModel = openCloudViewModel;
        }
    }

    /// <summary>
    /// The drive's "my files" and "shared with me" lists, each opening the chosen file.
    /// </summary>
    protected virtual IOpenFilesViewModelsFactory CreateCloudFilesFactory(IRecoveryFilesManager recoveryFilesManager, Action<DriveFile> openDriveFile) =>
        new CloudFilesViewModelsFactory(_fileFilter, _urlBuilder, _dialogService, brivoViaService, recoveryFilesManager, localFileOpener,
            _telreZoIntegration, telreZoLocations, logger);

    /// <summary>
    /// Opens through the actions that the page was given.
    /// </summary>
    private sealed class ActionFileOpener(Action<DriveFile> openDriveFile, Action<string> openLocalFile, Action<string> openFileFromDirectory)
        : ILocalFileOpener, IDirectoryFileOpener
    {
        public Task OpenOrRecoverLocalFiles(IEnumerable<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                openLocalFile(fileName);
            }

            return Task.CompletedTask;
        }

        public Task<bool> OpenOrRecoverLocalFile(string filePath)
        {
            openLocalFile(filePath);
            return Task.FromResult(true);
        }

        public Task<bool> OpenOrRecoverCloudFile(DriveFile driveFile)
        {
            openDriveFile(driveFile);
            return Task.FromResult(true);
        }

        /// <summary>
        /// No list of this page holds shared links.
        /// </summary>
        public Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access) => Task.FromResult(false);

        public Task OpenFileFromDirectory(string directory)
        {
            openFileFromDirectory(directory);
            return Task.CompletedTask;
        }
    }
}
