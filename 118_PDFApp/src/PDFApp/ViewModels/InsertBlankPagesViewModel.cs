/*
 * Inserts a user-chosen number of blank pages into the open document. Ok checks the count (1 to
 * 10) and the target page inherited from InsertPagesViewModel. It then inserts the pages at the
 * computed position, sized like the current page, and marks the operation finished.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MiraLor;
using OfficeSuite.Localization;
using PDF;
using PDFCommon;
using PDFCommon.ViewModels;

namespace PDFApp.ViewModels
{
    public class InsertBlankPagesViewModel : InsertPagesViewModel
    {
        /// <summary>
        /// Starts at 1 (set in the constructor) and is not range-checked until Ok.
        /// </summary>
        private int _pageCount;
        private bool _isPageCountInvalid;

        /// <exception cref="ArgumentNullException">PdfDocumentViewModel is null</exception>
        public InsertBlankPagesViewModel(PdfDocumentViewModel model)
            : base(model)
        {
            _pageCount = 1;
        }

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                NotifyPropertyChanged("PageCount");
            }
        }

        public bool IsPageCountInvalid
        {
            get
            {
                return _isPageCountInvalid;
            }
            private set
            {
                _isPageCountInvalid = value;
                NotifyPropertyChanged("IsPageCountInvalid");
            }
        }

        protected override void Ok()
        {
            // The flag is cleared first so that an error from an earlier attempt does not remain
            // after a valid retry.
            IsPageCountInvalid = false;
            // The bounds are inclusive: 0 or 11 shows the error and skips base.Ok, so
            // OperationFinished is not set.
            if (PageCount < 1 || PageCount > 10)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("PageCountErrorMessage"),
                    LocalizersRegistry.Localize("InserPagesDialog_Title"));
                IsPageCountInvalid = true;
            }
            else
            {
                // IsPageValid shows its own message and sets IsPageInvalid on failure.
                if (!IsPageValid())
                {
                    return;
                }

                Rect cropBox = CropBox();
                int insertPosition = GetNewPagesPosition();
                // This flag is false only when the pages go in as the first pages; it is then
                // passed on to Document.InsertPages.
                bool extendEndingPagesRange = true;
                if (PagePosition == PDFCommon.ViewModels.PagePositions.AsFirst)
                {
                    extendEndingPagesRange = false;
                }

                InsertPages(cropBox, insertPosition, PageCount, extendEndingPagesRange);
                base.Ok();
            }
        }

        /// <summary>
        /// Uses the crop box of the current page so the new pages match it. Only an empty document
        /// falls back to a fixed 700 by 400 box.
        /// </summary>
        private Rect CropBox()
        {
            var cropBox = new Rect(0, 0, 700, 400);
            if (_model.Document.Pages.Count > 0)
            {
                cropBox = _model.Document.Pages[_model.CurrentPage].CropBox;
            }

            return cropBox;
        }

        private void InsertPages(Rect box, int pageIndex, int count, bool extendEndingPagesRange)
        {
            try
            {
                _model.Document.Document.InsertPages(pageIndex, count, box, extendEndingPagesRange);
            }
            catch (Exception exception)
            {
                // Failures are reported through PDFApplication.HandleError and are not rethrown, so Ok still
                // calls base.Ok afterwards.
                PDFApplication.HandleError(exception, true);
            }
        }
    }
}
