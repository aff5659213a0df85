using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using Prism.Commands;
using QuareFen.BrivoVia;
using QuareFen.Logging;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    /// <summary>
    /// Save As into the drive: a new drive file with the chosen name and type, in the folder of the
    /// document's own drive file (Refresh(FileId)) or in the drive's root (Refresh()).
    /// </summary>
    public class SaveAsCloudViewModel : BrowserViewModelBase, ISaveAsViewModel
    {
        private const string RootPath = "TelreZo > My Files";

        private readonly IBrivoViaService brivoViaService;
        private readonly CommonDialogService commonDialogService;

        private string fileName;
        private FileType selectedFileType;
        private string parentId = string.Empty;
        private string cloudPath = RootPath;

        public SaveAsCloudViewModel(
            IOfficeSuiteUrlBuilder urlBuilder,
            CommonDialogService dialogService,
            SupportedFileTypes fileTypes,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations)
            : base(urlBuilder, dialogService, telreZoIntegration, telreZoLocations, brivoViaService)
        {
            this.brivoViaService = brivoViaService;
            commonDialogService = dialogService;
            FileTypes = new ObservableCollection<FileType>(fileTypes.Get());
            selectedFileType = FileTypes.FirstOrDefault();
            SaveCommand = new DelegateCommand(Save, () => !string.IsNullOrWhiteSpace(FileName) && SelectedFileType != null)
                .ObservesProperty(() => FileName)
                .ObservesProperty(() => SelectedFileType);
        }

        public event EventHandler SaveStarted;

        public ICommand SaveCommand { get; }

        public ObservableCollection<FileType> FileTypes { get; }

        public string FileName
        {
            get => fileName;
            set => SetProperty(ref fileName, value);
        }

        public FileType SelectedFileType
        {
            get => selectedFileType;
            set
            {
                // A cleared list selection keeps the current type; the name follows the type.
                if (value is not null && SetProperty(ref selectedFileType, value) && FileName != null)
                {
                    FileName = Path.ChangeExtension(FileName, value.FileExtenstions.First());
                }
            }
        }

        /// <summary>The folder shown is the path of the place the file goes to.</summary>
        public string CloudPath
        {
            get => cloudPath;
            private set => SetProperty(ref cloudPath, value);
        }

        public void Refresh()
        {
            parentId = string.Empty;
            CloudPath = RootPath;
        }

        /// <summary>Targets the folder that holds the given drive file; the root when it can't be read.</summary>
        public async void Refresh(FileId file)
        {
            Refresh();
            var token = BeginOperation();
            try
            {
                var details = await brivoViaService.Api.FileDetails(file.Account, file.Key, token.Token);
                if (details?.Parent != null)
                {
                    parentId = details.Parent.Key;
                    CloudPath = string.IsNullOrEmpty(details.Parent.Name) ? RootPath : RootPath + " > " + details.Parent.Name;
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(SaveAsCloudViewModel), $"Reading the folder of {file.Key} failed: {ex}");
            }
            finally
            {
                EndOperation(token);
            }
        }

        /// <summary>Saves the open document into a new drive file.</summary>
        protected virtual Task SaveCore(string parentId, CloudFileId fileKey, string cloudFileName, string cloudPath, string fileType, string localizationKey)
        {
            var window = (OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext;
            return window.SaveInDrive(parentId, brivoViaService.User.Account, fileKey, cloudFileName, cloudPath, fileType, localizationKey, CancellationToken.None);
        }

        private async void Save()
        {
            try
            {
                string extension = SelectedFileType.FileExtenstions.First();
                string name = GetFileNameWithExtension(FileName.Trim(), extension);
                SaveStarted?.Invoke(this, EventArgs.Empty);
                await SaveCore(parentId, null, name, CloudPath, extension, SelectedFileType.Extension);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(SaveAsCloudViewModel), $"Failed to save file {ex}");
                commonDialogService.ShowGenericError();
            }
        }
    }
}
