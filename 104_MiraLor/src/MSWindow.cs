using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using MiraLor.Cloud.DataStorage;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ViewModels;
using MiraLor.ViewModels.Collaboration;
using QuareFen.Localization.Resources;

namespace MiraLor
{
    /// <summary>
    /// The main window of a document program: it holds the program's OfficeWindowViewModel as its
    /// data context, shows and hides the file menu, and opens or recovers local, cloud and
    /// shared-link files into its document through that view model. A program's window derives
    /// from it and supplies the file menu view.
    /// </summary>
    public class MSWindow : OfficeWindowBase
    {
        /// <summary>Raised after each OnApplyTemplate, once the template's parts exist.</summary>
        public event EventHandler TemplateApplied;

        /// <summary>The window's view model, kept as its DataContext.</summary>
        public OfficeWindowViewModel ViewModel
        {
            get { return DataContext as OfficeWindowViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// True when the window has nothing left to load once it is painted, so an embedded tab
        /// need not wait for the startup work before it shows it.
        /// </summary>
        public virtual bool IsReadyToShowWhenPainted => false;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TemplateApplied?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the file menu at the given item, or hides it.</summary>
        public void ShowFileMenu(bool show, string selectedMenu = null, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            if (show)
            {
                ShowFileMenuWindow(selectedMenu, disableBackCommand, parameters);
            }
            else
            {
                HideFileMenuWindow();
            }
        }

        /// <summary>The program's window shows its file menu view here; a plain window has none.</summary>
        public virtual void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
        }

        public virtual void HideFileMenuWindow()
        {
        }

        /// <summary>
        /// Opens a file from the disk into the window's document, or recovers it when the recovery
        /// list still holds an unsaved session of it.
        /// </summary>
        public Task OpenOrRecoverLocalFile(string filePath, bool openAsImport = false)
        {
            return OpenOrRecoverLocalFile(filePath, null, openAsImport);
        }

        /// <summary>
        /// As above, for the local copy that the file synchroniser keeps of a cloud file: the
        /// document is opened with that copy's mapping.
        /// </summary>
        public async Task OpenOrRecoverLocalFile(string filePath, SyncedFileResponce syncedFile, bool openAsImport)
        {
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            LocalFileKey fileKey = recoveryFilesManager.GetLocalKeyByPath(filePath) ?? new LocalFileKey(filePath);
            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverLocalFile(filePath, CancellationToken.None);
            }
            else
            {
                await ViewModel.OpenFile(filePath, fileKey, syncedFile);
            }
        }

        /// <summary>
        /// Recovers a cloud file that the recovery list holds from its downloaded copy; any other
        /// cloud file is downloaded to a new local copy, with its collaboration started where the
        /// file supports it, and opened at its latest version.
        /// </summary>
        public async Task OpenOrRecoverCloudFile(DriveFile driveFile, IOpenFileProgress openFileProgress = null)
        {
            CloudFileKey fileKey = new CloudFileKey(driveFile.Account, driveFile.FileId.Account, driveFile.FileId.Key);
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverDriveFileEntry(fileKey, driveFile.Name, driveFile.FilePath);
                return;
            }

            OfficeDocumentViewModel document = ViewModel.Document;
            ICloudDataManager cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
            recoveryFilesManager.OpenOrRecover(fileKey);
            try
            {
                string localFilePath = cloudDataManager.GenerateFileName(System.IO.Path.GetExtension(driveFile.Name));
                cloudDataManager.RemoveAndAdd(fileKey, localFilePath, driveFile.Name, driveFile.FilePath);
                ICollaborationViewModel collaboration = await document.DownloadFileAndStartCollaborationIfEnabled(driveFile.FileId, localFilePath,
                    tryToReconnectToFile: true, openFileProgress ?? new HostReportedOpenFileProgress(Dispatcher), CancellationToken.None);
                await document.OpenDriveFileLatestVersion(new FileEntry(fileKey, driveFile.Name, driveFile.FilePath), collaboration, localFilePath);
            }
            catch
            {
                recoveryFilesManager.Remove(fileKey);
                throw;
            }
        }

        /// <summary>Opens (downloading it) or recovers the file that a shared link names.</summary>
        public async Task OpenOrRecoverSharedLink(SharedFile sharedFile)
        {
            SharedLinkKey fileKey = new SharedLinkKey(sharedFile.Account, sharedFile.Key, sharedFile.OwnerName, sharedFile.Access);
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            if (recoveryFilesManager.GetState(fileKey) == FileState.Recover)
            {
                await ViewModel.RecoverSharedLink(fileKey, sharedFile.FileName, null);
            }
            else
            {
                await ViewModel.Document.OpenSharedLink(fileKey, sharedFile.FileName, new HostReportedOpenFileProgress(Dispatcher), CancellationToken.None);
            }
        }

        /// <summary>Shows the error of a failed file task over the window, with its message.</summary>
        public static void ShowErrorForException(Window owner, Exception exception, string messageId = null, string param = null)
        {
            string message = messageId == null
                ? exception.Message
                : string.Format(SharedStrings.ResourceManager.GetString(messageId) ?? messageId, param);
            ShowErrorMessage(message, owner);
        }

        public static void ShowErrorMessage(string message, Window owner = null)
        {
            if (owner != null)
            {
                MessageBox.Show(owner, message, EldaNix.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(message, EldaNix.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
