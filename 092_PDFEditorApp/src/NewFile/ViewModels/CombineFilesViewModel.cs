/*
 * Backs a dialog that gathers PDF and image files, lets the user reorder, expand, collapse, delete
 * and preview them, and then imports the chosen pages in list order into a new PDF in the temp
 * folder, whose path is returned when the dialog closes. Images are first converted to PDFs in
 * temp folders that are removed on close. Each file is opened asynchronously and its continuation
 * runs back on the calling context, where it may ask for a password before adding one range per
 * document. Expanding a range turns it into one item per page that share the same Document and
 * carry ExpandableFirstPage and ExpandablePagesCount to mark their group. DoMove keeps these
 * groups consistent by calling UpdateAtRemoval, UpdateAtInsertion, the list Move and UpdateRanges
 * in that order.
 */
using QuareFen;
using QuareFen.Framework.Wpf.DialogService;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;


using MiraLor;
using MiraLor.Commands;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.OfficeExportOverrides;
using PDFEditorApp.Utils;
using System.Windows.Threading;
using OfficeSuite;
using PDFEditor.Apps.Common;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.BrivoVia;
using MiraLor.ViewModels;


namespace PDFEditorApp.NewFile.ViewModels
{
    public class CombineFilesViewModel : DialogAware
    {
        /// <summary>
        /// Mask tested against a document's Permissions in AddFile: a file is added without a
        /// prompt only when no password is required and Permissions masked with this constant equal
        /// it.
        /// </summary>
        private const long CopyPermission = 4294967296L;

        /// <summary>
        /// Backing list in combine order; each item holds an open PDF.Document, and items expanded
        /// from one range share the same Document object. Views reach it only through the read-only
        /// PageRanges wrapper.
        /// </summary>
        private ObservableCollection<CombineFilesPageRange> mPageRanges = new ObservableCollection<CombineFilesPageRange>();
        private bool _isAddButtonEnabled = true;
        private bool _isDeleteButtonEnabled;
        /// <summary>
        /// Created once in the constructor; Cancel signals it, and Combine checks it before every
        /// page and again in its continuation.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private bool _isProgressBarVisibile;
        private bool _isListBoxVisibile;
        private bool _isPreviewVisibile;
        private string _percentageOfProgress;
        private int dropIndex;
        private PDF.Page preview;
        private int pageRange;
        /// <summary>
        /// Holds the storage made by the most recent OpenFileDialog call; OnDialogClosed deletes
        /// it.
        /// </summary>
        private PDFEditorApp.Utils.SelectedFilesStorage fileStorage;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

        public ReadOnlyObservableCollection<CombineFilesPageRange> PageRanges { get; private set; }

        private PDF.Environment Environment = new PDF.Controls.Environment(Dispatcher.CurrentDispatcher,
            16777216, EldaNix.ApplicationName, false);

        public bool IsAddButtonEnabled
        {
            get { return _isAddButtonEnabled; }
            set { SetProperty(ref _isAddButtonEnabled, value); }
        }

        public bool IsDeleteButtonEnabled
        {
            get { return _isDeleteButtonEnabled; }
            set {  SetProperty(ref _isDeleteButtonEnabled, value); }
        }

        public int DropIndex
        {
            get { return dropIndex; }
            set
            {
                SetProperty(ref dropIndex, value);
            }
        }

        public PDF.Page Preview
        {
            get { return preview; }
            private set
            {
                SetProperty(ref preview, value);
            }
        }

        /// <summary>
        /// Recomputed on every read as the sum of PagesCount over all ranges, e.g. ranges of 3 and
        /// 2 pages give 5; SetCombineProgress divides by it.
        /// </summary>
        public int AllPages { get
            {
                int allPages = 0;
                for (int i = 0; i < mPageRanges.Count; i++)
                {
                    allPages += mPageRanges[i].PagesCount;
                }

                return allPages;
            }
        }

        public CombineFilesViewModel(ILogger logger)
        {
            this.logger = logger;

            // The list handlers below cast their object parameter to CombineFilesPageRange, so
            // they expect an item of the list.
            CombineFilesCommand = new PremiumFeatureCommand(new DelegateCommand(CombineFiles), "Combine Files");
            AddFileCommand = new DelegateCommand(OpenFileDialog);
            ExpandCommand = new DelegateCommand<object>(DoExpand);
            CollapseCommand = new DelegateCommand<object>(DoCollapse);
            DeleteCommand = new DelegateCommand<object>(DoDelete);
            PreviewCommand = new DelegateCommand<object>(DoPreview);
            CancelCommand = new DelegateCommand<bool?>(Cancel);

            // -1 marks that no item is selected and there is no drop position.
            SelectedRange = DropIndex = -1;

            tokenSource = new CancellationTokenSource();
            // The wrapper tracks mPageRanges, so every add, move and removal made there reaches
            // bound views.
            PageRanges = new ReadOnlyObservableCollection<CombineFilesPageRange>(mPageRanges);
        }

        public ICommand CombineFilesCommand { get; }
        public ICommand AddFileCommand { get; }
        public ICommand ExpandCommand { get; }
        public ICommand CollapseCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand PreviewCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Index of the selected item, -1 for none; DoExpand, DoCollapse and RefreshSelectedRange
        /// set it.
        /// </summary>
        public int SelectedRange
        {
            get { return pageRange; }
            set 
            { 
                SetProperty(ref pageRange, value);
            }
        }

        /// <summary>
        /// Percent of pages imported. SetCombineProgress raises the change itself, because this
        /// auto-property does not notify.
        /// </summary>
        public int CombineProgress { get; private set; }

        public bool IsProgressBarVisibile
        {
            get => _isProgressBarVisibile;
            set => SetProperty(ref _isProgressBarVisibile, value);
        }
        public bool IsListBoxVisibile
        {
            get => _isListBoxVisibile;
            set => SetProperty(ref _isListBoxVisibile, value);
        }

        private bool _isFirstDialogVisibile = true;

        public bool IsFirstDialogVisibile
        {
            get => _isFirstDialogVisibile;
            set => SetProperty(ref _isFirstDialogVisibile, value);
        }

        public string PercentageOfProgress
        {
            get => _percentageOfProgress;
            set
            {
                _percentageOfProgress = CombineProgress.ToString() + "%";
                RaisePropertyChanged(nameof(PercentageOfProgress));
            }
        }

        public bool IsPreviewVisibile
        {
            get => _isPreviewVisibile;
            // Hiding the preview also drops the Preview page reference.
            set
            {
                SetProperty(ref _isPreviewVisibile, value);
                if (!value)
                {
                    Preview = null;
                }
            }
        }

        /// <summary>
        /// The given file is added only for CombineFilesParameters with AddCurrentFile set; the
        /// returned task is not awaited, so opening continues after this method returns.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            CombineFilesParameters combstorage
                = parameters as CombineFilesParameters;

            if (combstorage != null)
            {
                if (combstorage.AddCurrentFile)
                    AddFile(combstorage.FilePath, combstorage.FileTitle);
            }
        }

        public override void OnDialogClosed()
        {
            // tempDirectories is created lazily, so IsValueCreated skips the loop when no image
            // was converted. Each folder is deleted recursively, and a failure is ignored so the
            // remaining folders are still tried.
            if (tempDirectories.IsValueCreated)
            {
                foreach (string tempDirectory in tempDirectories.Value)
                {
                    if (Directory.Exists(tempDirectory))
                    {
                        try
                        {
                            Directory.Delete(tempDirectory, true);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }

            // Deletes the storage from the latest file selection, if there was one.
            fileStorage?.Delete();
        }

        public void AddFiles(IEnumerable<string> files)
        {
            // Starts the add loop without awaiting it and passes the task to Forget together with
            // the logger.
            AddFilesAsync(files).Forget(logger);
        }

        private async Task AddFilesAsync(IEnumerable<string> files)
        {
            // Files are handled one after another. Each await completes the opening of one file,
            // including any password prompt, before the next file starts.
            foreach (string filePath in files)
            {
                try
                {
                    // Any path without a .pdf extension is treated as an image and converted
                    // first, e.g. photo.jpg becomes photo.pdf in a new temp folder.
                    string pdfFile = IsPdf(filePath) ? filePath : await CreatePdfFromImage(filePath);
                    await AddFile(pdfFile, Path.GetFileNameWithoutExtension(pdfFile));
                }
                catch (Exception e)
                {
                    // A failure in one file shows an error that names that file, and the loop
                    // moves on to the next. Faults from AddFile's continuation also reach this
                    // catch through the await.
                    MSWindow.ShowErrorForException(null, PDFCommon.PDFApplication.CreateLocalizedError(e, false), "OpenFailedError", Path.GetFileName(filePath));
                }
                finally
                {
                    /* show box only if there is no element in list*/
                    IsAddButtonEnabled = true;
                    // Restores the button and panel state after every file, even a failed one,
                    // because AddFile disables Add and Delete while it opens; the first dialog
                    // shows again only when the list is still empty.
                    IsDeleteButtonEnabled = mPageRanges.Count > 0;
                    IsFirstDialogVisibile = mPageRanges.Count == 0;
                }
            }
        }

        /// <summary>
        /// Temp folders made by CreatePdfFromImage, kept until OnDialogClosed deletes them.
        /// </summary>
        private readonly Lazy<ICollection<string>> tempDirectories = new Lazy<ICollection<string>>(() => new List<string>());

        private async Task<string> CreatePdfFromImage(string sourceFilePath)
        {
            // A GUID-named folder for each image keeps converted files with the same name apart.
            // It is registered before use, so it is deleted on close even if the import fails.
            string tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempDirectory);
            tempDirectories.Value.Add(tempDirectory);

            PDF.Document document = PDF.Document.Create(PDF.DocumentEnvironment.CreateTempEnvironment(PDF.DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, tempDirectory)));
            try
            {
                await new ImageImporter().Import(sourceFilePath, document);

                // The output name is the source base name plus .pdf, e.g. scan.png gives scan.pdf
                // inside the new folder. The saved file outlives this method and is then opened by
                // AddFile.
                string filepath = Path.Combine(tempDirectory, Path.GetFileNameWithoutExtension(sourceFilePath)) + ".pdf";
                document.Save(filepath);
                return filepath;
            }
            finally
            {
                // The document is closed on success and on failure; a file already saved to disk
                // stays in place.
                document.Close(false);
            }
        }

        private bool IsPdf(string filePath)
        {
            // The extension is compared in lower case, so report.PDF also counts as a PDF.
            return Path.GetExtension(filePath).ToLower() == ".pdf";
        }

        private void OpenFileDialog()
        {
            // Three localized filter strings joined with | make up the selector's filter.
            string allSupportedFilters = OfficeSuite.Localization.LocalizersRegistry.Localize("PdfExtraCombineAllSupportedExtensions") + "|" +
                OfficeSuite.Localization.LocalizersRegistry.Localize("PdfExtraPdfFilesExtensions") + "|" +
                OfficeSuite.Localization.LocalizersRegistry.Localize("PdfExtraImageFilesExtensions");

            FileDialogStore store = EldaNix.Current.LastUsedDocumentStore;
            // A fresh storage is made for each selection, and the field keeps only the latest one.
            fileStorage = new SelectedFilesStorage();

            PDFExtraFileSelector fileSelector = new PDFExtraFileSelector(fileStorage, SelectFileFor.CombineFiles, store, allSupportedFilters);
            // Selected paths go through AddFiles, so non-PDF files are converted first.
            if (fileSelector.TryGetFilePaths(out List<string> v))
            {
                AddFiles(v);
            }
        }

        private void CombineFiles()
        {
            // Replaces the first dialog and the list with the progress view before the background
            // combine starts.
            IsFirstDialogVisibile = false;
            IsListBoxVisibile = false;
            IsProgressBarVisibile = true;

            Combine(mPageRanges);
        }

        /// <summary>
        /// Add a PDF file to the page ranges 
        /// </summary>
        private Task AddFile(string filePath, string fileTitle)
        {
            // Add and Delete stay disabled until the continuation's finally block enables them
            // again.
            IsFirstDialogVisibile = false;
            IsListBoxVisibile = true;
            IsAddButtonEnabled = false;
            IsDeleteButtonEnabled = false;

            RaisePropertyChanged(nameof(AllPages));
            // The continuation is scheduled on the synchronization context that is current at this
            // call, so the password prompt, the list change and the property updates all run on
            // that context.
            return PDF.Document.OpenAsync(filePath, PDF.DocumentEnvironment.CreateEnvironment(PDFCommon.PDFApplication.Environment, Path.GetTempPath(), false), CancellationToken.None)
                .ContinueWith((task) =>
                {
                    try
                    {
                        if (task.IsFaulted)
                        {
                            // Rethrowing faults the task that AddFile returns, which lets the
                            // catch in AddFilesAsync show the error; the finally block still
                            // resets the buttons.
                            throw new AggregateException(task.Exception);
                        }

                        // A prompt is needed when the file requires a password or when Permissions
                        // masked with CopyPermission differ from CopyPermission.
                        if (task.Result.RequiresPassword || ((Int64)task.Result.Permissions &
                                                             CopyPermission) !=
                            CopyPermission)
                        {
                            // Keeps prompting until a password grants the permission or the user
                            // cancels. A rejected password, whether SetPassword throws PDF.Error
                            // or the permission is still missing, falls through to the warning and
                            // loops again.
                            while (true)
                            {
                                PasswordBetaDialog passwordBetaDialog =
                                    new PasswordBetaDialog(false)
                                    {
                                        PasswordLabel = PDFCommon.Utils.Utils.CreateOwnerPasswordDescription(Path.GetFileName(filePath)),
                                        Prompt = OfficeSuite.Localization.LocalizersRegistry.Localize("EnterPassword")
                                    };
                                passwordBetaDialog.ShowDialog();
                                
                                if (passwordBetaDialog.DialogResult == true)
                                {
                                    try
                                    {
                                        task.Result.SetPassword(passwordBetaDialog.UserPassword);

                                        if (((Int64)task.Result.Permissions & CopyPermission) ==
                                            CopyPermission)
                                        {
                                            break;
                                        }
                                    }
                                    catch (PDF.Error)
                                    {
                                        // didn't work
                                    }

                                    GaldeTix.Show(
                                        OfficeSuite.Localization.LocalizersRegistry.Localize("PasswordDialog_WrongPassword") + System.Environment.NewLine +
                                        Path.GetFileName(filePath),
                                        OfficeSuite.Localization.LocalizersRegistry.Localize("PasswordDialog_WrongPasswordTitle"),
                                        GaldeTixButton.OK, GaldeTixImage.Warning);
                                }
                                else
                                {
                                    // Cancelling the prompt closes the document and leaves the
                                    // list unchanged; the finally block still runs.
                                    task.Result.Close(false);
                                    return;
                                }
                            }
                        }

                        // The new item covers the whole document. For a 10-page file FirstPage is
                        // 0 and PagesCount is 10, and the expandable fields copy these values, so
                        // the item starts its own group (FirstPage equals ExpandableFirstPage).
                        var pageRange = new CombineFilesPageRange();
                        pageRange.Document = task.Result;
                        pageRange.FirstPage = 0;
                        if (task.Result.PageCount > 0)
                        {
                            pageRange.PagesCount = task.Result.PageCount;
                            pageRange.ExpandablePagesCount = pageRange.PagesCount;
                            pageRange.ExpandableFirstPage = pageRange.FirstPage;
                            pageRange.Details = fileTitle;
                            // The first page is opened as the item's Page, which DoPreview shows.
                            PDF.ObjectId pageId = pageRange.Document.GetPageId(0);
                            pageRange.Page = PDF.Page.Open(pageRange.Document, pageId);
                            mPageRanges.Add(pageRange);
                        }
                        else
                        {
                            // A document with no pages is closed and never listed.
                            task.Result.Close(false);
                        }
                    }
                    finally
                    {
                        IsAddButtonEnabled = true;
                        IsDeleteButtonEnabled = mPageRanges.Count > 0;
                        IsFirstDialogVisibile = mPageRanges.Count == 0;
                    }
                },
                    TaskScheduler.FromCurrentSynchronizationContext()
                );
        }

        private void Combine(ObservableCollection<CombineFilesPageRange> files)
        {
            // Progress<int> is built here, on the calling context, so SetCombineProgress runs
            // there rather than on the worker thread.
            IProgress<int> progress = new Progress<int>(SetCombineProgress);
            int combinedPages = 0;
            IsAddButtonEnabled = false;
            IsDeleteButtonEnabled = false;

            string tempPath = Path.GetTempPath();
            // Path.GetTempPath ends with a separator, so plain concatenation places a GUID-named
            // PDF directly in the temp folder; this path is returned in CombineFilesResult on
            // success.
            string sourceFilePath = tempPath + Guid.NewGuid().ToString() + ".pdf";

            // The author is the current user's Name, otherwise their Account, and string.Empty
            // when no user is set.
            string userName = BrivoVia.Instance.CurrentUser != null ?
                                (BrivoVia.Instance.CurrentUser.Name ?? BrivoVia.Instance.CurrentUser.Account) :
                                string.Empty;

            var authors = new List<string> { userName };

            Task.Factory.StartNew(() =>
            {
                // A separate GUID folder backs the output document's environment; it is deleted
                // after saving or on failure.
                var tempDir = Directory.CreateDirectory(tempPath + Guid.NewGuid().ToString());

                int count = files.Count;

                PDF.Document outputPDF = PDF.Document.Create(PDF.DocumentEnvironment.CreateTempEnvironment(PDF.DocumentEnvironment.CreateEnvironment(PDFCommon.PDFApplication.Environment, tempDir.FullName)));

                outputPDF.DocumentInfo.SetAuthors(authors);

                try
                {
                    // Ranges are imported in list order, and each range contributes its pages from
                    // FirstPage through FirstPage + PagesCount − 1. For example, FirstPage 2 with
                    // PagesCount 3 contributes source pages 2, 3 and 4.
                    for (int docIndex = 0; docIndex < count; docIndex++)
                    {
                        // PageImporter ensures that all PDF links, modifications, annotations, state, etc. transfer
                        PDF.PageImporter importer = new PDF.PageImporter(outputPDF, files[docIndex].Document);
                        for (int pageIndex = 0; pageIndex < files[docIndex].PagesCount; pageIndex++)
                        {
                            tokenSource.Token.ThrowIfCancellationRequested();

                            // Reports the running total of imported pages rather than a percent;
                            // SetCombineProgress converts it.
                            progress.Report(++combinedPages);

                            // The destination index is the current page count, so each page is
                            // appended after the pages already imported.
                            importer.ImportPage(outputPDF.PageCount, files[docIndex].FirstPage + pageIndex);
                            outputPDF.PushState();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Extraction has been canceled
                }
                catch
                {
                    // On any failure other than cancellation, the output is closed and its folder
                    // removed before rethrowing, which faults the task for the continuation.
                    outputPDF.Close(false);
                    tempDir.Delete(true);
                    throw;
                }

                try
                {
                    // The finally block closes the document and deletes the worker folder whether
                    // or not saving succeeds.
                    outputPDF.Save(sourceFilePath);
                }
                finally
                {
                    outputPDF.Close(false);
                    tempDir.Delete(true);
                }
            }, tokenSource.Token, TaskCreationOptions.None, TaskScheduler.Default)
            .ContinueWith(task =>
            {
                // Runs on the calling context and does nothing once cancellation was requested.
                // Otherwise a fault goes to PDFApplication.HandleError, and success closes the
                // dialog with the output path.
                if (!tokenSource.Token.IsCancellationRequested)
                {
                    IsAddButtonEnabled = true;
                    if (task.IsFaulted) { PDFApplication.HandleError(task.Exception, true); }
                    else { RaiseRequestClose(new CombineFilesResult(true, sourceFilePath)); }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        private void SetCombineProgress(int value)
        {
            // Turns pages done into a truncated percent: with 8 pages in total and 3 done, 100.0 /
            // 8 * 3 = 37.5 becomes 37.
            CombineProgress = (int)(100.0 / AllPages * value);
            RaisePropertyChanged(nameof(CombineProgress));
        }

        /// <summary>
        /// Moves an item from source index to destination index
        /// </summary>
        /// <param name="fromIndex">Source index</param>
        /// <param name="toIndex">Destination index</param>
        public void DoMove(int fromIndex, int toIndex)
        {
            bool isBeforeItemInsert;

            // Nothing happens unless both indexes lie inside the list and differ.
            if (fromIndex >= 0 && fromIndex < mPageRanges.Count && toIndex >= 0 && toIndex < mPageRanges.Count && fromIndex != toIndex)
            {
                // True when moving up, in which case the item lands before the current item at
                // toIndex.
                isBeforeItemInsert = fromIndex > toIndex;
                // Order matters. UpdateAtRemoval needs the item still at fromIndex to split its
                // old group, and UpdateAtInsertion then splits any group around the drop point,
                // both working on the list before the move. After the move, UpdateRanges merges
                // the item with consecutive pages at its new place.
                UpdateAtRemoval(fromIndex);
                UpdateAtInsertion(toIndex, isBeforeItemInsert);
                mPageRanges.Move(fromIndex, toIndex);

                UpdateRanges(toIndex);
            }
        }

        /// <summary>
        /// On expand button click
        /// add pages at combine and update pages details and indexes.
        /// </summary>
        public void DoExpand(object obj)
        {
            // For a range with FirstPage 0, PagesCount 3 and Details "doc", single-page items
            // "1.doc", "2.doc" and "3.doc" are inserted after it. The original is then removed, so
            // the new items take its index.
            var range = obj as CombineFilesPageRange;
            int rangeIndex = mPageRanges.IndexOf(range);
            for (int i = 0; i < range.PagesCount; i++)
            {
                var pageRange = new CombineFilesPageRange();
                pageRange.Document = range.Document;
                pageRange.FirstPage = range.FirstPage + i;
                pageRange.PagesCount = 1;
                // Children copy the parent's expandable fields, so they share one group start and
                // size.
                pageRange.ExpandableFirstPage = range.ExpandableFirstPage;
                pageRange.ExpandablePagesCount = range.ExpandablePagesCount;
                pageRange.Details = (pageRange.FirstPage + 1).ToString() + "." + range.Details;
                PDF.ObjectId pageId = pageRange.Document.GetPageId(pageRange.FirstPage);
                // Each child opens its own page for preview.
                pageRange.Page = PDF.Page.Open(pageRange.Document, pageId);
                mPageRanges.Insert(rangeIndex + i + 1, pageRange);
            }
            mPageRanges.Remove(range);

            // Selects the first child.
            SelectedRange = rangeIndex;
        }

        /// <summary>
        /// On collapse button click
        /// populates the pages from a file in one item.
        /// </summary>
        private void DoCollapse(object obj)
        {
            var range = obj as CombineFilesPageRange;
            // Strips the page prefix added by DoExpand, up to and including the first dot, e.g.
            // "2.doc" becomes "doc".
            int endIndex = range.Details.IndexOf('.');
            range.Details = range.Details.Substring(endIndex + 1, range.Details.Length - endIndex - 1);
            int lastPage = range.FirstPage;
            int rangeIndex = mPageRanges.IndexOf(range);
            // Absorbs the following items of the same document whose FirstPage continues the run.
            // With items at FirstPage 0, 1, 2 and 4, collapsing the first gives PagesCount 3 and
            // stops at the item with FirstPage 4.
            while (mPageRanges.Count > rangeIndex + 1)
            {
                var nextRange = mPageRanges[rangeIndex + 1];
                if (range.Document != nextRange.Document || nextRange.FirstPage != lastPage + 1)
                    break;
                lastPage = nextRange.FirstPage;
                range.PagesCount++;
                mPageRanges.Remove(nextRange);
            }
            // Clears the selection.
            SelectedRange = -1;
        }

        /// <summary>
        /// On delete button click
        /// remove selected file or files depending on which button is pressed. There is two delete button: one on file1.pdf(1);file1.pdf(2);file1.pdf(3) and another on file.pdf
        /// by pressing the low level button, only the selected item deleted
        /// by pressing the high level button, all items with the same path will be removed
        /// </summary>
        private void DoDelete(object obj)
        {
            var range = obj as CombineFilesPageRange;
            // With a single item, its document is closed, the list is emptied and the first dialog
            // shows again.
            if (mPageRanges.Count == 1)
            {
                mPageRanges[0].Document.Close(false);
                mPageRanges.Clear();
                IsFirstDialogVisibile = true;
                IsListBoxVisibile = false;
                return;
            }

            int rangeIndex = mPageRanges.IndexOf(range);
            // Group bookkeeping runs while the item is still in the list, because UpdateAtRemoval
            // reads its neighbours by index.
            UpdateAtRemoval(rangeIndex);

            // Expanded items share one Document, so it is closed only when no other item still
            // refers to it.
            if (!mPageRanges.ToList().Any(r => range.Document == r.Document && range != r))
            {
                range.Document.Close(false);
            }

            mPageRanges.Remove(range);
        }

        /// <summary>
        /// On eye button click to preview current page thumbnail.
        /// </summary>
        private void DoPreview(object obj)
        {
            var range = obj as CombineFilesPageRange;

            // Preview shows the item's own Page: the first page for a collapsed range, or the
            // single page of an expanded item.
            IsPreviewVisibile = true;
            Preview = range.Page;
        }

        /// <summary>
        /// Update all data range in case a element is about to be removed. Update range, start page, full page count for all items with the same point to the same file, except the removing element
        /// </summary>
        /// <param name="removeIndex">The element index that will be loaded into the item</param>
        private void UpdateAtRemoval(int removeIndex)
        {
            // Splits the group around the removed item. Example: five single pages with FirstPage
            // 0 to 4 at indices 2 to 6 (ExpandableFirstPage 0, ExpandablePagesCount 5). Removing
            // index 4 makes indices 2 and 3 a group of size 2 starting at page 0, indices 5 and 6
            // a group of size 2 starting at page 3, and the removed item a group of its own.
            var lastRange = mPageRanges[removeIndex];
            CombineFilesPageRange beforeRange = null;
            CombineFilesPageRange afterRange = null;
            int firstPageExpand;
            int expandCount = 0;
            int firstPage = -1;
            if (removeIndex > 0)
                beforeRange = mPageRanges[removeIndex - 1];
            if (removeIndex < mPageRanges.Count - 1)
                afterRange = mPageRanges[removeIndex + 1];
            // check if not expandable the parent of current items 
            if (beforeRange != null
                && beforeRange.Document == lastRange.Document
                && !beforeRange.CanExpand
                && beforeRange.ExpandablePagesCount > 1)
            {
                // check the wright index of parent items 
                firstPageExpand = removeIndex - 1;
                // Walks back from the left neighbour to the group's first item, whose FirstPage
                // equals ExpandableFirstPage, or to the point where the document changes. The ++
                // after the loop turns the stop point into the index of that first item.
                for (; firstPageExpand >= 0 && beforeRange.Document == lastRange.Document; firstPageExpand--)
                {
                    // if the item is parent we remove it from checking and will start with an extra range from previous 
                    if (beforeRange.FirstPage == beforeRange.ExpandableFirstPage)
                    {
                        firstPageExpand--;
                        break;
                    }
                    if (firstPageExpand - 1 >= 0)
                        beforeRange = mPageRanges[firstPageExpand - 1];
                }
                firstPageExpand++;
                if (beforeRange != null)
                    firstPage = mPageRanges[firstPageExpand].FirstPage;
                // update expand size exculusing the currect items 
                expandCount = removeIndex - firstPageExpand;
                // expandCount is the number of group items before the removed one, 2 in the
                // example; each of them gets that size and the group's first page.
                for (; firstPageExpand < removeIndex; firstPageExpand++)
                {
                    var groupRange = mPageRanges[firstPageExpand];
                    groupRange.ExpandablePagesCount = expandCount;
                    groupRange.ExpandableFirstPage = firstPage;
                }
            }
            // update expand size for items after delete of current item from expand group
            int expandOffset = lastRange.ExpandablePagesCount - expandCount - 1;
            firstPageExpand = removeIndex + 1;
            if (afterRange != null
                && afterRange.Document == lastRange.Document
                && !afterRange.CanExpand
                && afterRange.ExpandablePagesCount > 1)
            {
                // The right-hand part starts a new group at the right neighbour's page, page 3 in
                // the example.
                firstPage = afterRange.FirstPage;
                // update all child items 
                for (; firstPageExpand <= expandOffset + removeIndex + 1 && (afterRange.Document == lastRange.Document && afterRange.FirstPage != afterRange.ExpandableFirstPage); firstPageExpand++)
                {
                    afterRange.ExpandablePagesCount = expandOffset;
                    afterRange.ExpandableFirstPage = firstPage;
                    if (firstPageExpand + 1 <= expandOffset + removeIndex)
                        afterRange = mPageRanges[firstPageExpand + 1];
                }
            }
            // When CanExpand is false, the item is reset to a group of size 1 that starts at its
            // own FirstPage.
            if (!lastRange.CanExpand)
            {
                lastRange.ExpandablePagesCount = 1;
                lastRange.ExpandableFirstPage = lastRange.FirstPage;
            }

            // Re-raises SelectedRange so bound views are updated after these changes.
            RefreshSelectedRange();
        }

        /// <summary>
        /// Update all expand range before and after inserted item. This update subtract the inserted items from parent and update the expand size to all child items 
        /// </summary>
        /// <param name="insertionIndex">Index where a item will be inserted</param>
        /// <param name="isBeforeItem">Determinte if the inserted item will be inserted after (false) or before (true)</param>
        private void UpdateAtInsertion(int insertionIndex, bool isBeforeItem)
        {
            int firstRangeIndex, lastRangeIndex;
            // Picks the items that will sit on either side of the inserted item: insertionIndex −
            // 1 and insertionIndex when inserting before, otherwise insertionIndex and
            // insertionIndex + 1.
            if (isBeforeItem)
            {
                firstRangeIndex = insertionIndex - 1;
                lastRangeIndex = insertionIndex;
            }
            else
            {
                firstRangeIndex = insertionIndex;
                lastRangeIndex = insertionIndex + 1;
            }
            // check if range are exist.
            CombineFilesPageRange firstRange = null;
            CombineFilesPageRange lastRange = null;
            // Index -1 means there is no first neighbour.
            if (firstRangeIndex >= 0)
                firstRange = mPageRanges[firstRangeIndex];
            if (lastRangeIndex < mPageRanges.Count)
                lastRange = mPageRanges[lastRangeIndex];
            // works only if both files exist and both are in the same groupe
            if (firstRange == null || lastRange == null || firstRange.Document != lastRange.Document || lastRange.ExpandableFirstPage != firstRange.ExpandableFirstPage)
                return;
            // check if not expandable the parent of current items 
            int firstPageIndex = firstRangeIndex;
            // Walks back to the group's first item in the same way as UpdateAtRemoval, and also
            // stops at items whose ExpandablePagesCount is 1.
            for (; firstPageIndex >= 0 && firstRange.Document == lastRange.Document && firstRange.ExpandablePagesCount > 1; firstPageIndex--)
            {
                // if the item is parent we remove it from checking and will start with an extra range from previous 
                if (firstRange.FirstPage == firstRange.ExpandableFirstPage)
                {
                    firstPageIndex--;
                    break;
                }
                if (firstPageIndex > 0)
                    firstRange = mPageRanges[firstPageIndex - 1];
            }
            firstPageIndex++;
            int firstPage = mPageRanges[firstPageIndex].FirstPage;
            // update expand size exculusing the currect items 
            int expandCount = firstRangeIndex - firstPageIndex + 1;
            // The front part, from the group start through firstRange, becomes a group of
            // expandCount items. For a five-page group at indices 0 to 4 with the drop between 1
            // and 2, indices 0 and 1 get size 2 and first page 0.
            for (; firstPageIndex < lastRangeIndex; firstPageIndex++)
            {
                var groupRange = mPageRanges[firstPageIndex];
                groupRange.ExpandablePagesCount = expandCount;
                groupRange.ExpandableFirstPage = firstPage;
            }
            // update expand size for items after inserted item from expand group
            int expandOffset = lastRange.ExpandablePagesCount - expandCount;
            // expandOffset is what remains of the old size, 5 − 2 = 3 in that example. The loop
            // gives later items of the old group lastRange's page as their start and that size,
            // and stops at another document or at an item that already starts its own group.
            firstPageIndex = lastRangeIndex;
            firstPage = lastRange.FirstPage;
            // update all child items 
            for (; firstPageIndex <= expandOffset + firstRangeIndex && lastRange.Document == mPageRanges[firstRangeIndex].Document && lastRange.ExpandableFirstPage != lastRange.FirstPage; firstPageIndex++)
            {
                lastRange.ExpandablePagesCount = expandOffset;
                lastRange.ExpandableFirstPage = firstPage;
                if (firstPageIndex + 1 < expandOffset + firstRangeIndex)
                    lastRange = mPageRanges[firstPageIndex + 1];
            }
        }

        /// <summary>
        /// Refreshes the SelectedRange so that all UIElements are updated based on it
        /// </summary>
        private void RefreshSelectedRange()
        {
            // Setting -1 first makes SetProperty see a change when the old value is restored, so
            // the notification fires even though the selection is unchanged.
            int spareSelectedRange = SelectedRange;
            SelectedRange = -1;
            SelectedRange = spareSelectedRange;
        }
        
        private void Cancel(bool? isClosing)
        {
            // Signals the combine worker. When isClosing is not true (null or false), the dialog
            // is also asked to close with a failed result and no path.
            tokenSource.Cancel();
            
            if (isClosing!=true)
            {
                RaiseRequestClose(new CombineFilesResult(false, null));
            }
        }
        
        /// <summary>
        /// closes all the files that was used by combine dialog
        /// </summary>
        public void CloseFiles()
        {
            for (int i = 0; i < mPageRanges.Count; i++)
            {
                // A document is closed only through the item that starts its group (FirstPage
                // equals ExpandableFirstPage), so children sharing that Document do not close it
                // again.
                if (mPageRanges[i].FirstPage == mPageRanges[i].ExpandableFirstPage)
                    mPageRanges[i].Document.Close(false);
            }

        }

        /// <summary>
        /// Update all data when a item is move. This update cover situation if either moved arround first or last expanded page, update move affect and move with the group. Also will check every separate item and see if it can be populated into a list.
        /// </summary>
        /// <param name="index">Index for moved item</param>
        public void UpdateRanges(int index)
        {
            // Merges the moved item with neighbours that hold adjacent pages of the same document.
            // Collapsed ranges in the run are expanded so each page is its own item, and the run
            // then gets its group start and size.
            var lastRange = mPageRanges[index];
            int beforeIndex = index - 1;
            int afterIndex = index + 1;
            CombineFilesPageRange beforeRange = null;
            CombineFilesPageRange afterRange = null;
            if (index > 0)
                beforeRange = mPageRanges[beforeIndex];
            if (index < mPageRanges.Count - 1)
                afterRange = mPageRanges[afterIndex];
            int offsetExpand = 0;
            // Forward run: the next item holds the page right after the moved one.
            if (afterRange != null && afterRange.Document == lastRange.Document && afterRange.FirstPage - 1 == lastRange.FirstPage)
            {
                int i = index;
                // Steps on while items continue the page sequence. DoExpand replaces a collapsed
                // item in place by its pages, so the following checks see its children.
                for (int j = 0; i < mPageRanges.Count && mPageRanges[i].Document == lastRange.Document && mPageRanges[i].FirstPage == lastRange.FirstPage + j; i++, j++)
                {
                    if (mPageRanges[i].CanExpand)
                        DoExpand(mPageRanges[i]);
                }
                // offsetExpand is the run length from the moved item forward, e.g. 3 when it and
                // the next two items hold consecutive pages.
                offsetExpand = i - index;
                // The forward run's group fields are set here only when there is no left
                // neighbour.
                if (beforeRange == null)
                {
                    for (int j = index; j < i; j++)
                    {
                        mPageRanges[j].ExpandablePagesCount = offsetExpand;
                        mPageRanges[j].ExpandableFirstPage = lastRange.ExpandableFirstPage;
                    }
                }
            }
            // if before page is exist
            if (beforeRange != null && beforeRange.Document == lastRange.Document)
            {
                // expand current apage if crrent range is expandable
                if (beforeRange.CanExpand)
                {
                    // Expanding the left neighbour inserts its pages, so beforeIndex moves to its
                    // last child and index moves to the moved item's new position.
                    DoExpand(beforeRange);
                    beforeIndex = beforeIndex + beforeRange.ExpandablePagesCount - 1;
                    index = beforeIndex + 1;
                    beforeRange = mPageRanges[beforeIndex];
                }
                // Backward run: the left neighbour holds the page right before the moved one.
                if (beforeRange.FirstPage + 1 == lastRange.FirstPage)
                {
                    int i = index;
                    int j = 0;
                    // Walks back over consecutive pages, expanding collapsed items and moving i to
                    // their last child. After the loop, i is the first item of the run and j is
                    // the number of items in it before the moved one.
                    while (i >= 0 && mPageRanges[i].Document == lastRange.Document && mPageRanges[i].FirstPage == lastRange.FirstPage - j)
                    {
                        j++;
                        i--;
                        if (i >= 0 && mPageRanges[i].CanExpand)
                        {
                            DoExpand(mPageRanges[i]);
                            i = i + mPageRanges[i].ExpandablePagesCount - 1;
                        }
                    }
                    i++;
                    j--;
                    // Adds the backward count to any forward run length; the items from i onward
                    // then get that size and the run's first page.
                    offsetExpand += j;
                    for (int k = i; k < offsetExpand + i; k++)
                    {
                        mPageRanges[k].ExpandablePagesCount = offsetExpand;
                        mPageRanges[k].ExpandableFirstPage = mPageRanges[i].FirstPage;
                    }
                }
            }
            RefreshSelectedRange();
        }

    }
}
