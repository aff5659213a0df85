/*
 * Cloud browser for the user's own files. It does not open a picked entry itself; it packs the
 * entry into a DriveFile and hands it to a supplied callback. Listing is limited to the extensions
 * in the filter string, and Refresh reloads the listing through the base class's load command.
 */
namespace PDFEditorApp.ViewModels
{
    using System;
    using MiraLor;
    using MiraLor.Controls.FileMenuWindow;
    using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
    using MiraLor.DialogServices;
    using MiraLor.FileOpening;
    using MiraLor.BrivoVia;
    using QuareFen.BrivoVia;
    using MiraLor.OfficeSuiteUrl;
    using MiraLor.Cloud;

    public class PDFExtraCloudMyFilesViewModel : CloudBrowserViewModel, IRefreshable
    {
        private readonly Action<DriveFile> driveFileAction;

        public PDFExtraCloudMyFilesViewModel(
            IFileMenu? fileMenu,
            string filesFilter,
            IOfficeSuiteUrlBuilder uriBuilder,
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> driveFileAction,
            ITelreZoIntegration telreZoIntegration)
            : base(fileMenu, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, telreZoIntegration)
        {
            // Filter becomes the FilterByExtension method of the filter object, so entries are
            // tested against the extensions parsed from filesFilter.
            var filter = new OpenFilesFilter(filesFilter);
            Filter = filter.FilterByExtension;

            this.driveFileAction = driveFileAction;
        }

        public void Refresh()
        {
            // Checking CanExecute first makes Refresh do nothing while the load command cannot
            // run.
            if (LoadFileInfosCommand.CanExecute(null))
            {
                LoadFileInfosCommand.Execute(null);
            }
        }

        protected override void SelectFileInfo(CloudFileInfoViewModel selectedFileInfo)
        {
            string cloudPath = GetCloudPath();
            // The DriveFile combines the signed-in user's account, the file's own account and key,
            // its name and the current cloud path, so a file owned by another account carries both
            // accounts.
            var driveFile = new DriveFile(
                brivoViaService.User.Account,
                selectedFileInfo.FileId.Account,
                selectedFileInfo.FileId.Key,
                selectedFileInfo.Name,
                cloudPath);
            driveFileAction.Invoke(driveFile);
        }
    }
}
