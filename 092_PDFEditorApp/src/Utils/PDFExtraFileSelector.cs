/*
 * Lets the user pick one or several files through the select-files dialog and turns each choice
 * into a local file path. The constructor pulls its services from the service locator. GetVisitor
 * builds the dialog's option view model for the purpose given by SelectFileFor, which decides
 * whether recent files and a current-file option appear. The dialog callback takes local paths as
 * they are and first downloads cloud or shared files into the FileStorage directory. The Try
 * methods then report success from what the callback left in their captured locals.
 */
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.ViewModels;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.ViewModels;
using FileDownloader = MiraLor.Utils.FileDownloader;
using Prism.Events;

namespace PDFEditorApp.Utils
{
    public class PDFExtraFileSelector
    {
        private readonly FileStorage fileStorage;
        private readonly SelectFileFor selectFileFor;
        private readonly FileDialogStore fileStore;
        private readonly string filter;
        private IRecoveryFilesManager recoveryFilesManager;
        private IOfficeSuiteUrlBuilder urlBuilder;
        private IEventAggregator messenger;
        private readonly OfficeSuite.Settings.ISharedSettingsRepository sharedSettingsRepository;
        private PdfEditorDialogService dialogService;
        private readonly ITelreZoIntegration telreZoIntegration;

        /// <summary>
        /// filter is passed unchanged to the option view model, and fileStorage supplies the folder
        /// that downloaded files are saved to.
        /// </summary>
        public PDFExtraFileSelector(
            FileStorage fileStorage, 
            SelectFileFor selectFileFor,
            FileDialogStore fileStore, 
            string filter)
        {
            // All services except the dialog service come from ServiceLocator, so the locator must
            // be configured before a selector is created.
            recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            urlBuilder = ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
            messenger = ServiceLocator.Current.GetInstance<IEventAggregator>();
            sharedSettingsRepository = ServiceLocator.Current.GetInstance<OfficeSuite.Settings.ISharedSettingsRepository>();
            dialogService = new PdfEditorDialogService();
            telreZoIntegration = ServiceLocator.Current.GetInstance<ITelreZoIntegration>();
            
            this.fileStorage = fileStorage;
            this.selectFileFor = selectFileFor;
            this.fileStore = fileStore;
            this.filter = filter;
        }

        /// <summary>
        /// Returns true only when at least one path was collected, and files receives the collected
        /// list even when it is empty.
        /// </summary>
        public bool TryGetFilePaths(out List<string> files)
        {
            var filePaths = new List<string>();

            var visitor = GetVisitor();
            visitor.RefreshSelectedOption();
            
            // The dialog gets the visitor and the event aggregator, and the selection arrives in
            // the async callback below.
            dialogService.ShowSelectFilesDialog(new SelectFilesDialogParameters(visitor, messenger),
                async result =>
                {
                    // A multi-file local result replaces the list, while a single local file is
                    // appended to it.
                    var localFilesResult = result as LocalFilesSelectedResult;
                    if (localFilesResult != null)
                        filePaths = localFilesResult.Files;
                    var localFileResult = result as LocalFileSelectedResult;
                    if (localFileResult != null)
                        filePaths.Add(localFileResult.FilePath);

                    // Any failure during a download is swallowed, so that file is simply left out
                    // of the result.
                    try
                    {
                        // Cloud files are downloaded with the result's user and shared files with
                        // a null user. Both land in the storage directory, and the downloaded path
                        // is added.
                        var cloudFileResult = result as CloudFileSelectedResult;
                        if (cloudFileResult != null)
                        {
                            var fileDownloadedPath = await FileDownloader.DownloadAndGetPath(fileStorage.GetOrCreateDirectory(),
                                cloudFileResult.User, cloudFileResult.FileId, cloudFileResult.FileName);
                            filePaths.Add(fileDownloadedPath);
                        }
                        var sharedFileSelectedResult = result as SharedFileSelectedResult;
                        if (sharedFileSelectedResult != null)
                        {
                            var fileDownloadedPath = await FileDownloader.DownloadAndGetPath(fileStorage.GetOrCreateDirectory(),
                                null, sharedFileSelectedResult.FileId, sharedFileSelectedResult.FileName);
                            filePaths.Add(fileDownloadedPath);
                        }
                    }
                    catch
                    {
                    }
                });

            bool anyFile = filePaths.Any();
            files = filePaths;
            return anyFile;
        }

        public bool TryGetFilePath(out string filePath)
        {
            // Starting from an empty string makes the method report failure when nothing was
            // chosen.
            string localFilePath = string.Empty;

            var visitor = GetVisitor();
            visitor.RefreshSelectedOption();

            dialogService.ShowSelectFilesDialog(new SelectFilesDialogParameters(visitor, messenger),
                async result =>
                {
                    // Only single-file results are handled here, so a multi-file local result
                    // leaves the path empty.
                    var localFileResult = result as LocalFileSelectedResult;
                    if (localFileResult != null)
                        localFilePath = localFileResult.FilePath;

                    // A failed download is swallowed and leaves the path as it was.
                    try
                    {
                        var cloudFileResult = result as CloudFileSelectedResult;
                        if (cloudFileResult != null)
                        {
                            localFilePath = await FileDownloader.DownloadAndGetPath(fileStorage.GetOrCreateDirectory(),
                                cloudFileResult.User, cloudFileResult.FileId, cloudFileResult.FileName);
                        }
                        var sharedFileSelectedResult = result as SharedFileSelectedResult;
                        if (sharedFileSelectedResult != null)
                        {
                            localFilePath = await FileDownloader.DownloadAndGetPath(fileStorage.GetOrCreateDirectory(),
                                null, sharedFileSelectedResult.FileId, sharedFileSelectedResult.FileName);
                        }
                    }
                    catch
                    {
                    }
                });


            // A path of only whitespace counts as failure, just like an empty one.
            bool success = !string.IsNullOrWhiteSpace(localFilePath);
            filePath = localFilePath;

            return success;
        }
        
        /// <summary>
        /// Combine files gets recent files plus the current-file option, and attaching or inserting
        /// pages gets recent files only. Adding an image or a signature image gets neither, and any
        /// other SelectFileFor value throws ArgumentException.
        /// </summary>
        private SelectFilesOptionVisitorViewModel GetVisitor()
        {
            switch (selectFileFor)
            {
                case SelectFileFor.CombineFiles:
                    // Only the combine-files case passes the flag that enables the current-file
                    // option.
                    var supportCurrentFileOption = true;
                    return new SelectFilesOptionVisitorViewModel(
                        GetRecentFiles(),
                        filter, 
                        fileStore,
                        messenger,
                        urlBuilder,
                        recoveryFilesManager,
                        dialogService,
                        sharedSettingsRepository,
                        telreZoIntegration,
                        supportCurrentFileOption);
                case SelectFileFor.AttachFile:
                case SelectFileFor.InsertPagesFromFile:
                    return new SelectFilesOptionVisitorViewModel(
                        GetRecentFiles(),
                        filter,
                        fileStore,
                        messenger,
                        urlBuilder,
                        recoveryFilesManager,
                        dialogService,
                        sharedSettingsRepository,
                        telreZoIntegration);
                case SelectFileFor.AddImage:
                case SelectFileFor.SignatureImage:
                    return new SelectFilesOptionVisitorViewModel(
                        filter,
                        fileStore,
                        messenger,
                        urlBuilder,
                        recoveryFilesManager,
                        dialogService,
                        sharedSettingsRepository,
                        telreZoIntegration);
                default:
                    throw new System.ArgumentException($"There is no visitor for your selection: {selectFileFor}");
            }
        }

        private SelectDialogRecentFilesViewModel GetRecentFiles()
        {
            var httpFileTransfer = ServiceLocator.Current.GetInstance<OfficeSuite.BrivoVia.FileTransfer.IHttpFileTransfer>();
            // A single filter named pdfs, extended with all PDF-supported extensions, is shared by
            // the recent-files view model and each per-user service.
            var recentFileFilter = new MiraLor.RecentFiles.DataFilters.RecentFileFilter("pdfs");
            recentFileFilter.AddSupportedExtensions(PdfSupportedExtensions.AllSupportedExtensions);

            // The lambda is a factory called with a user to create that user's RecentFilesService,
            // and it resolves the recent files repository from the service locator on each call.
            return new SelectDialogRecentFilesViewModel(
                messenger,
                BrivoVia.Instance,
                recentFileFilter,
                user => new MiraLor.RecentFiles.ViewModels.RecentFilesService(
                    user,
                    ServiceLocator.Current.GetInstance<QuareFen.Configuration.LocalStorageSettings.IRecentFilesRepository>(),
                    BrivoVia.Instance,
                    recentFileFilter,
                    new MiraLor.Logging.Logger()),
                httpFileTransfer,
                telreZoIntegration);
        }
    }
}
