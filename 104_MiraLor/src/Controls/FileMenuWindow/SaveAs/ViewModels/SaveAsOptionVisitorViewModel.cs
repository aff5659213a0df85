/*
 * Drives the option list of a Save As file-menu page and sends each chosen option to its save flow
 * through a visitor. InitOptions builds the list. SelectOption or SelectDefaultOption hands an
 * option to Accept, and the option calls back the matching Visit overload. Sync-client options
 * resolve a local folder and pass it to SaveInLocalFile. The TelreZo option goes to
 * SelectViewModel, which shows sign-in, a local browser under the sync root or a cloud browser,
 * depending on login state and on the profile lookup. Subclasses supply the local browser and the
 * actual local save through the virtual hooks.
 */
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using Prism.Mvvm;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.FileDialogs;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ViewModels;
using QuareFen.BrivoVia;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.OfficeSuiteUrl;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    /// <summary>
    /// Abstract base: GetOrCreateSaveAsLocalViewModel returns null and SaveInLocalFile is empty
    /// here, so a concrete subclass gives both their behaviour.
    /// </summary>
    public abstract class SaveAsOptionVisitorViewModel : OptionVisitorViewModel
    {
        #region fields

        protected readonly ITelreZoIntegration telreZoIntegration;
        protected readonly ITelreZoLocations telreZoLocations;
        protected readonly IRecentFoldersStorage recentFoldersStorage;
        protected readonly IBrivoViaService brivoViaService;
        /// <summary>
        /// This class never assigns the fields from here to selectedItem, yet the visitor paths
        /// read several of them. SelectViewModel uses signInViewModel and saveAsCloudViewModel.
        /// Browse reads lastUsedFileStore with ?., so that one may be null.
        /// </summary>
        protected IOfficeSuiteUrlBuilder urlBuilder;
        protected CommonDialogService dialogService;

        protected SupportedFileTypes fileTypes;
        protected FileDialogStore lastUsedFileStore;

        protected SaveAsCloudViewModel saveAsCloudViewModel;
        protected SaveInRecentFoldersViewModel recentFoldersViewModel;
        protected BindableBase selectedViewModel;
        protected SaveAsLocalViewModel saveAsLocalViewModel;
        protected ObservableCollection<OptionViewModelBase> openOptions;
        protected IFileMenu fileMenu;
        protected SignInViewModel signInViewModel;
        protected OptionViewModelBase selectedItem;
        protected ISaveExtension saveExtension;
        private readonly IFunctionalitySupport functionalitySupport;

        #endregion

        #region init

        public SaveAsOptionVisitorViewModel(
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations,
            IBrivoViaService brivoViaService,
            IRecentFoldersStorage recentFoldersStorage,
            ISaveExtension saveExtension,
            IFunctionalitySupport functionalitySupport) : base(brivoViaService)
        {
            this.telreZoIntegration = telreZoIntegration;
            this.telreZoLocations = telreZoLocations;
            this.recentFoldersStorage = recentFoldersStorage;
            // The same service also goes to the base constructor; this copy is what the login
            // checks read.
            this.brivoViaService = brivoViaService;
            this.saveExtension = saveExtension;
            this.functionalitySupport = functionalitySupport;
        }

        #endregion

        #region properties

        /// <summary>
        /// This class never assigns it; the protected setter leaves the wiring to subclasses.
        /// </summary>
        public ICommand SelectOptionCommand { get; protected set; }

        public BindableBase SelectedViewModel
        {
            get
            {
                return selectedViewModel;
            }
            protected set
            {
                SetProperty(ref selectedViewModel, value);
            }
        }

        /// <summary>
        /// The setter only stores the item and raises change notification; routing to a save flow
        /// happens only through Accept in SelectDefaultOption or SelectOption.
        /// </summary>
        public OptionViewModelBase SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                SetProperty(ref selectedItem, value);
            }
        }

        public ObservableCollection<OptionViewModelBase> OpenOptions
        {
            get
            {
                return openOptions;
            }
            protected set
            {
                SetProperty(ref openOptions, value);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// InitOptions must run first, or openOptions is null. After it, index 0 is always the
        /// recent-folders option, and Accept dispatches it back into this visitor.
        /// </summary>
        public void SelectDefaultOption()
        {
            SelectedItem = openOptions[0];
            SelectedItem.Accept(this);
        }

        #endregion

        #region Visitor

        /// <summary>
        /// The TelreZo option does not save directly; it picks which browser view to show.
        /// </summary>
        public override void Visit(OfficeSuiteDriveOptionViewModel officeSuiteDriveOption)
        {
            SelectViewModel();
        }

        public override void Visit(DirectoryBrowseOptionViewModel directoryBrowseOption)
        {
            // Browse passes the last used file path as the starting directory, or null when there
            // is no store. The second argument is the extension key.
            SaveInLocalFile(lastUsedFileStore?.LastUsedFilePath, saveExtension.Extension);
        }

        /// <summary>
        /// Each sync-client option saves into the local folder its client keeps in sync, so the
        /// save is an ordinary local save. Google Drive, OneDrive, Box and Yandex Disk below follow
        /// the same pattern.
        /// </summary>
        public override void Visit(DropboxOptionViewModel dropBoxOption)
        {
            string cachedFolderPath = dropBoxOption.GetCachedDirectory();
            SaveInLocalFile(cachedFolderPath, saveExtension.Extension);
        }

        public override void Visit(GoogleDriveOpitonViewModel googleDriveOption)
        {
            string cachedFolderPath = googleDriveOption.GetCachedDirectory();
            SaveInLocalFile(cachedFolderPath, saveExtension.Extension);
        }

        public override void Visit(OneDriveOptionViewModel oneDriveOption)
        {
            string cachedFolderPath = oneDriveOption.GetCachedDirectory();
            SaveInLocalFile(cachedFolderPath, saveExtension.Extension);
        }

        public override void Visit(BoxDriveOptionViewModel boxDriveOption)
        {
            string cachedFolderPath = boxDriveOption.GetCachedDirectory();
            SaveInLocalFile(cachedFolderPath, saveExtension.Extension);
        }

        public override void Visit(YandexDiskOptionViewModel yandexDiskDriveOption)
        {
            string cachedFolderPath = yandexDiskDriveOption.GetCachedDirectory();
            SaveInLocalFile(cachedFolderPath, saveExtension.Extension);
        }

        /// <summary>
        /// MyWorkDrive passes its mapped drive letter instead of a cached folder.
        /// </summary>
        public override void Visit(MyWorkDriveOptionViewModel myWorkDriveDriveOption)
        {
            string directory = myWorkDriveDriveOption.DriveLetter;
            SaveInLocalFile(directory, saveExtension.Extension);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The method is async void, so the flag stops a second call while the profile lookup is
        /// still awaited; two fast clicks start one lookup. The finally block clears the flag even
        /// after the early sign-in return or an exception.
        /// </summary>
        protected override async void SelectViewModel()
        {
            if (_selectingViewModel)
            {
                return;
            }
            _selectingViewModel = true;
            try
            {
                // A signed-out user gets the sign-in view, and no profile lookup is made.
                if (!brivoViaService.User.IsLogged)
                {
                    SelectedViewModel = signInViewModel;
                    return;
                }

                // This is null when no document or current file is open; SelectFileNameAndFileType
                // and the checks below all accept null.
                FileEntry openedFile = GetOpenedFileInfo();

                // A successful lookup means the local sync client is available, so the local
                // folder browser is shown; a failure falls back to the cloud browser.
                Result<ProfileResponce> profileResult = await telreZoIntegration.TryGetTelreZoProfile();
                if (profileResult.IsSuccess)
                {
                    saveAsLocalViewModel = GetOrCreateSaveAsLocalViewModel(saveAsLocalViewModel, profileResult.Response);
                    SelectFileNameAndFileType(saveAsLocalViewModel, openedFile);

                    // The root is trimmed of trailing separators and one separator is appended, so
                    // roots C:\Sync and C:\Sync\ both give C:\Sync\. A file at C:\Sync\a.docx
                    // opens at its own location, while C:\SyncOld\a.docx does not match. The
                    // comparison ignores case.
                    if (openedFile?.FileKey is LocalFileKey localFileKey &&
                        localFileKey.FilePath.StartsWith(saveAsLocalViewModel.Root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        saveAsLocalViewModel.Refresh(openedFile.FilePath);
                    }
                    else
                    {
                        saveAsLocalViewModel.Refresh();
                    }

                    SelectedViewModel = saveAsLocalViewModel;
                }
                else
                {
                    SelectFileNameAndFileType(saveAsCloudViewModel, openedFile);
                    // The cloud browser opens at the document's location only when the document is
                    // itself a cloud file.
                    FileId fileId = GetDocumentFileId(openedFile);
                    if (fileId != null)
                    {
                        saveAsCloudViewModel.Refresh(fileId);
                    }
                    else
                    {
                        saveAsCloudViewModel.Refresh();
                    }

                    SelectedViewModel = saveAsCloudViewModel;
                }
            }
            finally
            {
                _selectingViewModel = false;
            }
        }

        /// <summary>
        /// The TelreZo branch repeats SelectViewModel's choice of view, but without the re-entry
        /// flag, and it refreshes both browsers at their default location. Every other option
        /// dispatches through Accept. A param that is not an option does nothing.
        /// </summary>
        protected async void SelectOption(object param)
        {
            if (param is OfficeSuiteDriveOptionViewModel)
            {
                if (!brivoViaService.User.IsLogged)
                {
                    SelectedViewModel = signInViewModel;
                    return;
                }

                FileEntry openedFile = GetOpenedFileInfo();

                Result<ProfileResponce> profileResult = await telreZoIntegration.TryGetTelreZoProfile();

                if (profileResult.IsSuccess)
                {
                    saveAsLocalViewModel = GetOrCreateSaveAsLocalViewModel(saveAsLocalViewModel, profileResult.Response);
                    SelectFileNameAndFileType(saveAsLocalViewModel, openedFile);
                    saveAsLocalViewModel.Refresh();
                    SelectedViewModel = saveAsLocalViewModel;
                }
                else
                {
                    SelectFileNameAndFileType(saveAsCloudViewModel, openedFile);
                    saveAsCloudViewModel.Refresh();
                    SelectedViewModel = saveAsCloudViewModel;
                    return;
                }

                return;
            }

            if (param is OptionViewModelBase optionViewModel)
            {
                optionViewModel.Accept(this);
            }
        }

        /// <summary>
        /// The resulting order is Recent, an optional separator, TelreZo, OneDrive, Google Drive,
        /// Dropbox, Box, Yandex Disk, MyWorkDrive, then a separator and Browse. Options whose check
        /// fails are skipped. Example: with no TelreZo support and no client installed, the list is
        /// Recent, separator, Browse.
        /// </summary>
        protected void InitOptions()
        {
            openOptions = new ObservableCollection<OptionViewModelBase>();

            // This one instance is added twice, once as the leading separator and once before
            // Browse.
            var separatorOption = new SeparatorOptionViewModel();

            var officeSuiteOption = new OfficeSuiteDriveOptionViewModel(
                InternationalStrings.miStartFileMenuTelreZo,
                "TelreZo");

            var oneDriveOption = new OneDriveOptionViewModel(
                SharedStrings.miStartFileMenuOneDrive,
                "OneDrive");

            var googleDriveOption = new GoogleDriveOpitonViewModel(
                SharedStrings.miStartFileMenuGoogleDrive,
                "GoogleDrive");

            var dropBoxOption = new DropboxOptionViewModel(
                SharedStrings.miStartFileMenuDropbox,
                "DropBox");

            var boxDriveOption = new BoxDriveOptionViewModel(
                SharedStrings.miStartFileMenuBoxDrive,
                "BoxLogo");

            var yandexDiskOption = new YandexDiskOptionViewModel(
                InternationalStrings.miStartFileMenuYandexDisk,
                "YandexDisk");

            var myWorkDriveOption = new MyWorkDriveOptionViewModel(
                this,
                InternationalStrings.miStartFileMenuMyWorkDrive,
                "MyWorkDrive");

            var browseOption = new DirectoryBrowseOptionViewModel(
                SharedStrings.miStartFileMenuBrowse,
                "Browse");

            // It is always added first, which is what SelectDefaultOption relies on.
            var isNotCloudOption = new RecentFoldersOptionViewModel(
                SharedStrings.miRecentFolders,
                "Recent");

            openOptions.Add(isNotCloudOption);

            // The leading separator appears only when at least one middle option follows it, so
            // two separators never sit side by side.
            if (functionalitySupport.SupportsTelreZo ||
                oneDriveOption.IsInstalled ||
                googleDriveOption.IsInstalled ||
                dropBoxOption.IsInstalled ||
                boxDriveOption.IsInstalled ||
                yandexDiskOption.IsInstalled ||
                myWorkDriveOption.IsInstalled)
            {
                openOptions.Add(separatorOption);
            }

            if (functionalitySupport.SupportsTelreZo)
            {
                openOptions.Add(officeSuiteOption);
            }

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

            // The trailing separator and Browse are always added.
            openOptions.Add(separatorOption);
            openOptions.Add(browseOption);
        }

        /// <summary>
        /// Only the folder part is stored; for example, C:\Docs\a.docx records C:\Docs.
        /// </summary>
        protected void AddFolderToRecents(string filePath)
        {
            string recentFolder = Path.GetDirectoryName(filePath);
            recentFoldersStorage.AddOrUpdateRecentFolder(recentFolder);
        }

        /// <summary>
        /// Returns null in this base class. The profile-success paths dereference the result, so a
        /// subclass that reaches them must override this.
        /// </summary>
        protected virtual SaveAsLocalViewModel GetOrCreateSaveAsLocalViewModel(SaveAsLocalViewModel oldViewModel, ProfileResponce user) => null;

        /// <summary>
        /// The directory can be null when Browse runs without a store. The key is the save
        /// extension used to pick the file type.
        /// </summary>
        protected virtual void SaveInLocalFile(string directory, string key)
        {
        }

        /// <summary>
        /// With no opened file or an empty name, the browser's name and type stay as they were.
        /// </summary>
        protected virtual void SelectFileNameAndFileType(ISaveAsViewModel saveAsViewModel, FileEntry openedFile)
        {
            string fileName = openedFile?.FileName;

            if (!string.IsNullOrEmpty(fileName))
            {
                saveAsViewModel.FileName = fileName;
                string extension = Path.GetExtension(fileName);
                string saveExtensionKey = saveExtension.Extension;
                // With an empty save-extension key, the type is matched by the file's own
                // extension, ignoring case; report.docx picks the type listing .docx. Otherwise
                // the type whose Extension equals the key exactly is chosen, whatever the file's
                // extension.
                FileType savedFileType = string.IsNullOrEmpty(saveExtensionKey)
                        ? saveAsViewModel.FileTypes.FirstOrDefault(fileType => fileType.ContainsFileExtension(extension, StringComparer.OrdinalIgnoreCase))
                        : saveAsViewModel.FileTypes.FirstOrDefault(fileType => fileType.Extension == saveExtensionKey);
                if (savedFileType != null)
                {
                    saveAsViewModel.SelectedFileType = savedFileType;
                }
                else
                {
                    // When nothing matches, the first type is used, so FileTypes must not be
                    // empty.
                    saveAsViewModel.SelectedFileType = saveAsViewModel.FileTypes[0];
                }
            }
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the main window's DataContext is another
        /// type. The result is null when no document is open.
        /// </summary>
        protected FileEntry GetOpenedFileInfo()
        {
            var viewModel = (OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext;
            return viewModel.Document?.CurrentFile;
        }

        /// <summary>
        /// Only a cloud file key yields an id, copied into a new FileId from its account and key;
        /// local or missing files give null.
        /// </summary>
        FileId GetDocumentFileId(FileEntry openedEntry)
        {
            if (openedEntry?.FileKey is CloudFileKey fileKey)
            {
                return new FileId(fileKey.FileId.Account, fileKey.FileId.FileKey);
            }

            return null;
        }

        #endregion
    }   
}
