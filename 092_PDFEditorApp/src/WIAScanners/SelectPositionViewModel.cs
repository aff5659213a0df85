/*
 * Lets the user choose where scanned pages go relative to a page of the active document, and
 * closes with the resulting zero-based insertion index. The page text starts from the active
 * document's current page, either as a logical page label or as a one-based number, depending on
 * the logical page setting. StartScan checks a typed page only when the Page choice is selected.
 * On failure it shows a message and sets IsPageInvalid; otherwise it closes with InsertAt. Cancel
 * closes with false and -1.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using NAPS2.Wia;
using WIA;
using System.Windows.Controls;
using MiraLor.ViewModels;
using System.Linq;
using PDFCommon.ViewModels;
using PDFEditorApp.TagManager;

namespace PDFEditorApp.WIAScanners
{
    public class SelectPositionViewModel : DialogAware
    {
        PagePositions pagePosition;
        Pages selectedPage;
        string relatedPage;
        private bool isPageInvalid;

        public SelectPositionViewModel()
        {
            UseLogicalPages = SettingsHelper.UseLogicalPageNumbers;

            // With no active document the text is empty; otherwise, in physical mode, current
            // index 4 gives "5".
            RelatedPage = PDFApplication.ActivePdfDocumentViewModel != null ?
                 (UseLogicalPages ?
                    PdfPageNumberParser.GetLogicalPageNumber(PDFApplication.ActivePdfDocumentViewModel.CurrentPage) :
                    $"{PDFApplication.ActivePdfDocumentViewModel.CurrentPage + 1}")
                 : string.Empty;

            // Defaults to inserting after the chosen page.
            PagePosition = PagePositions.After;

            StartScanCommand = new DelegateCommand(StartScan);
            CancelCommand = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// a handler method called to initialize dialog model
        /// </summary>
        /// <param name="parameters">the parameters used by intialization</param>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Only the title is read from the parameters; other parameter types leave the default
            // title.
            ScanningDialogsParameters scanParameters = parameters as ScanningDialogsParameters;

            if (scanParameters != null)
            {
                Title = scanParameters.Title;
            }
        }

        public ICommand StartScanCommand { get; }
        public ICommand CancelCommand { get; }
        public bool UseLogicalPages { get; }

        public IEnumerable<PagePositions> PagesPositions
        {
            get
            {
                // A new array on each read, with After listed first.
                return new[] { PagePositions.After, PagePositions.Before };
            }
        }

        public PagePositions PagePosition
        {
            get
            {
                return pagePosition;
            }
            set
            {
                SetProperty(ref pagePosition, value);
            }
        }

        public Pages SelectedPage
        {
            get
            {
                return selectedPage;
            }
            set
            {
                SetProperty(ref selectedPage, value);
            }
        }

        public string RelatedPage
        {
            get { return relatedPage; }
            set { SetProperty(ref relatedPage, value); }
        }

        /// <summary>
        /// Zero-based insertion index: Before uses the page's own index and After uses the next
        /// one. For example, current index 4 with After gives 5; Last in a 10-page document gives 9
        /// for Before and 10 for After; Page with text "3" in physical mode gives 2 or 3.
        /// </summary>
        public int InsertAt
        {
            get
            {
                int currentPageIndex;
                int pageNumber;

                switch (SelectedPage)
                {
                    case Pages.Current:
                        currentPageIndex = PDFApplication.ActivePdfDocumentViewModel.CurrentPage;
                        return PagePosition == PagePositions.Before ? currentPageIndex : currentPageIndex + 1;
                    case Pages.First:
                        return PagePosition == PagePositions.Before ? 0 : 1;
                    case Pages.Last:
                        pageNumber = PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count;
                        return PagePosition == PagePositions.Before ? pageNumber - 1 : pageNumber;
                    case Pages.Page:
                        int index = RelatedPageIndex;
                        return PagePosition == PagePositions.Before ? index : index + 1;
                }

                // A SelectedPage value outside the four cases falls back to count - 1, before the
                // last page.
                return PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count - 1;
            }
        }

        public string PhysicalPages
        {
            get
            {
                // Label text for the page box: the localized word followed by the document's page
                // count.
                return $"{LocalizersRegistry.Localize("InserPagesDialog_Of")}   {PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count}";
            }
        }

        public bool IsPageInvalid
        {
            get
            {
                return isPageInvalid;
            }

            protected set
            {
                SetProperty(ref isPageInvalid, value);
            }
        }

        /// <summary>
        /// Index of the typed page. An empty document gives 0, logical mode asks the page
        /// collection to resolve the label, and physical mode subtracts one from the number.
        /// int.Parse throws on text that ValidatePage rejects, so this is read only after
        /// validation.
        /// </summary>
        private int RelatedPageIndex
        {
            get
            {
                if (PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count <= 0)
                {
                    return 0;
                }

                return UseLogicalPages ? PDFApplication.ActivePdfDocumentViewModel.Document.Pages.GetPageNumber(RelatedPage)
                    : int.Parse(RelatedPage) - 1;
            }
        }

        private bool IsPageValid()
        {
            // Cleared first, so an earlier error mark goes away when the current input passes or
            // another page choice is selected.
            IsPageInvalid = false;

            bool valid = true;

            if (SelectedPage == Pages.Page)
            {
                valid = ValidatePage();
                if (!valid)
                {
                    MiraLor.GaldeTix.Show(
                        string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), RelatedPage),
                        LocalizersRegistry.Localize("InserPagesDialog_Title"));

                    IsPageInvalid = !valid;
                }
            }

            return valid;
        }

        private bool ValidatePage()
        {
            bool valid = true;

            // An empty document accepts any text, which matches the 0 returned by
            // RelatedPageIndex.
            if (PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count == 0)
            {
                return valid;
            }

            try
            {
                if (UseLogicalPages)
                {
                    // The result is unused; only a thrown exception marks the label invalid.
                    PDFApplication.ActivePdfDocumentViewModel.Document.Pages.GetPageNumber(RelatedPage);
                }
                else
                {
                    int result;

                    // Physical numbers must be whole and within 1..Count; for example, "0" or "11"
                    // fails in a 10-page document.
                    if (!int.TryParse(RelatedPage, out result) || result < 1 || PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count < result)
                    {
                        valid = false;
                    }
                }
            }
            catch
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Closes with true and InsertAt only after validation; otherwise the dialog stays open
        /// with the message shown.
        /// </summary>
        private void StartScan()
        {
            if (IsPageValid())
            {
                RaiseRequestClose(new SelectPositionResult(true, InsertAt));
            }
        }

        private void Cancel()
        {
            // -1 marks that no position was chosen.
            RaiseRequestClose(new SelectPositionResult(false, -1));
        }
    }
}
