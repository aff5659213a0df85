using System.IO;
using System.Threading;
using QuareFen;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.FileTransfer;
using NativeWrappers;
using static MiraLor.Settings.GeneralOfficeSettings;

namespace MiraLor.Utils
{
    using MiraLor.Cloud;
    using Controls.FileMenuWindow.SaveAs.ViewModels;
    using MiraLor.DialogServices;
    using MiraLor.DialogServices.Parameters;
    using MiraLor.DialogServices.Results;
    using QuareFen.Framework.Wpf.DialogService;
    using FileDialogs;
    using FileSystemIO;
    using RecentFiles.RecentFileStorages.LocalStorage;
    using System.Linq;
    using System.Threading.Tasks;
    using static QuareFen.Logging.Log;

    /// <summary>
    /// Saves the current document to a local path or uploads a folder of files to cloud storage.
    /// </summary>
    public class FileSaver
    {
        private readonly MSWindow window;
        private readonly IHttpFileTransfer fileTransfer;
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecentFoldersStorage recentFoldersStorage;
        private readonly IFileSystem fileSystem;
        public FileSaver(MSWindow window, IHttpFileTransfer fileTransfer, IBrivoViaService brivoViaService, IRecentFoldersStorage recentFoldersStorage, IFileSystem fileSystem)
        {
            this.window = window;
            this.fileTransfer = fileTransfer;
            this.brivoViaService = brivoViaService;
            this.recentFoldersStorage = recentFoldersStorage;
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// The form the windows and dialogs call: the account service, the recent folders and the file
        /// system are the container's, and so is the transfer when none is given.
        /// </summary>
        public FileSaver(MSWindow window, IHttpFileTransfer fileTransfer = null)
            : this(window, fileTransfer ?? global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IHttpFileTransfer>(),
                global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IBrivoViaService>(),
                global::CommonServiceLocator.ServiceLocator.Current.GetInstance<System.Func<IRecentFoldersStorage>>()(),
                global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IFileSystem>())
        {
        }

        public Task GetLocalSaveTask(string forcedFileName = null)
        {
            var saveAsFileSelector = new SaveAsFileSelector()
            {
                 ForcedFileName = forcedFileName
            };

            if (!saveAsFileSelector.TryGetFileName(out string outputDirectory, out string pureFileName, out string newExtension))
            {
                // A dialog the user dismisses yields a task that is already cancelled, not a
                // faulted one.
                return Task.FromCanceled(new CancellationToken(true));
            }

            // Records the parent of the selected output directory as a recent folder.
            recentFoldersStorage.AddOrUpdateRecentFolder(Path.GetDirectoryName(outputDirectory));
            return window.SaveAsLocalFile(outputDirectory, pureFileName, newExtension);
        }

        /// <summary>
        /// Saves the document where the user chooses in the Save As dialog (TryGetFilePath): a place on
        /// this computer saves there; the drive saves into the fresh folder that the dialog gives, which
        /// is then uploaded. Cancelled when the dialog closes without a choice.
        /// </summary>
        public async Task GetSaveTask(SaveAsDialogParameters parameters = null)
        {
            var keys = window.ViewModel.SaveExtensions().ToList();
            if (!TryGetFilePath(out string filePath, out SaveAsCloudFileParameters cloudParameters,
                parameters ?? new SaveAsDialogParameters(window.ViewModel.Document?.CurrentFile?.FileName, null)))
            {
                throw new TaskCanceledException();
            }

            int index = FileSavers.IndexFileType.GetIndexByFileType(Path.GetExtension(filePath), keys);
            await window.SaveAsLocalFile(filePath, FileSavers.IndexFileType.GetFileTypeByIndex(index, keys), index < keys.Count ? keys[index] : null);
            if (cloudParameters != null)
                await TryUploadToTelreZo(cloudParameters, CancellationToken.None);
            else
                recentFoldersStorage.AddOrUpdateRecentFolder(Path.GetDirectoryName(filePath));
        }

        public bool TryGetLocalFilePath(out string filePath, string forcedFileName = null, string forcedFilter = null)
        {
            var saveAsFileSelector = new SaveAsFileSelector();
            if (!string.IsNullOrWhiteSpace(forcedFileName))
                saveAsFileSelector.ForcedFileName = forcedFileName;
            if (!string.IsNullOrWhiteSpace(forcedFilter))
                saveAsFileSelector.ForcedFilter.Add(forcedFilter);

            // The extension and pure name are discarded; callers get only the full path.
            bool result = saveAsFileSelector.TryGetFileName(null, forcedFilter, out filePath, out _, out _);

            if (result)
            {
                // Only a confirmed choice updates the recent folders.
                recentFoldersStorage.AddOrUpdateRecentFolder(Path.GetDirectoryName(filePath));
            }

            return result;
        }

        /// <summary>
        /// Asks where to save through the Save As dialog (the places on this computer, the recent
        /// folders and the drive). A local place answers its path and no cloud parameters; the drive
        /// answers the cloud parameters, with a path in a new temporary folder where the caller writes
        /// before TryUploadToTelreZo uploads that folder. False when the dialog closes without a choice.
        /// </summary>
        public bool TryGetFilePath(out string filePath, out SaveAsCloudFileParameters cloudParameters, SaveAsDialogParameters parameters)
        {
            IDialogResult dialogResult = null;
            new CommonDialogService().ShowSaveAsDialog(parameters, result => dialogResult = result);
            return SaveAsDialogResultReader.TryGetFilePath(dialogResult, out filePath, out cloudParameters);
        }

        /// <summary>
        /// Uploads every file in the folder of the first file path; returns true if at least one
        /// file was synced.
        /// </summary>
        public async Task<bool> TryUploadToTelreZo(SaveAsCloudFileParameters parameters, CancellationToken cancellationToken)
        {
            bool result = false;
            bool selectedFileOverridden = false;

            var dierctoryToBeDeleted = Path.GetDirectoryName(parameters.FirstFilePath);

            // An empty folder uploads nothing, so the result stays false.
            var files = Directory.GetFiles(dierctoryToBeDeleted);

            foreach (var file in files)
            {
                var user = brivoViaService.User;
                
                // Only the first file may replace the existing cloud file; every later file goes
                // to the parent folder as a new upload.
                if (parameters.FileId != null && !selectedFileOverridden) // let's override the file from where we have jumped to this location
                {
                    // Automatic deduplication here, against Never for the new uploads below.
                    var msFilesFileSynchronizer = new FileSyncer(brivoViaService.Api, DeduplicateStrategy.Automatic, string.Empty, fileSystem, fileTransfer);

                    // The key comes from the given file but the account is always the signed-in
                    // user's.
                    var newFileId = new OfficeSuite.BrivoVia.Data.FileId
                    {
                        Account = user.Account,
                        Key = parameters.FileId.FileKey,
                    };

                    await msFilesFileSynchronizer.Sync(user.Account, user.Token, newFileId, file,
                        MiraLor.Cloud.FileSession.NewUserSession(),
                        cancellationToken);

                    result = true;
                    selectedFileOverridden = true;
                }
                else
                {
                    // the directory is the root
                    // or we are not arriving from MSC
                    // but we have given write acces
                    var msFilesFileSynchronizer = new FileSyncer(brivoViaService.Api, DeduplicateStrategy.Never, string.Empty, fileSystem, fileTransfer);
                    await msFilesFileSynchronizer.Sync(user.Account, user.Token, parameters.ParentId, file, Path.GetFileName(file),
                        MiraLor.Cloud.FileSession.NewUserSession(),
                        cancellationToken);
                    result = true;
                }
            }

            if (parameters.ShouldDeleteSorceDirectory)
            {
                // Deletes the whole folder with its contents, and only after every upload has
                // finished; a failed upload throws before this point and leaves the folder in
                // place.
                Directory.Delete(dierctoryToBeDeleted, true);
            }

            return result;
        }
    }

    /// <summary>
    /// What the Save As dialog closed with, as FileSaver.TryGetFilePath answers it.
    /// </summary>
    internal static class SaveAsDialogResultReader
    {
        internal static bool TryGetFilePath(IDialogResult dialogResult, out string filePath, out SaveAsCloudFileParameters cloudParameters)
        {
            cloudParameters = null;
            switch (dialogResult)
            {
                case SaveAsLocalFileDialogResult localResult:
                    filePath = localResult.FilePath;
                    return true;

                case SaveAsCloudFileDialogResult cloudResult:
                    string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(folder);
                    filePath = Path.Combine(folder, cloudResult.CloudFileName);
                    cloudParameters = new SaveAsCloudFileParameters(cloudResult.ParentId, cloudResult.FileKey, cloudResult.CloudFileName, filePath);
                    return true;

                default:
                    filePath = null;
                    return false;
            }
        }
    }

    /// <summary>
    /// The form of FileSaver.TryGetFilePath that takes its answers by reference (the PDF programs'
    /// conversion calls it so).
    /// </summary>
    public static class FileSaverExtensions
    {
        public static bool TryGetFilePath(this FileSaver fileSaver, ref string filePath, ref SaveAsCloudFileParameters cloudParameters, SaveAsDialogParameters parameters) =>
            fileSaver.TryGetFilePath(out filePath, out cloudParameters, parameters);
    }
}
