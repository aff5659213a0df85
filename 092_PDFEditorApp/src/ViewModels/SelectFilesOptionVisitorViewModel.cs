/*
 * Builds the list of file sources for the select-files dialog and, as a visitor, decides what
 * choosing each source does. Recent shows the recent-files picker. The TelreZo option shows
 * sign-in, a browser over the local sync root, or a cloud browser. Every other source opens the
 * system file dialog in a starting directory. However a file is picked, its result is published on
 * SelectDialogClosedEvent for the hosting dialog. The constructor builds the options and selects
 * the first one, but views appear only when an option is visited through SelectOptionCommand or
 * RefreshSelectedOption.
 */
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.EventArguments;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.PubSubEvents;
using Synchronizer.WCF.Contracts.DataContracts;
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using System.Collections.ObjectModel;
using PDFEditorApp.ViewModels;
using CommonServiceLocator;

namespace PDFEditorApp.ViewModels
{
    public class SelectFilesOptionVisitorViewModel : OptionVisitorViewModel
    {
        /// <summary>
        /// Resource key for the recent-files title; it is applied both in the constructor and on
        /// every visit to Recent.
        /// </summary>
        private const string RecentFilesTitle = "miRecentFilesRecent";
        private readonly FileDialogStore lastUsedFileStore;
        private readonly IEventAggregator messenger;
        /// <summary>
        /// Chooses between the multi-file and single-file result types. Only the first constructor
        /// can set it, so the shorter one always gives single-file picks.
        /// </summary>
        private readonly bool multiselect;
        private readonly string fileFilter;

        protected readonly ITelreZoIntegration telreZoIntegration;

        /// <summary>
        /// Null when built through the shorter constructor, in which case no Recent option is added
        /// to the list.
        /// </summary>
        private SelectDialogRecentFilesViewModel recentFilesViewModel = null;
        /// <summary>
        /// The view shown for the current option. Assigning it raises change notification through
        /// SetProperty.
        /// </summary>
        private BindableBase selectedViewModel = null;

        private OpenCloudViewModel openCloudViewModel;
        /// <summary>
        /// Cached and rebuilt only when the TelreZo sync root differs from the one it was built
        /// for.
        /// </summary>
        private OpenLocalViewModel openLocalViewModel;
        private SignInViewModel signInViewModel;
        private ObservableCollection<OptionViewModelBase> openOptions;
        private OptionViewModelBase selectedItem;
        private DelegateCommand<OptionViewModelBase> selectOptionCommand;
        /// <summary>
        /// Kept as a field because SelectViewModel builds OpenLocalViewModel from it later; the
        /// cloud factory is needed only once, here in the constructor.
        /// </summary>
        private IOpenFilesViewModelsFactory localFilesViewModelsFactory;

        public SelectFilesOptionVisitorViewModel(SelectDialogRecentFilesViewModel recentFilesViewModel,
            string fileFilter,
            FileDialogStore lastUsedFileStore,
            IEventAggregator messenger,
            IOfficeSuiteUrlBuilder urlBuilder,
            IRecoveryFilesManager recoveryFilesManager,
            CommonDialogService dialogService,
            ISharedSettingsRepository sharedSettingsRepository,
            ITelreZoIntegration telreZoIntegration,
            bool multiselect = false)
        {
            this.fileFilter = fileFilter;
            this.lastUsedFileStore = lastUsedFileStore;
            this.messenger = messenger;
            this.telreZoIntegration = telreZoIntegration;
            this.multiselect = multiselect;

            if (recentFilesViewModel != null)
            {
                this.recentFilesViewModel = recentFilesViewModel;
                // Titles the recent list before it is first shown; Visit sets the title again each
                // time.
                recentFilesViewModel.Title = GetTextFromResources(RecentFilesTitle);
            }

            signInViewModel = new SignInViewModel(new CommonDialogService(), sharedSettingsRepository, BrivoVia.Instance, null);
            selectOptionCommand = new DelegateCommand<OptionViewModelBase>(SelectOption);

            // The local factory gets both callbacks, publishing a local result for plain files and
            // a cloud result for drive files. The cloud factory only gets the drive callback.
            localFilesViewModelsFactory = new PDFExtraLocalFilesViewModelsFactory(fileFilter,
                urlBuilder,
                dialogService,
                BrivoVia.Instance,
                recoveryFilesManager,
                SelectLocalFileAction,
                SelectDriveFileAction,
                telreZoIntegration);

            var cloudfilesViewModelsFactory = new PDFExtraCloudFilesViewModelsFactory(fileFilter,
                urlBuilder,
                dialogService,
                BrivoVia.Instance,
                recoveryFilesManager,
                SelectDriveFileAction,
                telreZoIntegration);
            var driveCardsViewModel = new DriveCardsViewModel(BrivoVia.Instance, dialogService, urlBuilder, sharedSettingsRepository, telreZoIntegration,
                ServiceLocator.Current.GetInstance<ITelreZoLocations>());

            openCloudViewModel = new OpenCloudViewModel(cloudfilesViewModelsFactory, driveCardsViewModel);

            // Exposed so SelectFilesDialogViewModel can parse the same filter for drag-and-drop
            // extensions.
            FileFilter = fileFilter;

            // InitOptions must run before SelectDefaultOption, which reads openOptions. Because it
            // is virtual, an override runs here before any derived constructor body.
            InitOptions();

            // Only assigns SelectedItem. Nothing in this class visits from the setter, so the
            // option's view appears after RefreshSelectedOption or SelectOptionCommand.
            SelectDefaultOption();
        }

        /// <summary>
        /// Passes a null recent-files view model and leaves multiselect false, so there is no
        /// Recent option and picks are single-file.
        /// </summary>
        public SelectFilesOptionVisitorViewModel(
            string fileFilter,
            FileDialogStore lastUsedFileStore,
            IEventAggregator messenger,
            IOfficeSuiteUrlBuilder urlBuilder,
            IRecoveryFilesManager recoveryFilesManager,
            CommonDialogService dialogService,
            ISharedSettingsRepository sharedSettingsRepository,
            ITelreZoIntegration telreZoIntegration) : this(null, fileFilter, lastUsedFileStore, messenger, urlBuilder,
               recoveryFilesManager, dialogService, sharedSettingsRepository, telreZoIntegration)
        {
        }

        public BindableBase SelectedViewModel
        {
            get { return selectedViewModel; }

            private set { SetProperty(ref selectedViewModel, value); }
        }

        public OptionViewModelBase SelectedItem
        {
            get { return selectedItem; }
            set { SetProperty(ref selectedItem, value); }
        }

        public ObservableCollection<OptionViewModelBase> OpenOptions
        {
            get { return openOptions; }
            private set { SetProperty(ref openOptions, value); }
        }

        public ICommand SelectOptionCommand => selectOptionCommand;

        public string FileFilter { get; }

        public void RefreshSelectedOption()
        {
            // Re-runs the visitor for the current option; with no selection it does nothing.
            SelectedItem?.Accept(this);
        }

        public override void Visit(RecentOpionViewModel recentOption)
        {
            recentFilesViewModel.Title = GetTextFromResources(RecentFilesTitle);
            // Loads only when no load is already running, so a repeat visit does not start a
            // second one.
            if (!recentFilesViewModel.IsBusy)
            {
                recentFilesViewModel.Load();
            }
            SelectedViewModel = recentFilesViewModel;
        }

        public override void Visit(DirectoryBrowseOptionViewModel directoryBrowseOption)
        {
            // Browse starts the system dialog in the last-used path.
            SelectLocalFile(lastUsedFileStore.LastUsedFilePath);
        }

        public override void Visit(OneDriveOptionViewModel oneDriveOption)
        {
            // Sync-client options open the system dialog in that client's cached local folder;
            // MyWorkDrive uses its drive letter instead.
            string directory = oneDriveOption.GetCachedDirectory();
            SelectLocalFile(directory);
        }

        public override void Visit(DropboxOptionViewModel dropBoxOption)
        {
            string directory = dropBoxOption.GetCachedDirectory();
            SelectLocalFile(directory);
        }

        public override void Visit(GoogleDriveOpitonViewModel googleDriveOption)
        {
            string directory = googleDriveOption.GetCachedDirectory();
            SelectLocalFile(directory);
        }

        public override void Visit(BoxDriveOptionViewModel boxDriveOption)
        {
            string directory = boxDriveOption.GetCachedDirectory();
            SelectLocalFile(directory);
        }

        public override void Visit(YandexDiskOptionViewModel yandexDiskDriveOption)
        {
            string directory = yandexDiskDriveOption.GetCachedDirectory();
            SelectLocalFile(directory);
        }

        public override void Visit(MyWorkDriveOptionViewModel myWorkDriveDriveOption)
        {
            string directory = myWorkDriveDriveOption.DriveLetter;
            SelectLocalFile(directory);
        }

        public override void Visit(OfficeSuiteDriveOptionViewModel officeSuiteDriveOption)
        {
            SelectViewModel();
        }

        protected virtual void InitOptions()
        {
            // Fills the field directly, so OpenOptions raises no change notification here.
            openOptions = new ObservableCollection<OptionViewModelBase>();
            // One separator instance is reused. With recent files, the order is Recent, separator,
            // TelreZo, installed drives, separator, Browse. Without them, TelreZo comes first and
            // becomes the default.
            var separator = new SeparatorOptionViewModel();

            if (recentFilesViewModel != null)
            {
                var recentOption = new RecentOpionViewModel(GetTextFromResources("miStartFileMenuRecentDocuments"), GetImageFromResources("Recent"));
                openOptions.Add(recentOption);
                openOptions.Add(separator);
            }

            var telreZoOption = new OfficeSuiteDriveOptionViewModel(GetTextFromResources("miStartFileMenuTelreZo"), GetImageFromResources("TelreZo"));
            var oneDriveOption = new OneDriveOptionViewModel(GetTextFromResources("miStartFileMenuOneDrive"), GetImageFromResources("OneDrive"));
            var googleDriveOption = new GoogleDriveOpitonViewModel(GetTextFromResources("miStartFileMenuGoogleDrive"), GetImageFromResources("GoogleDrive"));
            var dropBoxOption = new DropboxOptionViewModel(GetTextFromResources("miStartFileMenuDropbox"), GetImageFromResources("DropBox"));
            var boxDriveOption = new BoxDriveOptionViewModel(GetTextFromResources("miStartFileMenuBoxDrive"), GetImageFromResources("BoxLogo"));
            var yandexDiskOption = new YandexDiskOptionViewModel(GetTextFromResources("miStartFileMenuYandexDisk"), GetImageFromResources("YandexDisk"));
            var myWorkDriveOption = new MyWorkDriveOptionViewModel(this, GetTextFromResources("miStartFileMenuMyWorkDrive"), GetImageFromResources("MyWorkDrive"));

            var directoryBrowseOption = new DirectoryBrowseOptionViewModel(GetTextFromResources("miStartFileMenuBrowse"), GetImageFromResources("Browse"));

            // TelreZo is always listed; each sync-client option is added only when IsInstalled
            // reports its client.
            openOptions.Add(telreZoOption);

            if (oneDriveOption.IsInstalled)
            {
                openOptions.Add(oneDriveOption);
            }

            if (googleDriveOption.IsInstalled)
            {
                openOptions.Add(googleDriveOption);
            }

            if (dropBoxOption.IsInstalled)
            {
                openOptions.Add(dropBoxOption);
            }

            if (boxDriveOption.IsInstalled)
            {
                openOptions.Add(boxDriveOption);
            }

            if (yandexDiskOption.IsInstalled)
            {
                openOptions.Add(yandexDiskOption);
            }

            if (myWorkDriveOption.IsInstalled)
            {
                openOptions.Add(myWorkDriveOption);
            }

            openOptions.Add(separator);
            openOptions.Add(directoryBrowseOption);
        }

        protected override void SelectViewModel()
        {
            // A user who is not signed in sees the sign-in view, whatever the profile state.
            if (!BrivoVia.Instance.CurrentUser.IsLogged)
            {
                SelectedViewModel = signInViewModel;
            }
            else
            {
                // With a TelreZo profile, files are browsed under the local SyncRoot through the
                // local factory; otherwise the cloud browser is shown. Either view is refreshed on
                // every visit.
                if (telreZoIntegration.TryGetTelreZoProfile(out ProfileResponce drive))
                {
                    if (openLocalViewModel == null || openLocalViewModel.Root != drive.SyncRoot)
                    {
                        openLocalViewModel = new OpenLocalViewModel(localFilesViewModelsFactory, drive.SyncRoot);
                    }
                    openLocalViewModel.Refresh();
                    SelectedViewModel = openLocalViewModel;
                }
                else
                {
                    openCloudViewModel.Refresh();
                    SelectedViewModel = openCloudViewModel;
                }
            }
        }

        protected override bool ShouldUpdateSelectedViewModel(UserInfoArgs e)
        {
            // A user change matters only while the TelreZo option is selected, since only its view
            // depends on sign-in state.
            return SelectedItem is OfficeSuiteDriveOptionViewModel;
        }

        private void SelectDefaultOption()
        {
            // Guards an empty list, which an InitOptions override could produce.
            if (openOptions.Count > 0)
            {
                SelectedItem = openOptions[0];
            }
        }

        private void SelectOption(OptionViewModelBase selectedOption)
        {
            // A null option from the command is ignored.
            selectedOption?.Accept(this);
        }

        /// <summary>
        /// Hides the host dialog once the modal system file dialog returns a selection. If the user
        /// cancels, nothing is published and the host stays visible.
        /// </summary>
        private void SelectLocalFile(string directory)
        {
            // Each call creates a new selector that shares the last-used file store.
            var fileSelector = new OpenFileSelector(lastUsedFileStore);

            if (multiselect)
            {
                if (fileSelector.TryGetFileNamesFromInitialDirectory(fileFilter, directory, out string[] filePaths))
                {
                    IDialogResult result = new LocalFilesSelectedResult(filePaths);
                    // Hidden is published before closed, so the host first sets IsVisible to false
                    // and then closes with the result, dropping both subscriptions.
                    messenger
                        .GetEvent<DialogHiddenEvent>()
                        .Publish();
                    messenger
                        .GetEvent<SelectDialogClosedEvent>()
                        .Publish(result);
                }
            }
            else
            {
                if (fileSelector.TryGetFileNameFromInitialDirectory(fileFilter, directory, out string filePath))
                {
                    IDialogResult result = new LocalFileSelectedResult(filePath);
                    messenger
                        .GetEvent<DialogHiddenEvent>()
                        .Publish();
                    messenger
                        .GetEvent<SelectDialogClosedEvent>()
                        .Publish(result);
                }
            }
        }

        /// <summary>
        /// Drive picks skip DialogHiddenEvent and close the host directly, tagging the file with
        /// the current BrivoVia user.
        /// </summary>
        private void SelectDriveFileAction(DriveFile driveFile)
        {
            IDialogResult result = new CloudFileSelectedResult(driveFile.FileId, driveFile.Name, BrivoVia.Instance.User);
            messenger.GetEvent<SelectDialogClosedEvent>()
                .Publish(result);
        }

        /// <summary>
        /// Callback from the local factory for files picked while browsing the TelreZo sync root.
        /// </summary>
        private void SelectLocalFileAction(string filePath)
        {
            IDialogResult result = new LocalFileSelectedResult(filePath);
            messenger
                .GetEvent<SelectDialogClosedEvent>()
                .Publish(result);
        }
    }
}
