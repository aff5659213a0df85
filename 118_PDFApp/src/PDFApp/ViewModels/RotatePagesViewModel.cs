/*
 * Dialog view-model that rotates PDF pages in a chosen direction over the caller's selection, the
 * whole document, or a typed custom range. OkCommand turns the chosen range into zero-based page
 * ranges, validates custom text through ValidateCustomRange, calls RotatePages on the document and
 * closes the dialog with a true result. A failed validation instead shows an error, sets
 * IsCustomRangeInvalid and keeps the dialog open. CancelCommand closes the window without
 * rotating.
 */
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Localization;
using PDFApp.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFApp.ViewModels
{
    public class RotatePagesViewModel : ViewModelBase
    {
        private PdfDocumentViewModel _model;
        /// <summary>
        /// Selection ranges supplied by the caller; a null argument becomes an empty list so the
        /// Selection case never passes null on.
        /// </summary>
        private List<PageRange> _ranges;
        private Ranges _range;
        private RotationDirections _direction;
        private string _customRange;
        private bool _isCustomRangeInvalid;

        private Telerik.Windows.Controls.DelegateCommand _okCommand;
        private Telerik.Windows.Controls.DelegateCommand _cancelCommand;

        public RotatePagesViewModel(PdfDocumentViewModel model, List<PageRange> ranges)
        {
            if (null == model)
            {
                throw new ArgumentNullException("PdfDocumentViewModel is null");
            }

            this._model = model;
            this._ranges = ranges ?? new List<PageRange>();
            this.Range = Ranges.Selection;
            this.Direction = RotationDirections.Clockwise;
            this.CutomRange = string.Empty;
        }

        public IEnumerable<RotationDirections> Directions
        {
            get
            {
                // A new array is returned on each read, listing the three directions in display
                // order.
                return new[]
                {
                    RotationDirections.Clockwise,
                    RotationDirections.CounterClockwise,
                    RotationDirections.Degrees180
                };
            }
        }

        public RotationDirections Direction
        {
            get { return this._direction; }
            set
            {
                this._direction = value;
                this.NotifyPropertyChanged("Direction");
            }
        }

        public Ranges Range
        {
            get { return this._range; }
            set
            {
                this._range = value;
                this.NotifyPropertyChanged("Range");
                // IsCustomRange is derived from Range, so it is notified here as well.
                this.NotifyPropertyChanged("IsCustomRange");
            }
        }

        public bool IsCustomRange { get { return (this.Range == Ranges.Custom); } }

        public bool IsCustomRangeInvalid
        {
            get { return this._isCustomRangeInvalid; }
            set
            {
                this._isCustomRangeInvalid = value;
                this.NotifyPropertyChanged("IsCustomRangeInvalid");
            }
        }

        public string CutomRange
        {
            get { return this._customRange; }
            set
            {
                this._customRange = value;
                this.NotifyPropertyChanged("CutomRange");
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return this._okCommand ?? (this._okCommand = new Telerik.Windows.Controls.DelegateCommand(this.Ok));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new Telerik.Windows.Controls.DelegateCommand(this.Cancel));
            }
        }

        private void Ok(object obj)
        {
            // Clears the error flag from a previous attempt before validating again.
            this.IsCustomRangeInvalid = false;
            List<PageRange> ranges;
            switch (this.Range)
            {
                case Ranges.Selection:
                    ranges = this._ranges;
                    break;
                case Ranges.All:
                    // The whole document as one zero-based range, e.g. 10 pages gives 0..9.
                    ranges = new List<PageRange> { new PageRange(0, this._model.Document.Pages.Count - 1) };
                    break;
                case Ranges.Custom:

                    string customRangeErrorMessage;
                    List<PageRange> parsedRanges;
                    bool validCustomRange = this.ValidateCustomRange(out parsedRanges, out customRangeErrorMessage);
                    if (!validCustomRange)
                    {
                        this.ShowErrorMessage(customRangeErrorMessage);
                        // Flags the input as invalid and returns with nothing rotated and the
                        // dialog still open.
                        this.IsCustomRangeInvalid = !validCustomRange;
                        return;
                    }

                    ranges = new List<PageRange>();
                    foreach (var parsedRange in parsedRanges)
                    {
                        // Custom input is one-based and may be reversed: "7-3" becomes indices
                        // 2..6. An end past the document is cut to the last page.
                        int startPageIndex = Math.Min(parsedRange.PageFrom, parsedRange.PageTo) - 1;
                        int endPageIndex = Math.Min(Math.Max(parsedRange.PageFrom, parsedRange.PageTo), this._model.Document.Pages.Count) - 1;

                        // A range that covers every page replaces all earlier ranges
                        // with the whole document, and any later ranges are ignored.
                        if (startPageIndex <= 0 && endPageIndex >= this._model.Document.Pages.Count - 1)
                        {
                            ranges.Clear();
                            ranges.Add(new PageRange(0, this._model.Document.Pages.Count - 1));
                            break;
                        }
                        ranges.Add(new PageRange(startPageIndex, endPageIndex));
                    }
                    break;
                default:
                    throw new ArgumentException(string.Format("Not suported value:{0}", this.Range));
            }

            // The direction enum's integer value is passed as the rotation argument; the command
            // parameter is expected to be the dialog window, whose DialogResult is then set to
            // true.
            this._model.Document.Pages.RotatePages(ranges, (int)this.Direction);
            (obj as WindowBase).DialogResult = true;
        }

        private void Cancel(object obj)
        {
            (obj as Window).Close();
        }

        /// <summary>
        /// Checks stop at the first failure, so the message matches it: empty or whitespace text,
        /// then a parser exception, then a parse yielding no ranges; ranges stays null whenever the
        /// first two checks fail.
        /// </summary>
        private bool ValidateCustomRange(out List<PageRange> ranges, out string errorMessage)
        {
            var validCustomRange = true;
            errorMessage = string.Empty;
            ranges = null;
            if (string.IsNullOrEmpty(this.CutomRange.Trim()))
            {
                validCustomRange = false;
                errorMessage = LocalizersRegistry.Localize("DeletePages_EmptyCustomRange");
            }
            if (validCustomRange)
            {
                try
                {
                    // Each page number in the text is converted with
                    // PdfPageNumberParser.ParsePageNumber.
                    ranges = CustomRangeParser.ParseCustomRange(this.CutomRange, PdfPageNumberParser.ParsePageNumber, false);
                }
                catch
                {
                    validCustomRange = false;
                    errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
                }
            }
            if (validCustomRange && ranges.Count == 0)
            {
                validCustomRange = false;
                errorMessage = LocalizersRegistry.Localize("InvalidPageRangeMessage");
            }

            return validCustomRange;
        }

        private void ShowErrorMessage(string message)
        {
            GaldeTix.Show(message, LocalizersRegistry.Localize("RotatePagesDialog_Title"));
        }
    }
}
