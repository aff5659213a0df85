/*
 * Cloud "shared with me" list that turns a picked entry into a DriveFile and passes it to the
 * openDriveFile callback. There are two constructors, one without a file menu. Both end in the
 * full constructor, which fills the remaining base arguments itself.
 */
namespace PDFEditorApp.ViewModels
{
    using System;
    using CommonServiceLocator;
    using MiraLor;
    using MiraLor.Controls.FileMenuWindow;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
    using MiraLor.DialogServices;
    using MiraLor.FileOpening;
    using MiraLor.BrivoVia;
    using QuareFen.BrivoVia;
    using MiraLor.OfficeSuiteUrl;
    using MiraLor.Cloud;

    public class PDFExtraOpenSharedWithMeViewModel : OpenSharedWithMeViewModel
    {
        private readonly Action<DriveFile> openDriveFile;

        /// <summary>
        /// Two base arguments are passed as null, and ITelreZoLocations is resolved from the
        /// service locator during construction.
        /// </summary>
        public PDFExtraOpenSharedWithMeViewModel(
            IFileMenu? fileMenu,
            string filesFilter,
            IOfficeSuiteUrlBuilder uriBuilder,
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> openDriveFile,
            ITelreZoIntegration telreZoIntegration)
            : base(filesFilter, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, null, telreZoIntegration,
                ServiceLocator.Current.GetInstance<ITelreZoLocations>(), null)
        {
            this.openDriveFile = openDriveFile;
        }

        /// <summary>
        /// Forwards to the full constructor with a null file menu.
        /// </summary>
        public PDFExtraOpenSharedWithMeViewModel(
            string filesFilter,
            IOfficeSuiteUrlBuilder uriBuilder,
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> openDriveFile,
            ITelreZoIntegration telreZoIntegration)
            : this(null, filesFilter, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, openDriveFile, telreZoIntegration)
        {
        }

        protected override void SelectFileInfo(CloudFileInfoViewModel selectedFileInfo)
        {
            string cloudPath = GetCloudPath();
            // Built the same way as in the cloud my-files list: the current user's account, the
            // file's account and key, its name and the current cloud path.
            var driveFile = new DriveFile(
                brivoViaService.User.Account,
                selectedFileInfo.FileId.Account,
                selectedFileInfo.FileId.Key,
                selectedFileInfo.Name,
                cloudPath);
            openDriveFile.Invoke(driveFile);
        }
    }
}
