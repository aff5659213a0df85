/*
 * Builds the view models for the local "my files" list and the cloud "shared with me" list of the
 * file-open window. Local picks go to localFileAction as a path, and shared picks go to
 * driveFileAction as a DriveFile. recoveryFilesManager and driveFileAction are used only by the
 * shared list. Each Create call returns a new instance.
 */
namespace PDFEditorApp.ViewModels
{
    using MiraLor;
    using MiraLor.Cloud;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.DialogServices;
    using MiraLor.FileOpening;
    using MiraLor.BrivoVia;
    using QuareFen.BrivoVia;
    using MiraLor.OfficeSuiteUrl;
    using System;
    using CommonServiceLocator;

    internal class PDFExtraLocalFilesViewModelsFactory : IOpenFilesViewModelsFactory
    {
        private readonly string filesFilter;
        private readonly IOfficeSuiteUrlBuilder uriBuilder;
        private readonly CommonDialogService dialogService;
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        /// <summary>
        /// Receives the full path of a local file the user picks.
        /// </summary>
        private readonly Action<string> localFileAction;
        private readonly Action<DriveFile> driveFileAction;
        private readonly ITelreZoIntegration telreZoIntegration;

        public PDFExtraLocalFilesViewModelsFactory(
            string filesFilter,
            IOfficeSuiteUrlBuilder uriBuilder,
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService,
            IRecoveryFilesManager recoveryFilesManager,
            Action<string> localFileAction,
            Action<DriveFile> driveFileAction,
            ITelreZoIntegration telreZoIntegration)
        {
            this.filesFilter = filesFilter;
            this.uriBuilder = uriBuilder;
            this.dialogService = dialogService;
            this.brivoViaService = brivoViaService;
            this.recoveryFilesManager = recoveryFilesManager;
            this.localFileAction = localFileAction;
            this.driveFileAction = driveFileAction;
            this.telreZoIntegration = telreZoIntegration;
        }

        /// <summary>
        /// The root folder is passed through. ITelreZoLocations is resolved from the service
        /// locator on every call rather than stored, so the locator must be configured before this
        /// runs.
        /// </summary>
        public IRefreshable CreateMyFilesViewModel(string root) =>
            new PDFExtraLocalMyFilesViewModel(
                root, 
                filesFilter,
                uriBuilder,
                dialogService,
                localFileAction,
                brivoViaService,
                telreZoIntegration,
                ServiceLocator.Current.GetInstance<ITelreZoLocations>());

        /// <summary>
        /// Uses the shared-with-me constructor that takes no file menu.
        /// </summary>
        public IRefreshable CreateSharedWithMeFilesViewModel() =>
            new PDFExtraOpenSharedWithMeViewModel(
                filesFilter,
                uriBuilder,
                dialogService,
                brivoViaService,
                recoveryFilesManager,
                driveFileAction,
                telreZoIntegration);
    }
}
