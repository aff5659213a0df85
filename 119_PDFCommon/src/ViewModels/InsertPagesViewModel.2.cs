/*
 * Backs the insert-pages dialog. It holds where new pages go, as one of four positions plus a
 * related page, and GetNewPagesPosition turns that choice into a zero-based insertion index. The
 * related page is written either as a 1-based physical number or as a logical page label,
 * depending on the stored setting. Choosing AsFirst or AsLast rewrites RelatedPage to the first or
 * last page. OkCommand and CancelCommand only set OperationFinished to true or false, and a
 * derived class may override Ok to check IsPageValid first. An empty document is treated as page 0
 * throughout.
 */
namespace PDFCommon.ViewModels
{
    using MiraLor;
    using MiraLor.Cloud;
    using OfficeSuite.Localization;
    using PDFCommon.Utils;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    public class InsertPagesViewModel : OperationViewModel
    {
        protected PdfDocumentViewModel _model;
        private PagePositions _pagePosition;
        private string _relatedPage;

        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;

        private bool _isPageInvalid;

        /// <summary>
        /// Stays null until OK sets it to true or Cancel sets it to false.
        /// </summary>
        private bool? _operationFinished;

        public InsertPagesViewModel(PdfDocumentViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("PdfDocumentViewModel is null");
            }

            _model = model;
            _pagePosition = PagePositions.After;
            UseLogicalPages = SettingsHelper.UseLogicalPageNumbers;
            // The related page starts at the current page, which is zero-based here: with
            // CurrentPage 4 the physical form is "5", and the logical form is that page's label.
            _relatedPage = UseLogicalPages ? PdfPageNumberParser.GetLogicalPageNumber(_model.CurrentPage) : $"{_model.CurrentPage + 1}";
            // With no pages there is nothing to point at, so "0" is used, and RelatedPageIndex and
            // ValidatePage both return early on an empty document.
            _relatedPage = IsDocumentEmpty ? "0" : _relatedPage;
        }

        public IEnumerable<PagePositions> PagesPositions
        {
            get
            {
                return new PagePositions[]
                {
                    PagePositions.Before,
                    PagePositions.After,
                    PagePositions.AsFirst,
                    PagePositions.AsLast,
                };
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
                // The position is stored before SetRelatedPageIfNeeded runs, because that method
                // reads PagePosition. RelatedPage is raised because it may have just been
                // rewritten.
                _pagePosition = value;
                SetRelatedPageIfNeeded();
                NotifyPropertyChanged(nameof(PagePosition));
                NotifyPropertyChanged(nameof(IsFirstOrLastPage));
                NotifyPropertyChanged(nameof(RelatedPage));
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
                NotifyPropertyChanged(nameof(OperationFinished));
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
                NotifyPropertyChanged(nameof(IsPageInvalid));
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
                NotifyPropertyChanged(nameof(RelatedPage));
            }
        }

        /// <summary>
        /// Physical numbers lose one ("5" gives 4), and logical labels are resolved by the
        /// document's page collection. int.Parse throws on text that is not a number, so the page
        /// should pass IsPageValid before this is read.
        /// </summary>
        public int RelatedPageIndex
        {
            get
            {
                if (IsDocumentEmpty)
                {
                    return 0;
                }

                if (!UseLogicalPages)
                {
                    return int.Parse(RelatedPage) - 1;
                }

                return _model.Document.Pages.GetPageNumber(RelatedPage);
            }
        }

        public string PhysicalPages
        {
            get
            {
                // Shows the current page out of the page count with the localized word, for
                // example "(5 of 12)", and an empty document shows 0.
                return $"({(IsDocumentEmpty ? 0 : _model.CurrentPage + 1)} {LocalizersRegistry.Localize("InserPagesDialog_Of")} {_model.Document.Pages.Count})";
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
            get
            {
                return _model.Document.Pages.Count == 0;
            }
        }

        /// <summary>
        /// This version closes without any check, and an override can call IsPageValid and return
        /// early.
        /// </summary>
        protected virtual void Ok()
        {
            OperationFinished = true;
        }

        /// <summary>
        /// Clears the flag first so an earlier failure does not linger. On failure it shows the
        /// localized invalid-page message with the entered text and sets IsPageInvalid to true.
        /// </summary>
        protected bool IsPageValid()
        {
            IsPageInvalid = false;

            var status = ValidatePage();
            if (!status)
            {
                GaldeTix.Show(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), RelatedPage), LocalizersRegistry.Localize("InserPagesDialog_Title"));
                IsPageInvalid = !status;
            }

            return status;
        }

        /// <summary>
        /// An empty document accepts any text. A logical label is valid when GetPageNumber does not
        /// throw, and a physical number must parse and lie in 1..Count, so with 12 pages "0", "13"
        /// and "x" all fail.
        /// </summary>
        private bool ValidatePage()
        {
            var status = true;

            if (IsDocumentEmpty)
            {
                return status;
            }

            try
            {
                if (UseLogicalPages)
                {
                    _model.Document.Pages.GetPageNumber(RelatedPage);
                }
                else
                {
                    int actualPage;
                    if (!int.TryParse(RelatedPage, out actualPage) || actualPage < 1 || _model.Document.Pages.Count < actualPage)
                    {
                        status = false;
                    }
                }
            }
            catch
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// AsFirst gives 0 and AsLast gives Count. Before gives the related index and After gives
        /// one past it, so related page "5" with After gives 5. Before and After read
        /// RelatedPageIndex, so RelatedPage must be valid.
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
                    return IsDocumentEmpty ? 0 : (RelatedPageIndex + 1);
                default:
                    throw new ArgumentException($"Not suported value:{PagePosition}");
            }
        }

        private void Cancel()
        {
            OperationFinished = false;
        }

        /// <summary>
        /// Only AsFirst and AsLast move the related page, to index 0 or Count - 1, written in the
        /// dialog's numbering, while Before and After keep what the user entered. On an empty
        /// document AsLast gives -1, which shows as "0" in physical numbering.
        /// </summary>
        private void SetRelatedPageIfNeeded()
        {
            if (IsFirstOrLastPage)
            {
                var newRelatedPageIndex = PagePosition == PagePositions.AsFirst ? 0 : _model.Document.Pages.Count - 1;
                RelatedPage = UseLogicalPages ? PdfPageNumberParser.GetLogicalPageNumber(newRelatedPageIndex) : (newRelatedPageIndex + 1).ToString();
            }
        }
    }
}
