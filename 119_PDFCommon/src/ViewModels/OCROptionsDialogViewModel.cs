/*
 * Collects OCR options: the languages to use, and which pages to process, which can be all pages,
 * the current selection or a custom start/end range. Opening the dialog restores languages through
 * the base class, reads the page count and logs a start event. Apply then checks a custom range,
 * saves the languages, logs the launch and closes with an OCROptionsResult that carries the range
 * and zero-based page indices. Depending on a setting read once at construction, page text is read
 * either as a logical page label resolved by the document or as a 1-based number.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using PDF;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    class OCROptionsDialogViewModel : LanguagesBaseViewModel
    {
        private int numberOfPages;

        private string _startPage;
        private string _endPage;
        private bool _useLogicalPages;
        private bool _isStartPageInvalid;
        private bool _isEndPageInvalid;

        private IGA4Analytics ga4Analytics;
        private PdfDocumentViewModel viewModel;
        private TriggeredByUserFlowData userFlow;

        private Ranges range;

        public OCROptionsDialogViewModel(IUILanguageStore languageStore, IGA4Analytics ga4Analytics) : base(languageStore)
        {
            this.ga4Analytics = ga4Analytics;
            // The active document and the logical-page setting are captured at construction, so
            // this dialog does not see later changes to either.
            viewModel = PDFApplication.ActivePdfDocumentViewModel;
            _useLogicalPages = Utils.SettingsHelper.UseLogicalPageNumbers;
        }

        public override void OnDialogOpened(IDialogParameters dialogParams)
        {
            // The base call runs first so saved languages are in place. The parameters must be
            // OCROptionsDialogParameters, or the cast throws.
            base.OnDialogOpened(dialogParams);
            OCROptionsDialogParameters parameters = (OCROptionsDialogParameters)dialogParams;
            numberOfPages = parameters.NumberOfPages;

            TriggeredByUserFlowData userFlow = new TriggeredByUserFlowData(parameters.TriggeredBy);
            ga4Analytics.TrackMakeSearchableBegin(userFlow);
            this.userFlow = userFlow;
            // ApplyCommand is null until the dialog has opened.
            ApplyCommand = new DelegateCommand(Apply);
        }

        public Ranges Range
        {
            get => range;
            set
            {
                SetProperty(ref range, value);
                // IsCustomRange is derived from Range, so it is announced whenever Range is set.
                RaisePropertyChanged(nameof(IsCustomRange));
            }
        }

        public bool IsCustomRange => Range == Ranges.Custom;

        public bool IsStartPageInvalid
        {
            get => _isStartPageInvalid;
            private set
            {
                SetProperty(ref _isStartPageInvalid, value);
            }
        }

        public bool IsEndPageInvalid
        {
            get => _isEndPageInvalid;
            private set
            {
                SetProperty(ref _isEndPageInvalid, value);
            }
        }

        public string StartPage
        {
            get => _startPage;
            set
            {
                SetProperty(ref _startPage, value);
            }
        }

        public string EndPage
        {
            get => _endPage;
            set
            {
                SetProperty(ref _endPage, value);
            }
        }

        public string PagesCount => string.Format("{0} {1}", LocalizersRegistry.Localize("InserPagesDialog_Of"), numberOfPages);

        public ICommand ApplyCommand { get; private set; }

        /// <summary>
        /// Only a custom range is checked; for All and Selection both indices stay -1 and the call
        /// succeeds. The start page is checked before the end page, and a bad start skips the end
        /// check, so each Apply shows at most one message.
        /// </summary>
        private bool ValidatePages(out int startPageIndex, out int endPageIndex)
        {
            bool success = true;
            int pageIndex = -1;
            if (success && Range == Ranges.Custom)
            {
                IsStartPageInvalid = false;
                success = ValidatePage(StartPage, out pageIndex);
                IsStartPageInvalid = !success;
            }
            startPageIndex = pageIndex;

            int endPageIndex2 = -1;
            if (success && Range == Ranges.Custom)
            {
                IsEndPageInvalid = false;
                success = ValidatePage(EndPage, out endPageIndex2);
                IsEndPageInvalid = !success;
            }
            // Order check: start "5" and end "3" give indices 4 and 2, so 2 < 4 fails and the
            // start field is flagged. Equal indices pass and give a one-page range.
            if (success && endPageIndex2 < pageIndex)
            {
                IsStartPageInvalid = false;
                success = false;
                ShowErrorMessage(LocalizersRegistry.Localize("InvalidPageNumberSequenceMessage"));
                IsStartPageInvalid = true;
            }
            endPageIndex = endPageIndex2;
            return success;
        }

        private bool ValidatePage(string page, out int index)
        {
            try
            {
                // The document's page collection turns a logical label into an index, with no
                // bounds check here. Any exception it throws lands in the catch below.
                if (_useLogicalPages)
                {
                    index = viewModel.Document.Pages.GetPageNumber(page);
                    return true;
                }

                // Physical numbers are 1-based: with 10 pages, "1" gives index 0 and "10" gives 9,
                // while "0" or "11" is rejected.
                int pageNumber = int.Parse(page);
                index = pageNumber - 1;
                if (index < 0 || index >= numberOfPages)
                {
                    ShowErrorMessage(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), page));
                    return false;
                }
                return true;

            }
            catch
            {
                // Parse failures end here with index -1. That covers text such as "abc", empty or
                // null text, and numbers too large for int.
                index = -1;
                ShowErrorMessage(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), page));
                return false;
            }
        }

        private void ShowErrorMessage(string message)
        {
            MiraLor.GaldeTix.Show(message, LocalizersRegistry.Localize("OCRSettingsDialogTitle"));
        }

        private void Apply()
        {
            // When validation fails, nothing is saved or logged and the dialog stays open for
            // correction.
            if (!ValidatePages(out int startPageIndex, out int endPageIndex))
                return;
            SaveSelectedLanguages();

            string ga4Range = RangeToGA4Options(Range);
            // Language codes, not names, go both to analytics and into the result. ToList fixes
            // the values so both receive the same set.
            IEnumerable<string> ga4Language = SelectedLanguages.Select(x => x.LanguageCode).ToList();
            ga4Analytics.TrackMakeSearchableLaunch("make_searchable_launch", userFlow, ga4Language, ga4Range, StartPage, EndPage);

            RaiseRequestClose(new OCROptionsResult(Range, startPageIndex, endPageIndex, ga4Language));
        }

        /// <summary>
        /// Maps the range to its analytics label; any value not listed gives "unknown".
        /// </summary>
        private string RangeToGA4Options(Ranges range)
        {
            switch (range)
            {
                case Ranges.All:
                    return "all_pages";
                case Ranges.Selection:
                    return "selection";
                case Ranges.Custom:
                    return "from_page";
                default:
                    return "unknown";
            }
        }
    }
}
