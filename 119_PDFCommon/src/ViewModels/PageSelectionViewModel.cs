/*
 * Backs the page-selection dialog. It starts with the selection passed in and, when the
 * custom-range option is checked, replaces it with ranges parsed from the user's text. The OK
 * command runs the external Validator first, then SetSelection, and sets ModalDialogResult to true
 * only after both succeed. Both validation delegates accept every value here, and subclasses
 * override them to add real checks. Helper methods collect the distinct page numbers in a set of
 * ranges and test whether those pages cover every page of the document.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using MiraLor.Utils;
using MiraLor.MSValidation;
using PDF.Controls;
using PDFCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Contains business logic for "Page Selection" dialog (PageSelectionWindow)
    /// </summary>
    public class PageSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the page count that bounds which page numbers PageRangeCoversAllPages counts.
        /// </summary>
        PagedDocument _document;
        bool _customRangeChecked = false;
        /// <summary>
        /// Stays null until Ok succeeds, and every change raises a notification for bound views.
        /// </summary>
        bool? _modalDialogResult;
        
        /// <summary>
        /// The dialog opens with the given selection chosen and the custom-range option off.
        /// </summary>
        public PageSelectionViewModel(PagedDocument document, IEnumerable<PageRange> selection)
        {
            _document = document;
            Selection = selection;
            SelectionChecked = true;
            CustomRangeChecked = false;
        }

        /// <summary>
        /// Kept as passed in, unless Ok runs while CustomRangeChecked is true; then it is replaced
        /// by the parsed custom ranges.
        /// </summary>
        public IEnumerable<PageRange> Selection { get; set; }

        public bool SelectionChecked { get; set; }

        /// <summary>
        /// Unlike SelectionChecked, this raises change notification, so bound controls update when
        /// it is set from code.
        /// </summary>
        public bool CustomRangeChecked 
        { 
            get
            {
                return _customRangeChecked;
            }
            set
            {
                _customRangeChecked = value;

                NotifyPropertyChanged("CustomRangeChecked");
            } 
        }

        /// <summary>
        /// Parsed only when Ok runs with CustomRangeChecked set.
        /// </summary>
        public string CustomRangeText { get; set; }

        /// <summary>
        /// Must be assigned before Ok runs, because Ok calls Validate on it unconditionally.
        /// </summary>
        public IValidator Validator { get; set; }

        public bool? ModalDialogResult
        {
            get { return _modalDialogResult; }
            set
            {
                _modalDialogResult = value;

                NotifyPropertyChanged("ModalDialogResult");
            }
        }

        public ICommand OkCommand
        {
            // Each read returns a new DelegateCommand that wraps Ok.
            get { return new DelegateCommand(Ok); }
        }
        #region ValidationDelegates
        public ValidationDelegate ValidateCustomRange
        {
            get { return new ValidationDelegate(ValidateCustomRangeFunc); }
        }

        public ValidationDelegate ValidateSelection
        {
            get { return new ValidationDelegate(ValidateSelectionFunc); }
        }

        /// <summary>
        /// The base version accepts any value with an empty message. Subclasses override it to
        /// check the typed range.
        /// </summary>
        protected virtual ValidationResult ValidateCustomRangeFunc(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, string.Empty);
        }

        protected virtual ValidationResult ValidateSelectionFunc(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, string.Empty);
        }
        #endregion

        /// <summary>
        /// Null input gives an empty set, and duplicate pages across overlapping ranges collapse in
        /// the HashSet.
        /// </summary>
        protected IEnumerable<int> GetDistinctPageNumbers(IEnumerable<PageRange> ranges)
        {
            HashSet<int> pageNumbers = new HashSet<int>();
            if (ranges != null)
            {
                ranges.ToList().ForEach(range =>
                {
                    // Swapping the ends lets reversed ranges work; for example, 5-3 yields pages
                    // 3, 4 and 5.
                    var min = Math.Min(range.PageFrom, range.PageTo);
                    var max = Math.Max(range.PageFrom, range.PageTo);

                    for (int i = min; i <= max; i++)
                    {
                        pageNumbers.Add(i);
                    }
                });
            }
            return pageNumbers;
        }

        /// <summary>
        /// Returns whether the ranges cover all of the document's pages
        /// </summary>
        protected bool PageRangeCoversAllPages(IEnumerable<PageRange> ranges)
        {
            // Only distinct pages that lie within the document are counted and compared with the
            // page count. For example, in a 5-page document, 1-3 and 2-5 give 5 distinct pages, so
            // the result is true.
            var distinctPages = GetDistinctPageNumbers(ranges).ToList();
            // Pages outside 1..Pages.Count are ignored. For example, 0-7 in a 5-page document
            // counts only pages 1 to 5.
            int rangesDocPagesCount = distinctPages.Count(p => p >= 1 && p <= _document.Pages.Count);
            distinctPages.Clear();

            return rangesDocPagesCount >= _document.Pages.Count;
        }

        protected List<PageRange> GetNormalizedCustomRanges(string pageRangeText)
        {
            // Throws ArgumentException when the text yields no ranges. Otherwise
            // PdfPageNumberParser normalizes the parsed ranges.
            var parsedRange = CustomRangeParser.ParseCustomRange(pageRangeText, PDFCommon.Utils.PdfPageNumberParser.ParsePageNumber, false);
            if (parsedRange == null || parsedRange.Count == 0)
            {
                throw new System.ArgumentException("Empty page range.");
            }

            return PdfPageNumberParser.GetNormalizedCustomRanges(parsedRange);
        }

        /// <summary>
        /// Virtual, so subclasses can derive Selection from other options.
        /// </summary>
        protected virtual void SetSelection()
        {
            if (CustomRangeChecked)
            {
                Selection = GetNormalizedCustomRanges(CustomRangeText);
            }
        }
        #region Commands actions

        private void Ok(object obj)
        {
            // On failed validation, Selection and ModalDialogResult are left unchanged.
            if (!Validator.Validate())
                return;

            // Runs before the result is set, so anything reacting to ModalDialogResult sees the
            // final Selection. If parsing throws here, the result is never set.
            SetSelection();

            ModalDialogResult = true;
        }
        #endregion
    }
}
