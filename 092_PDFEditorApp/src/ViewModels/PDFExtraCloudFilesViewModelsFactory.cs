/*
 * Builds the view models for the cloud "my files" and "shared with me" lists of the file-open
 * window. The factory only stores the dependencies it is given and hands the same set to each new
 * view model. Both lists therefore filter by the same filesFilter and report a chosen cloud file
 * through the same driveFileAction. Each Create call returns a new instance.
 */
namespace PDFEditorApp.ViewModels
{
    using System;
    using MiraLor;
    using MiraLor.Cloud;
    using MiraLor.Controls.FileMenuWindow;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.DialogServices;
    using MiraLor.FileOpening;
    using MiraLor.BrivoVia;
    using QuareFen.BrivoVia;
    using MiraLor.OfficeSuiteUrl;

    public class PDFExtraCloudFilesViewModelsFactory : IOpenFilesViewModelsFactory
    {
        /// <summary>
        /// Nullable: the shorter constructor leaves it null, and it is forwarded as-is to both view
        /// models.
        /// </summary>
        private readonly IFileMenu? fileMenu;
        private readonly string filesFilter;
        private readonly IOfficeSuiteUrlBuilder uriBuilder;
        private readonly CommonDialogService dialogService;
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        /// <summary>
        /// Callback that receives the DriveFile for a file the user picks in either list.
        /// </summary>
        private readonly Action<DriveFile> driveFileAction;
        private readonly ITelreZoIntegration telreZoIntegration;

        public PDFExtraCloudFilesViewModelsFactory(
            IFileMenu? fileMenu,
            string filesFilter, 
            IOfficeSuiteUrlBuilder uriBuilder, 
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> driveFileAction,
            ITelreZoIntegration telreZoIntegration)
        {
            this.fileMenu = fileMenu;
            this.filesFilter = filesFilter;
            this.uriBuilder = uriBuilder;
            this.dialogService = dialogService;
            this.brivoViaService = brivoViaService;
            this.recoveryFilesManager = recoveryFilesManager;
            this.driveFileAction = driveFileAction;
            this.telreZoIntegration = telreZoIntegration;
        }

        /// <summary>
        /// Same as the full constructor, but with no file menu.
        /// </summary>
        public PDFExtraCloudFilesViewModelsFactory(
            string filesFilter,
            IOfficeSuiteUrlBuilder uriBuilder,
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<DriveFile> driveFileAction,
            ITelreZoIntegration telreZoIntegration)
            : this(null, filesFilter, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, driveFileAction, telreZoIntegration)
        {
        }

        /// <summary>
        /// Builds a cloud browser that filters by filesFilter and passes picked files to
        /// driveFileAction.
        /// </summary>
        public IRefreshable CreateMyFilesViewModel(string root) =>
            new PDFExtraCloudMyFilesViewModel(
                fileMenu, 
                filesFilter, 
                uriBuilder,
                dialogService,
                brivoViaService,
                recoveryFilesManager,
                driveFileAction,
                telreZoIntegration);

        /// <summary>
        /// Uses the constructor that takes a file menu, so fileMenu also reaches the shared-with-me
        /// list.
        /// </summary>
        public IRefreshable CreateSharedWithMeFilesViewModel() =>
            new PDFExtraOpenSharedWithMeViewModel(
                fileMenu,
                filesFilter, 
                uriBuilder,
                dialogService,
                brivoViaService,
                recoveryFilesManager,
                driveFileAction,
                telreZoIntegration);
    }
}
