/*
 * Base dialog model for inserting pages. It tracks where new pages go (before or after a related
 * page, or as first or last) and the related page as text, either a logical page label or a
 * one-based physical number. Subclasses override Ok to validate with IsPageValid and then call
 * base.Ok. GetNewPagesPosition turns the position and related page into a zero-based insert index.
 * OkCommand and CancelCommand end the dialog by setting OperationFinished to true or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using MiraLor;
using MiraLor.Cloud;
using OfficeSuite.Localization;
using PDF;
using Prism.Commands;
using System.Windows.Input;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace PDFApp.ViewModels
{
    public class InsertPagesViewModel : OperationViewModel
    {
        protected PdfDocumentViewModel _model;
        private PagePositions _pagePosition;
        private string _relatedPage;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private bool _isPageInvalid;
        /// <summary>
        /// Stays null until Ok or Cancel sets it to true or false.
        /// </summary>
        private bool? _operationFinished;

        /// <exception cref="ArgumentNullException">PdfDocumentViewModel is null</exception>
        public InsertPagesViewModel(PdfDocumentViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("PdfDocumentViewModel is null");
            }

            _model = model;
            _pagePosition = PagePositions.After;

            // A null setting counts as true, so logical page labels are used unless the setting is
            // explicitly false.
            UseLogicalPages = ((bool?)RenriNia.Settings.PDF.IsUseLogicalPageNumbers) ?? true;
            // The related page starts as the one-based current page: CurrentPage 4 gives "5". With
            // logical pages it is replaced by that page's label, or an empty string when the label
            // is null.
            _relatedPage = string.Format(CultureInfo.InvariantCulture, "{0}", _model.CurrentPage + 1);

            if (UseLogicalPages)
            {
                _relatedPage = _model.Document.Pages.PageLabel(_model.CurrentPage) ?? "";
            }

            // An empty document always shows "0" as the related page.
            _relatedPage = IsDocumentEmpty ? "0" : _relatedPage;
        }

        public IEnumerable<PagePositions> PagesPositions
        {
            get
            {
                return new[] { PagePositions.Before, PagePositions.After, PagePositions.AsFirst, PagePositions.AsLast };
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
                // Must run before the notifications so that the RelatedPage notification already
                // carries the first or last page.
                SetRelatedPageIfNeeded();
                NotifyPropertyChanged("PagePosition");
                NotifyPropertyChanged("IsFirstOrLastPage");
                NotifyPropertyChanged("RelatedPage");
            }
        }

        public bool UseLogicalPages { get; private set; }

        public bool IsFirstOrLastPage
        {
            get { return PagePosition == PagePositions.AsFirst || PagePosition == PagePositions.AsLast; }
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

        /// <summary>
        /// Index starting with 0.
        /// </summary>
        public int RelatedPageIndex
        {
            get
            {
                if (IsDocumentEmpty)
                {
                    return 0;
                }

                if (UseLogicalPages)
                {
                    // GetPageNumber may throw for an unknown label. IsPageValid checks that first,
                    // so callers should validate before reading this.
                    return _model.Document.Pages.GetPageNumber(RelatedPage);
                }
                else
                {
                    // Physical numbers are one-based: "5" gives index 4. Text that does not parse
                    // throws here.
                    return int.Parse(RelatedPage) - 1;
                }
            }
        }

        public string PhysicalPages
        {
            get
            {
                // Produces text such as "(5 of 12)", with the middle word localized. An empty
                // document shows 0 as the current page.
                return string.Format("({0} {1} {2})", IsDocumentEmpty ? 0 : _model.CurrentPage + 1,
                    LocalizersRegistry.Localize("InserPagesDialog_Of"),
                    _model.Document.Pages.Count);
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand(Ok);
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
                    _cancelCommand = new DelegateCommand(Cancel);
                }

                return _cancelCommand;
            }
        }

        protected bool IsDocumentEmpty
        {
            get { return _model.Document.Pages.Count == 0; }
        }

        protected virtual void Ok()
        {
            OperationFinished = true;
        }

        protected bool IsPageValid()
        {
            // Clearing the flag first means a successful retry leaves no stale error shown.
            IsPageInvalid = false;
            bool isValid = ValidatePage();

            if (!isValid)
            {
                // The localized message is formatted with the rejected page text.
                GaldeTix.Show(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), RelatedPage),
                    LocalizersRegistry.Localize("InserPagesDialog_Title"));

                IsPageInvalid = !isValid;
            }

            return isValid;
        }

        /// <summary>
        /// An empty document is always valid. With logical pages, the label is valid when
        /// GetPageNumber does not throw. Otherwise the text must parse as an integer from 1 to
        /// the page count.
        /// </summary>
        private bool ValidatePage()
        {
            bool isValid = true;
            if (IsDocumentEmpty)
            {
                return isValid;
            }

            // Any exception, for example from GetPageNumber on an unknown label, marks the page
            // invalid.
            try
            {
                if (UseLogicalPages)
                {
                    _model.Document.Pages.GetPageNumber(RelatedPage);
                }
                else
                {
                    int page;
                    // The range is inclusive: with 12 pages, "1" to "12" pass, while "0", "13" or
                    // non-numeric text fail.
                    if (!int.TryParse(RelatedPage, out page) || page < 1 || _model.Document.Pages.Count < page)
                    {
                        isValid = false;
                    }
                }
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Returns the zero-based index where new pages go. With related page "5" in physical
        /// numbering: Before gives 4, After gives 5. AsFirst always gives 0, and AsLast gives the
        /// page count. An empty document gives 0 for Before and After.
        /// </summary>
        public int GetNewPagesPosition()
        {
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
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Not suported value:{0}", PagePosition));
            }
        }

        private void Cancel()
        {
            OperationFinished = false;
        }

        /// <summary>
        /// Only AsFirst and AsLast rewrite RelatedPage, to the first page or the last page (count
        /// minus 1). Before and After keep whatever the user entered.
        /// </summary>
        private void SetRelatedPageIfNeeded()
        {
            if (IsFirstOrLastPage)
            {
                int page = PagePosition == PagePositions.AsFirst ? 0 : _model.Document.Pages.Count - 1;
                RelatedPage = UseLogicalPages ? _model.Document.Pages.PageLabel(page) : (page + 1).ToString();
            }
        }
    }
}
