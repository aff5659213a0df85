/*
 * Drives a dialog that lists stored revisions of one synced file. OnDialogOpened takes the
 * account, token, file key and local path from the dialog parameters, and all three commands read
 * those fields, so the commands work only after the dialog opens with
 * ManageVersionHistoryParameters. Opening acts on the local file. Downloading builds a URL for the
 * chosen revision and hands it to the process starter. Restoring asks the service to restore the
 * revision, sends a notification and reloads the list, with BeginOperation and EndOperation around
 * it.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Cloud;
using MiraLor.Utils.Analytics;
using MiraLor.WCF;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;
using Synchronizer.FileSystem;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Media;
using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;

using MiraLor.Controls.Dialogs.ViewModels;

namespace SynchronizerApp.ViewModels
{
    public class ManageFileRevisionsViewModel : FileRevisionsViewModel
    {
        private readonly FileOpener fileOpener;
        private readonly IIconLoader iconLoader;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly IProcessStarter processStarter;
        private readonly IDialogService dialogService;
        private readonly IAnalytics analytics;
        private readonly IFileSystemFacade fileSystem;
        private readonly ILogger logger;
        private readonly TelreZoServiceWrapper telreZoService;

        /// <summary>
        /// These four fields are assigned only in OnDialogOpened and stay null until then.
        /// </summary>
        private string account;
        private string token;
        private string fileKey;
        private string fullPath;

        public ManageFileRevisionsViewModel(IBrivoVia brivoVia,
            FileOpener fileOpener,
            IIconLoader iconLoader,
            IWebUrlBuilder webUrlBuilder,
            IProcessStarter processStarter,
            IDialogService dialogService,
            IAnalytics analytics,
            IFileSystemFacade fileSystem,
            ILogger logger)
            : base(brivoVia)
        {
            this.fileOpener = fileOpener;
            this.iconLoader = iconLoader;
            this.webUrlBuilder = webUrlBuilder;
            this.processStarter = processStarter;
            this.dialogService = dialogService;
            this.analytics = analytics;
            this.fileSystem = fileSystem;
            this.logger = logger;
            
            telreZoService = new TelreZoServiceWrapper();

            // Each command receives the clicked revision row, but OpenFile ignores it and opens
            // the current local file.
            OpenFileCommand = new DelegateCommand<FileRevisionViewModel>(OpenFile);
            RestoreFileVersionCommand = new DelegateCommand<FileRevisionViewModel>(RestoreFileVersion);
            DownloadFileVersionCommand = new DelegateCommand<FileRevisionViewModel>(OpenDownloadFileUrl);
        }

        public ICommand OpenFileCommand { get; }

        public ICommand RestoreFileVersionCommand { get; }

        public ICommand DownloadFileVersionCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Other parameter types are ignored, which leaves the fields null and the list
            // unloaded.
            if (parameters is ManageVersionHistoryParameters manageVersionHistoryParameters)
            {
                account = manageVersionHistoryParameters.SyncUser.User.Account;
                token = manageVersionHistoryParameters.SyncUser.User.Token;
                fileKey = manageVersionHistoryParameters.FileKey;
                fullPath = manageVersionHistoryParameters.FullPath;

                FileName = Path.GetFileName(fullPath);

                LoadFileRevisions(account, token, fileKey);
            }
        }

        protected override ImageSource GetFileIcon()
        {
            // The icon is loaded from the local path on first request and reused from fileIcon
            // afterwards.
            if (fileIcon == null)
            {
                fileIcon = iconLoader.LoadOrDefault(fullPath);
            }
            return fileIcon;
        }

        private void OpenFile(FileRevisionViewModel vm)
        {
            analytics.TrackDriveOpenLastVersionClicked();
            fileOpener.Open(fullPath);
        }

        /// <summary>
        /// The command handler is async void, so every failure, whether from building the URL or
        /// launching it, has to be caught here.
        /// </summary>
        private async void OpenDownloadFileUrl(FileRevisionViewModel vm)
        {
            analytics.TrackDriveDownloadPreviousVersionClicked();
            try
            {
                // CancellationToken.None means closing the dialog does not stop the URL request.
                var downloadUrl = await webUrlBuilder.BuildDownloadDriveFileUrl(account, token, fileKey, vm.Id, CancellationToken.None);
                processStarter.OpenFileUsingAssociatedApplication(downloadUrl);
            }
            catch (Exception e)
            {
                logger.LogError("Manage account failed", e);

                var message = LocalizersRegistry.Localize("OSM_GenericErrorMessage");
                var title = LocalizersRegistry.Localize("OSS_MessageBoxTitle");

                dialogService.ShowErrorNotification(message, title);
            }
        }

        private async void RestoreFileVersion(FileRevisionViewModel vm)
        {
            analytics.TrackDriveRestorePreviousVersionClicked();

            var cts = BeginOperation();
            try
            {
                // A locked local file stops the restore and shows an error. The list is still
                // intact because it is cleared only after this check.
                if (fileSystem.IsFileLocked(fullPath, false))
                {
                    var message = LocalizersRegistry.Localize("OSS_FileVersionCouldNotBeRestoredMessage");
                    var title = LocalizersRegistry.Localize("OSS_MessageBoxTitle");

                    dialogService.ShowErrorNotification(message, title);

                    return;
                }

                // The old entries disappear while the restore runs, and the reload below fills the
                // list again. After a failure the list stays empty and HasError is set.
                revisionsList.Clear();

                var fileId = new OfficeSuite.BrivoVia.Data.FileId
                {
                    Account = account,
                    Key = fileKey
                };

                // The count is read before the restore, and the notification sends one past it, so
                // a count of 7 is sent as 8.
                var operationsCount = await brivoVia.WriteOpsCount(account, token, cts.Token);

                var fileResult = await brivoVia.RestoreRevision(account, token, fileId, vm.Id, cts.Token);

                // The account, key and name come from the restore result, not from the dialog
                // fields.
                telreZoService.SendNotification(fileResult.Account, fileResult.Key, fileResult.Name, operationsCount + 1, false, false, "");

                // The reload uses the same token, so cancelling the operation also stops the
                // refresh.
                await LoadFileRevisionsCore(account, token, fileId, cts.Token);

                revisionsView.MoveCurrentToFirst();

                HasError = false;
            }
            catch
            {
                // Any failure, including cancellation through cts, only sets HasError; no dialog
                // is shown.
                HasError = true;
            }
            finally
            {
                // This runs on every path, including the early return for a locked file.
                EndOperation(cts);
            }
        }
    }
}
