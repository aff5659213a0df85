/*
 * Backs the dialog that picks where new pages go in a PDF: before or after a chosen page, or as
 * the first or last page. The chosen page is kept as text in RelatedPage. It holds either a
 * logical page label or a 1-based physical number, depending on the logical-page-number setting.
 * GetNewPagesPosition combines it with PagePosition to get a 0-based insertion index. OK and
 * Cancel only set the tri-state OperationFinished, and subclasses such as InsertPictureViewModel
 * call IsPageValid in an Ok override before accepting. An empty document ignores the page text and
 * inserts at index 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MiraLor.Cloud;
using OfficeSuite.Localization;
using PDF;
using PDFCommon;
using PDFCommon.Utils;

namespace PDFCommon.ViewModels
{
    public class InsertPagesViewModel : OperationViewModel
    {
        protected PdfDocumentViewModel _model;
        private PagePositions _pagePosition;
        private string _relatedPage;

        private Prism.Commands.DelegateCommand _okCommand;
        private Prism.Commands.DelegateCommand _cancelCommand;

        private bool _isPageInvalid;
        /// <summary>
        /// Null while the dialog is open, then true after OK or false after Cancel; the view
        /// watches it through OperationFinished.
        /// </summary>
        private bool? _operationFinished;

        public InsertPagesViewModel(PdfDocumentViewModel model)
        {
            if (model == null)
                throw new ArgumentNullException("PdfDocumentViewModel is null");

            _model = model;
            _pagePosition = PagePositions.After;
            UseLogicalPages = SettingsHelper.UseLogicalPageNumbers;
            // Seeds the related page from the current page: with CurrentPage 4 and physical
            // numbering this gives "5"; with logical numbering the parser's label for page 4 is
            // used.
            _relatedPage = UseLogicalPages ? PdfPageNumberParser.GetLogicalPageNumber(_model.CurrentPage) : $"{_model.CurrentPage + 1}";

            // An empty document has no page to refer to, so "0" is shown; ValidatePage and
            // GetNewPagesPosition ignore the text in that case.
            _relatedPage = IsDocumentEmpty ? "0" : _relatedPage;
        }

        public IEnumerable<PagePositions> PagesPositions
        {
            get
            {
                // A new array on each read, in the order the choices are offered.
                return new PagePositions[] { PagePositions.Before, PagePositions.After, PagePositions.AsFirst, PagePositions.AsLast };
            }
        }

        public PagePositions PagePosition
        {
            get
            {
                return _pagePosition;
            }

            set
            {
                _pagePosition = value;
                // Runs before the notifications so the RelatedPage change raised afterwards
                // carries the value SetRelatedPageIfNeeded just wrote.
                SetRelatedPageIfNeeded();
                NotifyPropertyChanged("PagePosition");
                NotifyPropertyChanged("IsFirstOrLastPage");
                NotifyPropertyChanged("RelatedPage");
            }
        }

        public bool UseLogicalPages { get; private set; }
        public bool IsFirstOrLastPage
        {
            get
            {
                return PagePosition == PagePositions.AsFirst || PagePosition == PagePositions.AsLast;
            }
        }

        public bool? OperationFinished
        {
            get
            {
                return _operationFinished;
            }

            set
            {
                _operationFinished = value;
                NotifyPropertyChanged("OperationFinished");
            }
        }

        public bool IsPageInvalid
        {
            get
            {
                return _isPageInvalid;
            }
            protected set
            {
                _isPageInvalid = value;
                NotifyPropertyChanged("IsPageInvalid");
            }
        }

        public string RelatedPage
        {
            get
            {
                return _relatedPage;
            }

            set
            {
                _relatedPage = value;
                NotifyPropertyChanged("RelatedPage");
            }
        }

        public int RelatedPageIndex
        {
            get
            {
                if (!IsDocumentEmpty)
                {
                    // Converts the text to a 0-based index, so "3" becomes 2 with physical
                    // numbering. It assumes the text already passed ValidatePage, since int.Parse
                    // throws on non-numeric input and a bad logical label is treated as a failure
                    // there.
                    return UseLogicalPages ? _model.Document.Pages.GetPageNumber(RelatedPage) : int.Parse(RelatedPage) - 1;
                }

                return 0;
            }
        }

        public string PhysicalPages
        {
            get
            {
                // Shows the current page out of the total, for example "(5 of 10)" with the
                // localized word, or "(0 of 0)" for an empty document.
                return $"({(IsDocumentEmpty ? 0 : _model.CurrentPage + 1)} {LocalizersRegistry.Localize("InserPagesDialog_Of")} " +
                       $"{_model.Document.Pages.Count})";
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // Created on first read and reused afterwards, so bindings keep one command
                // instance.
                if (_okCommand == null)
                {
                    _okCommand = new Prism.Commands.DelegateCommand(Ok);
                }

                return _okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new Prism.Commands.DelegateCommand(Cancel);
                }

                return _cancelCommand;
            }
        }

        protected bool IsDocumentEmpty
        {
            get
            {
                return _model.Document.Pages.Count == 0;
            }
        }

        /// <summary>
        /// No validation here: the dialog accepts whatever RelatedPage holds unless an override
        /// checks it first.
        /// </summary>
        protected virtual void Ok()
        {
            OperationFinished = true;
        }

        /// <summary>
        /// The dialog only chooses where the pages go: the document view model inserts them once it
        /// closes, so there is nothing to run here (InsertFilePagesViewModel runs its own import).
        /// </summary>
        public override System.Threading.Tasks.Task StartAsync() => System.Threading.Tasks.Task.CompletedTask;

        protected bool IsPageValid()
        {
            // Cleared first so a successful retry removes an earlier error mark; it is set again
            // only when validation fails, after the message has been shown with RelatedPage in it.
            IsPageInvalid = false;
            bool pageNumberValid = ValidatePage();
            if (!pageNumberValid)
            {
                MiraLor.GaldeTix.Show(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), RelatedPage), LocalizersRegistry.Localize("InserPagesDialog_Title"));
                IsPageInvalid = !pageNumberValid;
            }

            return pageNumberValid;
        }

        private bool ValidatePage()
        {
            bool validPageNumber = true;

            if (IsDocumentEmpty)
            {
                // There is nothing to refer to in an empty document, so any text passes.
                return validPageNumber;
            }

            try
            {
                if (UseLogicalPages)
                {
                    // The result is discarded because the call is only a probe; any exception it
                    // raises falls into the catch below as an invalid label.
                    _model.Document.Pages.GetPageNumber(RelatedPage);
                    return validPageNumber;
                }

                // Physical numbers must be integers from 1 to the page count: with 10 pages, "10"
                // passes while "0", "11" and "abc" fail.
                if (!int.TryParse(RelatedPage, out int index) || index < 1 || _model.Document.Pages.Count < index)
                {
                    validPageNumber = false;
                }
            }
            catch
            {
                validPageNumber = false;
            }

            return validPageNumber;
        }

        public int GetNewPagesPosition()
        {
            // Returns the index at which new pages will be inserted. With 10 pages and RelatedPage
            // "3" in physical numbering, Before gives 2, After gives 3, AsFirst 0 and AsLast 10;
            // an empty document gives 0 for every handled position.
            switch (PagePosition)
            {
                case PagePositions.AsFirst:
                    return 0;
                case PagePositions.AsLast:
                    return _model.Document.Pages.Count;
                case PagePositions.Before:
                    return IsDocumentEmpty ? 0 : RelatedPageIndex;
                case PagePositions.After:
                    return IsDocumentEmpty ? 0 : RelatedPageIndex + 1;
                default:
                    // Reached only for a PagePositions value outside the four handled here.
                    throw new ArgumentException(string.Format("Not suported value:{0}", PagePosition));
            }
        }

        private void Cancel()
        {
            OperationFinished = false;
        }

        private void SetRelatedPageIfNeeded()
        {
            if (IsFirstOrLastPage)
            {
                // Points the related page at the first or last page: with 10 pages, AsLast gives
                // index 9, shown as "10" physically. Before and After leave the user's text
                // untouched.
                int index = PagePosition == PagePositions.AsFirst ? 0 : _model.Document.Pages.Count - 1;
                RelatedPage = UseLogicalPages ? PdfPageNumberParser.GetLogicalPageNumber(index) : $"{index + 1}";
            }
        }
    }
}
