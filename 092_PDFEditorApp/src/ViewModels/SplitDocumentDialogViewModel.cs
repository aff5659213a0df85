/*
 * Splits the active PDF into several files, by a fixed number of pages per file, by typed page
 * ranges or at bookmarks. IDataErrorInfo reports input errors for display. CanSplit is
 * re-evaluated whenever NumberOfPages, SplitBy or Ranges changes, and it applies only the rule of
 * the chosen mode. Split closes the dialog, records analytics, turns the mode into one-based page
 * ranges, asks for an output name on the UI thread and passes ranges, folder and name to a
 * separate progress dialog. All analytics events share a tracking id created when the dialog
 * opens.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.TagManager;
using PDF;
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFEditorApp.ViewModels
{
    public class SplitDocumentDialogViewModel : DialogAware, IDataErrorInfo
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly IHttpFileTransfer fileTransfer;
        private SplitType splitBy;
        private int numberOfPages;
        private string ranges;
        /// <summary>
        /// triggeredBy and trackingId are set only when the dialog opens with
        /// SplitDocumentDialogParameters; otherwise analytics get null and an empty Guid.
        /// </summary>
        private string triggeredBy;
        private Guid trackingId;

        /// <summary>
        /// Both are read from the active document when the view model is created, so PagesCount
        /// stays the count at that moment.
        /// </summary>
        public PdfDocumentViewModel DocumentViewModel { get; } = PDFApplication.ActivePdfDocumentViewModel;
        public int PagesCount { get; } = PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count;
        /// <summary>
        /// Passed unchanged to the progress dialog.
        /// </summary>
        public bool DoNotOverwriteFiles { get; set; } = true;

        public SplitDocumentDialogViewModel(ILogger logger, IGA4Analytics ga4Analytics, IHttpFileTransfer fileTransfer)
        {
            this.ga4Analytics = ga4Analytics;
            this.fileTransfer = fileTransfer;

			// The enabled state is recomputed when any of the three observed properties changes;
			// the Split task is handed to Forget with the logger instead of being awaited.
			SplitCommand = 
                new DelegateCommand(() =>
                    {
                        Split().Forget(logger);
                    },
                    CanSplit)
                .ObservesProperty(() => NumberOfPages)
                .ObservesProperty(() => SplitBy)
                .ObservesProperty(() => Ranges);

            // Starts at 1, so the page-count mode is valid at once for any document with at least
            // one page.
            NumberOfPages = 1;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            Title = LocalizersRegistry.Localize("SplitDocumentDialogTitle");

            if (parameters is SplitDocumentDialogParameters splitDocumentKey)
            {
                triggeredBy = splitDocumentKey.TriggeredBy;
                // A fresh id for each opening links the begin, launch and choose-folder events.
                trackingId = Guid.NewGuid();
                ga4Analytics.TrackSplitBegin(triggeredBy, trackingId);
            }
        }

        public ICommand SplitCommand { get; }

        public SplitType SplitBy
        {
            get => splitBy;
            set => SetProperty(ref splitBy, value);
        }

        public int NumberOfPages
        {
            get => numberOfPages;
            set => SetProperty(ref numberOfPages, value);
        }

        public string Ranges
        {
            get => ranges;
            set => SetProperty(ref ranges, value);
        }

        /// <summary>
        /// There is no object-level error; only NumberOfPages and Ranges are validated, through the
        /// indexer, which returns null when valid.
        /// </summary>
        public string Error => null;

        public string this[string property]
        {
            get
            {
                string error = null;

                // Errors are shown for a field even when another split mode is active; CanSplit
                // ignores them then.
                if (property.Equals(nameof(NumberOfPages)) && !IsNumberOfPagesValid(out var errorMessage))
                {
                    error = errorMessage;
                }
                else if (property.Equals(nameof(Ranges)) && !IsRangesValid(out errorMessage))
                {
                    error = errorMessage;
                }
                return error;
            }
        }




        private async Task Split()
        {
            // The dialog is asked to close before the ranges are built and the output path is
            // chosen.
            RaiseRequestClose(null);
            TrackSplitDocumentLaunch();
            List<PageRange> ranges = CreateRanges();
            await SplitIntoFiles(ranges);
        }

        private bool CanSplit()
        {
            // Each check only blocks its own mode; the bookmark mode is always allowed.
            return (IsNumberOfPagesValid(out var _) || SplitBy != SplitType.NumberOfPages) &&
                   (IsRangesValid(out var _) || SplitBy != SplitType.Range);
        }

        private void TrackSplitDocumentLaunch()
        {
            var (split_type, split_param) = GetAnalyticsParameters();
            ga4Analytics.TrackSplitLaunch(trackingId, triggeredBy, split_type, split_param);
        }

        private (string split_type, string split_param) TrackSplitDocumentLaunchChooseFolder()
        {
            var (split_type, split_param) = GetAnalyticsParameters();
            ga4Analytics.TrackSplitLaunchChooseFolder(trackingId, triggeredBy, split_type, split_param);
            return (split_type, split_param);
        }
        private (string split_type, string split_param) GetAnalyticsParameters() 
        {
            var (split_type, split_param) = (string.Empty, string.Empty);
            // Any other SplitBy value leaves both strings empty; the range text is sent as typed.
            switch (SplitBy)
            {
                case SplitType.NumberOfPages:
                    (split_type, split_param) = ("split_by_number_of_pages", NumberOfPages.ToString());
                    break;
                case SplitType.Range:
                    (split_type, split_param) = ("split_by_page_range", Ranges);
                    break;
                case SplitType.TopLevelBookmarks:
                    (split_type, split_param) = ("split_by_top_level_bookmark", string.Empty);
                    break;
            }
            return (split_type, split_param);
        }

        private List<PageRange> CreateRanges()
        {
            var ranges =  new List<PageRange>();
            switch (SplitBy)
            {
                case SplitType.NumberOfPages:
                    int pages = DocumentViewModel.Document.Pages.Count;

                    // Steps through start pages by NumberOfPages and clips the last range to the
                    // page count, e.g. 10 pages with 3 per file give 1-3, 4-6, 7-9 and 10-10.
                    for (int i = 1; i <= pages; i += NumberOfPages)
                    {
                        int start = i;
                        int end = i + NumberOfPages - 1;
                        
                        if (end > pages)
                        {
                            ranges.Add(new PageRange(start, pages));
                        }
                        else
                        {
                            ranges.Add(new PageRange(start, end));
                        }
                    }
                    break;
                case SplitType.Range:
                    // Parses the same text that IsRangesValid checked, then passes the parsed
                    // ranges through GetNormalizedCustomRanges.
                    ranges = PdfPageNumberParser.GetNormalizedCustomRanges(CustomRangeParser.ParseCustomRange(Ranges, PdfPageNumberParser.ParsePageNumber, false));
                    break;
                case SplitType.TopLevelBookmarks:
                    // Bookmark targets become start pages, and IndexesToRanges turns them into
                    // ranges that run from the first page to the last.
                    var pageIndexes = BookmarksToPageIndexes();
                    ranges = IndexesToRanges(pageIndexes);
                    break;
            }
            return ranges;
        }

        private Task SplitIntoFiles(List<PageRange> pageRanges)
        {
            // Runs on the scheduler of the calling synchronization context, so the file picker and
            // progress dialog are created on the UI thread.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var document = DocumentViewModel;
                    // The proposed output name is the current file name with "_split" appended.
                    var oldFileName = Path.GetFileNameWithoutExtension(document.CurrentFile.FileName) + "_split";

                    var saver = new FileSaver(PDFApplication.MainWindow, fileTransfer);
                    // When TryGetFilePath returns false, nothing is split and no choose-folder
                    // event is recorded.
                    if (saver.TryGetFilePath(out var path, out SaveAsCloudFileParameters cloudParameters, new SaveAsDialogParameters(oldFileName, null, LocalizersRegistry.Localize("ChooseOutputFolderForSplit"))))
                    {
                        var (split_type, split_param) = TrackSplitDocumentLaunchChooseFolder();
                        var splitDocumentData = new SplitDocumentUserFlowData(trackingId, triggeredBy, split_type, split_param);
                        PdfEditorDialogService dialogService = new PdfEditorDialogService();
                        // The chosen path is split into folder and file name, and both go to the
                        // progress dialog with the ranges, cloud parameters and overwrite flag.
                        dialogService.ShowSplitDocumentProgressDialog(
                            new SplitDocumentProgressParameters(splitDocumentData, pageRanges, document, 
                            Path.GetDirectoryName(path), Path.GetFileName(path), 
                            cloudParameters, DoNotOverwriteFiles));

                    }
                }
                catch (Exception ex)
                {
                    // A canceled operation ends silently; any other exception shows a localized
                    // error box.
                    if (!(ex is OperationCanceledException))
                    {
                        GaldeTix.Show(LocalizersRegistry.Localize("ExtractingPagesFailed"), EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Error);
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private List<PageRange> IndexesToRanges(List<int> pageIndexes)
        {
            var ranges = new List<PageRange>();

            // Indexes are 0-based page starts, sorted first. Each range ends on the page just
            // before the next start, except the last one, which ends on the final page itself. For
            // [0,4,9] the ranges are 1-4 and 5-10.
            pageIndexes.Sort();
            // A single start page gives one one-page range; e.g. a one-page document yields [0]
            // and the range 1-1.
            if (pageIndexes.Count == 1)
            {
                ranges.Add(new PageRange(pageIndexes[0] + 1, pageIndexes[0] + 1));
            }
            // With two indexes, e.g. [0,9], the loop runs once and yields the single range 1-10;
            // an empty list yields no ranges.
            for (int index = 0; index < pageIndexes.Count - 1; index++)
            {
                ranges.Add(new PageRange(pageIndexes[index] + 1,
                    index == pageIndexes.Count-2 ? pageIndexes[index + 1] + 1 : pageIndexes[index + 1]));
            }

            return ranges;
        }

        private List<int> BookmarksToPageIndexes()
        {
            List<int> pageIndexes = new List<int>();

            // A missing document or outline leaves only the first and last pages added below.
            Outline outline = DocumentViewModel?.Document?.Outline;
            if (outline != null)
            {
                // Items with no action, or with no GoTo in their action sequence, add nothing.
                foreach (Outline.Item item in outline)
                {
                    if (item.Action != null)
                    {
                        var actionSequence = new ActionSequence(outline.Document, item.Action);
                        for (int actionIndex = 0; actionIndex < actionSequence.Count(); actionIndex++)
                        {
                            // Only the first GoTo in an item's sequence counts, and a page already
                            // in the list is not added again, so two bookmarks to one page start
                            // one range.
                            if (actionSequence.GetAction(actionIndex) is ActionGoTo actionGoTo)
                            {
                                int pageIndex = 
                                    actionGoTo.Destination.Load(DocumentViewModel.Document.Document).GetPage(DocumentViewModel.Document.Document);
                                if (pageIndexes.Contains(pageIndex))
                                {
                                    break;
                                }
                                else
                                {
                                    pageIndexes.Add(pageIndex);
                                    break; 
                                }
                            }
                        }
                    }
                }
            }

            // Page 0 is put in front and the last page index is appended when missing, so the
            // ranges start at page 1 and reach the end; sorting happens in IndexesToRanges.
            if (!pageIndexes.Contains(0))
            {
                pageIndexes.Insert(0, 0);
            }

            if (!pageIndexes.Contains(DocumentViewModel.Document.Pages.Count-1))
            {
                pageIndexes.Add(DocumentViewModel.Document.Pages.Count-1);
            }

            return pageIndexes;
        }

        private bool IsNumberOfPagesValid(out string errorMessage)
        {
            errorMessage = string.Empty;
            bool isValid = true;

            // Valid values are 1 to PagesCount; the message is formatted with both bounds.
            if (NumberOfPages <= 0 || NumberOfPages > PagesCount)
            {
                errorMessage = string.Format(LocalizersRegistry.Localize("ValidateNumberOfPagesMessage"), 1, PagesCount);
                isValid = false;
            }

            return isValid;
        }

        private bool IsRangesValid(out string errorMessage)
        {
            errorMessage = string.Empty;
            bool isValid = true;

            // Blank text is an error only in Range mode; non-blank text is parsed in every mode.
            if (!string.IsNullOrEmpty(Ranges?.Trim()) || SplitBy == SplitType.Range)
            {
                if (string.IsNullOrEmpty(Ranges?.Trim()))
                {
                    isValid = false;
                    errorMessage = LocalizersRegistry.Localize("DeletePages_EmptyCustomRange");
                }
                else
                {
                    try
                    {
                        // A parse exception, a null result or an empty result all count as an
                        // invalid range.
                        var pageRanges = CustomRangeParser.ParseCustomRange(Ranges, PdfPageNumberParser.ParsePageNumber, false);

                        if (pageRanges == null || pageRanges.Count == 0)
                        {
                            isValid = false;
                            errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
                        }
                    }
                    catch
                    {
                        isValid = false;
                        errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
                    }
                }
            }

            return isValid;
        }
    }
}
