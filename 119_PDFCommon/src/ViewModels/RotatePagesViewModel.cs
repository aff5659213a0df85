/*
 * Backs a rotate-pages dialog in which the user picks the pages (all, the current selection, or a
 * typed custom range) and a rotation direction. OK turns that choice into zero-based PageRanges
 * and sets the dialog result to true, while Cancel just closes the window. For a custom range the
 * text is parsed, checked and converted, and an error box keeps the dialog open on bad input.
 * After the dialog closes, callers read Direction and PageRanges, or use GetFirstRotatedPage and
 * IsInPageRanges, which both walk PageRanges.
 */
using QuareFen.Wpf.Dialogs;
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Localization;
using PDF.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    public class RotatePagesViewModel : ViewModelBase
    {
        #region Propraties
        public int PagesCount
        {
            get;
            private set;
        }

        public IEnumerable<PageRange> PageRanges
        {
            get;
            private set;
        }
        #endregion
        #region Local Fields
        //the range
        private Ranges _range;
        //the direction
        private RotationDirections _direction;
        //the custom range
        private string _customRange;

        //Is valid
        private bool _isCustomRangeInvalid;

        //Ok command
        DelegateCommand _okCommand;

        //Cancel command
        DelegateCommand _cancelCommand;
        #endregion
        #region Constructors
        public RotatePagesViewModel(int pagesCount, IEnumerable<PageRange> ranges)
        {
            PagesCount = pagesCount;
            // A null argument becomes an empty list so later loops over PageRanges need no null
            // check. With the Selection choice that means no pages are rotated.
            PageRanges = ranges ?? new List<PageRange>();

            Range = Ranges.Selection;
            Direction = RotationDirections.Clockwise;
            CutomRange = string.Empty;
        }

        #endregion

        #region Methods

        public IEnumerable<RotationDirections> Directions => new[]
        {
            RotationDirections.Clockwise,
            RotationDirections.CounterClockwise,
            RotationDirections.Degrees180
        };

        #endregion

        #region Properties
        //get set the direction
        public RotationDirections Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                NotifyPropertyChanged(nameof(Direction));
            }
        }
        //get set the range
        public Ranges Range
        {
            get
            {
                return _range;
            }
            set
            {
                _range = value;
                NotifyPropertyChanged(nameof(Range));
                // IsCustomRange is computed from Range, so its change must be raised here as well,
                // or views bound to it would not update.
                NotifyPropertyChanged(nameof(IsCustomRange));

            }
        }
        public bool IsCustomRange
        {
            get
            {
                return Range == Ranges.Custom;
            }
        }

        public bool IsCustomRangeInvalid
        {
            get
            {
                return this._isCustomRangeInvalid;
            }
            set
            {
                this._isCustomRangeInvalid = value;
                NotifyPropertyChanged(nameof(IsCustomRangeInvalid));
            }
        }


        //get set the custom range
        public string CutomRange
        {
            get
            {
                return _customRange;
            }
            set
            {
                _customRange = value;
                NotifyPropertyChanged(nameof(CutomRange));
            }
        }


        public ICommand OkCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                return _okCommand ?? (_okCommand = new DelegateCommand(Ok));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel));
            }
        }
        #endregion

        #region Command Methods
        //the ok
        private void Ok(object dialog)
        {
            // Clears the error flag left by an earlier failed OK before validating again.
            IsCustomRangeInvalid = false;
            string errorMessage;
            List<PageRange> ranges;
            bool isValid;
            switch (Range)
            {
                case Ranges.All:
                    // "All" becomes one zero-based range covering every page, e.g. 0..9 for a
                    // 10-page file.
                    PageRanges = new List<PageRange> { new PageRange(0, PagesCount - 1) };
                    break;
                //nothing to validate
                case Ranges.Selection:
                    // PageRanges keeps the ranges passed to the constructor.
                    break;
                //validate the custom ranges
                case Ranges.Custom:
                    isValid = ValidateCustomRange(out ranges, out errorMessage);
                    if (!isValid)
                    {
                        ShowErrorMessage(errorMessage);

                        // Setting the flag lets the view mark the input, and returning leaves the
                        // dialog open without a result.
                        IsCustomRangeInvalid = !isValid;

                        return;
                    }

                    var newRanges = new List<PageRange>();
                    foreach (var range in ranges)
                    {
                        // Parsed ranges are one-based and may be written backwards, so min/max
                        // puts them in order and -1 makes them zero-based: "5-2" becomes 1..4.
                        int pageFrom = Math.Min(range.PageFrom, range.PageTo) - 1;
                        int pageTo = Math.Max(range.PageFrom, range.PageTo) - 1;
                        // An end past the document is cut to the last page, so "3-99" in a 10-page
                        // file becomes 2..9. A range that starts past the document is skipped.
                        if (pageFrom >= PagesCount)
                            continue;
                        if (pageTo >= PagesCount)
                            pageTo = PagesCount - 1;
                        newRanges.Add(new PageRange(pageFrom, pageTo));
                    }

                    // This can be empty if every range starts past the document, and the dialog
                    // still closes with true.
                    PageRanges = newRanges;
                        
                    break;
                default:
                    // Any other enum value is rejected with an exception.
                    throw new ArgumentException(string.Format("Not suported value:{0}", Range));

            }

            //all seems fine, close with true
            (dialog as DialogWindow).DialogResult = true;
        }

        //the cancel method
        private void Cancel(object dialog)
        {
            (dialog as DialogWindow).Close();
        }

        /// <summary>
        /// Runs three checks, each only if the previous one passed. Blank or whitespace-only text
        /// gives the empty-range message. A parser exception gives the invalid-range message. A
        /// parse that yields no ranges gives the same invalid-range message. If the text is blank,
        /// ranges stays null.
        /// </summary>
        private bool ValidateCustomRange(out List<PageRange> ranges, out string errorMessage)
        {
            bool result = true;
            errorMessage = string.Empty;
            ranges = null;

            //check is empty
            if (string.IsNullOrEmpty(CutomRange.Trim()))
            {
                result = false;

                errorMessage = LocalizersRegistry.Localize("DeletePages_EmptyCustomRange");
            }
            //parse the range alone
            if (result)
            {
                try
                {
                    // Any exception from the parser is caught below and reported as an invalid
                    // range rather than propagated.
                    ranges = CustomRangeParser.ParseCustomRange(CutomRange, PDFCommon.Utils.PdfPageNumberParser.ParsePageNumber, false);
                }
                catch
                {
                    result = false;
                    errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
                }
            }
            // Checking result first means ranges is never read while still null.
            if (result && ranges.Count == 0)
            {
                result = false;
                errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
            }

            return result;
        }

        private void ShowErrorMessage(string message)
        {
            GaldeTix.Show(message, LocalizersRegistry.Localize("RotatePagesDialog_Title"));
        }
        #endregion

        /// <summary>
        /// Takes the smallest index across both ends of every range, starting from PagesCount, so
        /// an empty PageRanges returns PagesCount. For ranges 4..6 and 2..1 the result is 1.
        /// </summary>
        public int GetFirstRotatedPage()
        {
            int minPage = PagesCount;

            foreach (PageRange range in PageRanges)
            {
                minPage = Math.Min(range.PageFrom, minPage);
                minPage = Math.Min(range.PageTo, minPage);
            }

            return minPage;
        }

        /// <summary>
        /// Each range is tested inclusively in either orientation, so page 3 is found in a range
        /// stored as (5, 2). Indices use the same zero-based numbering as PageRanges.
        /// </summary>
        public bool IsInPageRanges(int page)
        {
            foreach (PageRange range in PageRanges)
            {
                if (page >= Math.Min(range.PageFrom, range.PageTo) &&
                    page <= Math.Max(range.PageFrom, range.PageTo))
                    return true;
            }

            return false;
        }
    }
}
