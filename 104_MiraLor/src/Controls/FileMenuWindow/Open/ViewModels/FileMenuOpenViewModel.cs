using System.Collections.ObjectModel;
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
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.Settings;
using Prism.Events;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// The file menu's Open page: the recent files, the drive (its synced folder, or sign-in), and the
/// installed sync folders and the browse option, which open a file picker in their folder.
/// </summary>
public class FileMenuOpenViewModel : OptionVisitorViewModel
{
    private readonly RecentFilesViewModel recentFilesViewModel;
    private readonly IOfficeSuiteUrlBuilder urlBuilder;
    private readonly FileDialogStore lastUsedFileStore;
    private readonly ILocalFileOpener localFileOpener;
    private readonly IDirectoryFileOpener directoryFileOpener;
    private readonly string fileFilter;
    private readonly ITelreZoIntegration telreZoIntegration;
    private readonly ITelreZoLocations telreZoLocations;
    private readonly IBrivoViaService brivoViaService;
    private readonly ILogger logger;
    private readonly CommonDialogService dialogService = new CommonDialogService();
    private readonly SignInViewModel signInViewModel;
    private OptionViewModelBase selectedItem;
    private BindableBase selectedViewModel;
    private OpenLocalMyFilesViewModel openLocalViewModel;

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
        this.recentFilesViewModel = recentFilesViewModel;
        this.urlBuilder = urlBuilder;
        this.lastUsedFileStore = lastUsedFileStore;
        this.localFileOpener = localFileOpener;
        this.directoryFileOpener = directoryFileOpener;
        this.fileFilter = fileFilter;
        this.telreZoIntegration = telreZoIntegration;
        this.telreZoLocations = telreZoLocations;
        this.brivoViaService = brivoViaService;
        this.logger = logger;
        signInViewModel = new SignInViewModel(dialogService, sharedSettingsRepository, brivoViaService, telreZoLocations);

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
    /// The drive's files when its synced folder is known; sign-in when no user is signed in.
    /// </summary>
    protected override async void SelectViewModel()
    {
        if (!brivoViaService.User.IsLogged)
        {
            SelectedViewModel = signInViewModel;
            return;
        }

        Result<ProfileResponce> profileResult = await telreZoIntegration.TryGetTelreZoProfile();
        if (profileResult.IsSuccess)
        {
            if (openLocalViewModel is null || openLocalViewModel.Root != profileResult.Response.SyncRoot)
            {
                openLocalViewModel = new OpenLocalMyFilesViewModel(profileResult.Response.SyncRoot, fileFilter, urlBuilder,
                    dialogService, localFileOpener, brivoViaService, telreZoIntegration, telreZoLocations, logger);
            }

            SelectedViewModel = openLocalViewModel;
        }
    }
}
