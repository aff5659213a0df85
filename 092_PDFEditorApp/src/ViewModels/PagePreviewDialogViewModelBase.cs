/*
 * Base for dialogs that preview pages of the active document. CustomRangeChecked and
 * CustomRangeText decide the page selection: valid custom text gives its ranges, otherwise the
 * whole document is used. The selection is expanded into SelectedPages, a list of page numbers.
 * PreviewPage is a 1-based position in that list. Changing it loads the matching page
 * asynchronously into SelectedPdfPage, and OnSelectedPageChanged then lets subclasses react.
 * MeasureUnit, with its OnMeasureUnitChanged hook and conversion helpers, translates between
 * points and the user's unit. Each new selection resets the preview to its first entry.
 */
using PDFCommon;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Localization;
using PDFCommon.Utils;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using QuareFen.Core.Contracts.Interfaces;

#nullable enable

namespace PDFEditorApp.ViewModels;

abstract partial class PagePreviewDialogViewModelBase(ILogger logger) : DialogAware
{
    private PDF.Page? selectedPdfPage;
    private int previewPage;
    private List<int>? selectedPages;
    private string? customRangeText;
    private bool customRangeChecked = true;
    /// <summary>
    /// Starts with the user's current measure unit if it is among the supported ones, otherwise
    /// with the first supported unit.
    /// </summary>
    private Unit measureUnit = MeasureUnits.SingleOrDefault(unit => unit.Type == MeasureUnitsManager.CurrentUserMeasureUnit)
                               ?? MeasureUnits.First();
    

    protected readonly ILogger logger = logger;

    public PDFCommon.PdfDocumentViewModel? MainModel => PDFApplication.ActivePdfDocumentViewModel;
    /// <summary>
    /// Each supported unit is looked up in the manager's UnitsCollection by its integer value.
    /// </summary>
    public static IEnumerable<Unit> MeasureUnits => SupportedUnits.Select(unit => MeasureUnitsManager.UnitsCollection[(int)unit]);

    public bool CustomRangeChecked
    {
        get => customRangeChecked;
        set
        {
            if (SetProperty(ref customRangeChecked, value))
                UpdatePagesToResize();
        }
    }



    public string? CustomRangeText
    {
        get => customRangeText;
        set
        {
            if (SetProperty(ref customRangeText, value))
                UpdatePagesToResize();
        }
    }

    /// <summary>
    /// Requires SelectedPages to have been assigned, which first happens when a range property
    /// changes.
    /// </summary>
    public int PreviewPageCount => SelectedPages.Count;

    protected List<int> SelectedPages
    {
        get => selectedPages!;
        private set
        {
            // An equal page sequence is ignored, so the current preview position survives edits
            // that do not change the selection.
            if (SelectedPages != null && value != null && SelectedPages.SequenceEqual(value))
                return;

            selectedPages = value;
            // The field is zeroed directly before PreviewPage is set to 1. This makes SetProperty
            // see a change, and the page reload run for the new list, even when the preview was
            // already at 1.
            previewPage = 0;
            PreviewPage = 1;

            RaisePropertyChanged(nameof(PreviewPageCount));
        }
    }

    /// <summary>
    /// Example on a 5-page document: "2-3" gives [2,3]; "4-9" is clamped to 4-5 and gives [4,5];
    /// invalid text falls back to 1-5.
    /// </summary>
    private void UpdatePagesToResize()
    {
        SelectedPages = new List<int>(
            GetPageRange()
                .Select(range => new PageRange(RebasePageIndex(range.PageFrom), RebasePageIndex(range.PageTo)))
                .SelectMany(CustomRangeParser.GetPageNumbersFromPageRange));
    }

    /// <summary>
    /// Writes ranges as text such as "1-3,5": single-page ranges appear once, and the trailing
    /// comma is removed. The list must not be empty, because removing from an empty builder throws.
    /// </summary>
    protected static string PageRangesToString(List<PageRange> pageRanges)
    {
        var sb = new StringBuilder();
        foreach (var pageRange in pageRanges)
        {
            sb.Append(GetPageNumber(pageRange.PageFrom));
            if (pageRange.PageFrom != pageRange.PageTo)
            {
                sb.Append('-');
                sb.Append(GetPageNumber(pageRange.PageTo));
            }
            sb.Append(',');
        }
        sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    /// <summary>
    /// With logical page numbers enabled, the 1-based number is made 0-based for the parser;
    /// otherwise the plain number is returned.
    /// </summary>
    protected static string GetPageNumber(int pageNumber)
    {
        if (!SettingsHelper.UseLogicalPageNumbers)
            return pageNumber.ToString();
        return PdfPageNumberParser.GetLogicalPageNumber(pageNumber - 1);
    }

    private List<PageRange> GetNormalizedCustomRanges(string? pageRangeText)
    {
        var ranges = CustomRangeParser.ParseCustomRange(
            pageRangeText,
            PdfPageNumberParser.ParsePageNumber,
            false);

        // A missing or empty parse result is turned into an exception, so both callers treat it
        // like malformed text.
        if (ranges == null || ranges.Count == 0)
            throw new ArgumentException("Empty page range.");

        return PdfPageNumberParser.GetNormalizedCustomRanges(ranges);
    }

    /// <summary>
    /// Checked only when the custom range is on. Any parse failure shows the invalid-range message
    /// and returns false.
    /// </summary>
    protected bool ValidateCustomRanges()
    {
        if (CustomRangeChecked)
        {
            try
            {
                GetNormalizedCustomRanges(CustomRangeText);
            }
            catch
            {
                GaldeTix.Show(LocalizersRegistry.Localize("InvalidPageRangeMessage"));
                return false;
            }
        }
            
        return true;
    }

    /// <summary>
    /// Gives 0 when PreviewPage is outside 1..count, for example 0 after stepping back from the
    /// first entry.
    /// </summary>
    private int PreviewPageIdx =>
        PreviewPage > 0 && SelectedPages.Count >= PreviewPage
            ? SelectedPages[PreviewPage - 1]
            : 0;

    public int PreviewPage
    {
        get => previewPage;
        private set
        {
            // The page load is fire-and-forget; failures are passed to the logger.
            if (SetProperty(ref previewPage, value))
                TaskExtensions.Forget(UpdateSelectedPdfPage(), logger);
        }
    }

    public PDF.Page? SelectedPdfPage
    {
        get => selectedPdfPage;
        private set
        {
            if (SetProperty(ref selectedPdfPage, value))
                OnSelectedPageChanged();
        }
    }

    protected virtual void OnSelectedPageChanged()
    {
    }

    /// <summary>
    /// The index is read again after the await. An out-of-date load never replaces the page the
    /// user has moved to.
    /// </summary>
    private async Task UpdateSelectedPdfPage()
    {
        var pageIndex = PreviewPageIdx;
        var pdfPage = await GetPdfPage(pageIndex);
        // A page that loads after the user has moved on to another one is dropped.
        if (pageIndex == PreviewPageIdx)
            SelectedPdfPage = pdfPage;
    }

    /// <summary>
    /// Completes at once if the page slot is already filled. Otherwise it listens for Pages changes
    /// until the slot at pageIndex is non-null, then unhooks and completes. It stays pending if
    /// that page never loads.
    /// </summary>
    protected static Task<PDF.Page?> GetPdfPage(int pageIndex)
    {
        var taskCompletionSource = new TaskCompletionSource<PDF.Page?>();

        var pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;
        pages.CollectionChanged -= UnhookingEventHandler;
        var pdfPage = pages[pageIndex];
        if (pdfPage != null)
        {
            taskCompletionSource.SetResult(pdfPage);
        }
        else
        {
            pages.CollectionChanged += UnhookingEventHandler;
        }

        return taskCompletionSource.Task;

        void UnhookingEventHandler(object? o, System.Collections.Specialized.NotifyCollectionChangedEventArgs _)
        {
            var page = pages[pageIndex];
            if (page != null)
            {
                pages.CollectionChanged -= UnhookingEventHandler;
                taskCompletionSource.SetResult(page);
            }
        }
    }

    /// <summary>
    /// Example on a 5-page document: 0 becomes 1 and 9 becomes 5.
    /// </summary>
    private int RebasePageIndex(int pageIndex) =>
        pageIndex.Clamp(1, MainModel.Document.Pages.Count);

    /// <summary>
    /// Any parse failure quietly falls back to the whole document, unlike ValidateCustomRanges,
    /// which reports it.
    /// </summary>
    private List<PageRange> GetPageRange()
    {
        if (CustomRangeChecked)
        {
            try
            {
                return GetNormalizedCustomRanges(CustomRangeText);
            }
            catch
            {
            }
        }

        return new List<PageRange> { new PageRange(1, MainModel.Document.Pages.Count) };
    }

    /// <summary>
    /// The step methods do not clamp; callers rely on the matching CanNavigate properties.
    /// </summary>
    public void NavigatePagePrev() => PreviewPage--;

    public void NavigatePageNext() => PreviewPage++;

    public void NavigatePageFirst() => PreviewPage = 1;

    public void NavigatePageLast() => PreviewPage = PreviewPageCount;

    /// <summary>
    /// Input that cannot be converted is ignored. Numbers are clamped to the list, so 99 with 4
    /// pages goes to page 4.
    /// </summary>
    public void NavigateTo(object arg)
    {
        try
        {
            PreviewPage = Convert.ToInt32(arg).Clamp(1, PreviewPageCount);
        }
        catch
        {
        }
    }

    public bool CanNavigatePagePrev => PreviewPageCount > 0 && PreviewPage > 1;

    public bool CanNavigatePageNext => PreviewPageCount > 0 && PreviewPage < PreviewPageCount;

    public bool CanNavigatePageFirst => PreviewPageCount > 0 && PreviewPage > 1;

    public bool CanNavigatePageLast => PreviewPageCount > 0 && PreviewPage < PreviewPageCount;

    public bool CanNavigateTo => PreviewPageCount > 0;

    public Unit MeasureUnit
    {
        get => measureUnit;
        set
        {
            if (SetProperty(ref measureUnit, value))
                OnMeasureUnitChanged();
        }
    }

    protected virtual void OnMeasureUnitChanged()
    {
    }

    /// <summary>
    /// Uses 72 points per inch, 28.3465 per centimetre and 2.83465 per millimetre, so 2 cm gives
    /// about 56.69 points. Other units pass through unchanged.
    /// </summary>
    protected double CurrentMeasureUnitToPoints(double value) => measureUnit.Type switch
    {
        UnitType.Inch => value * 72d,
        UnitType.Centimeter => value * 28.3465,
        UnitType.Millimeter => value * 2.83465,
        _ => value
    };

    /// <summary>
    /// The inverse of CurrentMeasureUnitToPoints, with the same factors: 144 points gives 2 inches.
    /// </summary>
    protected double PointsToCurrentMeasureUnit(double value) => measureUnit.Type switch
    {
        UnitType.Inch => value / 72d,
        UnitType.Centimeter => value / 28.3465,
        UnitType.Millimeter => value / 2.83465,
        _ => value
    };
}
