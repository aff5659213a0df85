/*
 * Backs the page labels dialog. The target range is the whole document, the pages selected when it
 * opened, or a custom start and end. Custom pages are typed as logical labels or 1-based numbers,
 * depending on the logical-page-number setting. OK validates the range, then either starts a new
 * label section with the chosen prefix, start number and style or extends the preceding section
 * over it, and sets the dialog's DialogResult. The 0-based _startIndex and _endIndex are shared by
 * the constructor, ChangeRange and Ok, with -1 meaning no range. A custom range leaves them alone
 * until Ok parses the typed text.
 */
using QuareFen.Wpf.Dialogs;
using MiraLor;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using PDF;
using PDFCommon.Settings;
using PDFCommon.Utils;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    public class PageLabelsViewModel : ViewModelBase
    {
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;

        private PdfDocumentViewModel _model;
        private Ranges _range;
        private Sections _section;
        private LabelFormats _labelFormat;
        /// <summary>
        /// The page ranges selected when the dialog opened; null when there were none, which makes
        /// the Selection range fail CheckSelection.
        /// </summary>
        private IEnumerable<PageRange> _selection;
        private string _startPage;
        private string _endPage;
        private string _prefix;
        private int _startNumber;
        private bool _useLogicalPages;
        private bool _isStartPageInvalid;
        private bool _isEndPageInvalid;
        private int _startIndex;
        private int _endIndex;

        public PageLabelsViewModel(PdfDocumentViewModel model, IEnumerable<PageRange> selection, IApplicationSettingsRepository applicationSettingsRepository)
        {
            if (model == null)
                throw new ArgumentNullException("PdfDocumentViewModel is null");

            _model = model;
            _useLogicalPages = SettingsHelper.UseLogicalPageNumbers;

            StartNumber = 1;
            // Range is set before _selection, so its ChangeRange call sees no selection and sets
            // both indices to -1; the else branch below then replaces them.
            Range = Ranges.Selection;
            if (selection == null)
            {
                _startIndex = -1;
                _endIndex = -1;
                StartPage = string.Empty;
                EndPage = string.Empty;
                LabelFormat = LabelFormats.Decimal;
            }
            else
            {
                _selection = selection;
                // PageFrom and PageTo are 1-based: ranges 3-5 and 8-9 give indices 2 and 8,
                // covering everything from the first selected page to the last.
                _startIndex = _selection.First().PageFrom - 1;
                _endIndex = _selection.Last().PageTo - 1;
                StartPage = PageLabel(_startIndex);
                EndPage = PageLabel(_endIndex);
                // Starts from the style of the first selected page; the cast relies on
                // LabelFormats and PageLabelStyle matching by value, as do the casts in Preview
                // and Ok.
                LabelFormat = (LabelFormats)_model.Document.Pages.PageLabelStyle(_selection.First().PageFrom - 1);
            }
        }

        /// <summary>
        /// Page index 0 shows as "1" physically, or as the parser's logical label.
        /// </summary>
        private string PageLabel(int page) => _useLogicalPages ? PdfPageNumberParser.GetLogicalPageNumber(page) : (page + 1).ToString();

        public Ranges Range
        {
            get => _range;
            set
            {
                _range = value;
                // Runs before the notifications so dependent bindings read the updated indices and
                // section.
                ChangeRange();
                NotifyPropertyChanged(nameof(Range));
                NotifyPropertyChanged(nameof(IsCustomRange));
                NotifyPropertyChanged(nameof(CanContinueFromPreviousSection));
            }
        }

        public Sections Section
        {
            get => _section;
            set
            {
                _section = value;
                NotifyPropertyChanged(nameof(Section));
                NotifyPropertyChanged(nameof(IsNewSection));
            }
        }

        public LabelFormats LabelFormat
        {
            get => _labelFormat;
            set
            {
                _labelFormat = value;
                NotifyPropertyChanged(nameof(LabelFormat));
                NotifyPropertyChanged(nameof(Preview));
            }
        }

        public IEnumerable<LabelFormats> LabelsFormats => new LabelFormats[] {LabelFormats.None, LabelFormats.Decimal,
            LabelFormats.LowercaseLetter, LabelFormats.UppercaseLetter, LabelFormats.LowercaseRoman, LabelFormats.UppercaseRoman};

        public bool IsNewSection
        {
            get => Section == Sections.New;
        }

        public bool IsCustomRange
        {
            get => Range == Ranges.Custom;
        }

        public bool CanContinueFromPreviousSection
        {
            get => Range != Ranges.All;
        }

        public bool IsStartPageInvalid
        {
            get => _isStartPageInvalid;
            private set
            {
                _isStartPageInvalid = value;
                NotifyPropertyChanged(nameof(IsStartPageInvalid));
            }
        }

        public bool IsEndPageInvalid
        {
            get => _isEndPageInvalid;
            private set
            {
                _isEndPageInvalid = value;
                NotifyPropertyChanged(nameof(IsEndPageInvalid));
            }
        }

        public string StartPage
        {
            get => _startPage;
            set
            {
                _startPage = value;
                NotifyPropertyChanged(nameof(StartPage));
            }
        }

        public string EndPage
        {
            get => _endPage;
            set
            {
                _endPage = value;
                NotifyPropertyChanged(nameof(EndPage));
            }
        }

        public string Prefix
        {
            get => _prefix;
            set
            {
                _prefix = value;
                NotifyPropertyChanged(nameof(Prefix));
                NotifyPropertyChanged(nameof(Preview));
            }
        }

        public string Preview
        {
            get
            {
                // Samples the first three labels from StartNumber with the current prefix and
                // style; empty when there is neither a style nor a prefix to show.
                return LabelFormat != LabelFormats.None || !string.IsNullOrEmpty(Prefix) ?
                    $"{PDF.Document.GetPageLabel(Prefix, StartNumber, (PageLabelStyle)LabelFormat)}, " +
                    $"{PDF.Document.GetPageLabel(Prefix, StartNumber + 1, (PageLabelStyle)LabelFormat)}, " +
                    $"{PDF.Document.GetPageLabel(Prefix, StartNumber + 2, (PageLabelStyle)LabelFormat)} ..." : string.Empty;
            }
        }

        public int StartNumber
        {
            get => _startNumber;
            set
            {
                _startNumber = value;
                NotifyPropertyChanged(nameof(StartNumber));
                NotifyPropertyChanged(nameof(Preview));
            }
        }

        public string PagesCount
        {
            // Null-conditional, so a missing document or page list reads as 0.
            get => $"{LocalizersRegistry.Localize("InserPagesDialog_Of")} {_model.Document?.Pages?.Count ?? 0}";
        }

        public ICommand OkCommand
        {
            get => _okCommand ?? (_okCommand = new DelegateCommand(Ok));
        }

        public ICommand CancelCommand
        {
            get => _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel));
        }

        private void ChangeRange()
        {
            switch (Range)
            {
                case Ranges.All:
                    // A whole-document range has no preceding section to continue, so it forces a
                    // new section; CanContinueFromPreviousSection is false for it.
                    Section = Sections.New;
                    _startIndex = 0;
                    _endIndex = _model.Document.Pages.Count - 1;
                    break;
                case Ranges.Selection:
                    if (_selection != null)
                    {
                        _startIndex = _selection.First().PageFrom - 1;
                        _endIndex = _selection.Last().PageTo - 1;
                    }
                    else
                    {
                        _startIndex = -1;
                        _endIndex = -1;
                    }
                    break;
                case Ranges.Custom:
                    // Custom ranges keep the indices until Ok converts the typed text.
                    break;
                default:
                    throw new ArgumentException(string.Format("Not suported value:{0}", Range));
            }
        }

        private void Ok(object dialog)
        {
            if (ValidatePages() == false)
            {
                return;
            }

            if (IsCustomRange)
            {
                // Parsed again because ValidatePages discards the indices it computed; the text
                // has passed validation at this point.
                _startIndex = _useLogicalPages ? _model.Document.Pages.GetPageNumber(StartPage) : int.Parse(StartPage) - 1;
                _endIndex = _useLogicalPages ? _model.Document.Pages.GetPageNumber(EndPage) : int.Parse(EndPage) - 1;
            }

            if (Section == Sections.New)
            {
                _model.Document.Pages.SetPageLabelRange(_startIndex, _endIndex, Prefix, StartNumber, (PageLabelStyle)LabelFormat);
            }
            else
            {
                _model.Document.Pages.ExtendPrecedingPageLabelRange(_startIndex, _endIndex);
            }

            (dialog as DialogWindow).DialogResult = true;
        }

        private void Cancel(object dialog)
        {
            var window = (dialog as DialogWindow);
            // Closes the window only when the parameter is a DialogWindow; otherwise nothing
            // happens.
            window?.Close();
        }

        private bool ValidatePages()
        {
            // Each check runs only when the previous ones passed, so at most one error message
            // appears per OK.
            var labelsValid = CheckSelection();

            int startIndex = -1;
            if (labelsValid && Range == Ranges.Custom)
            {
                IsStartPageInvalid = false;
                labelsValid = ValidatePage(StartPage, out startIndex);
                IsStartPageInvalid = !labelsValid;
            }

            int endIndex = -1;
            if (labelsValid && Range == Ranges.Custom)
            {
                IsEndPageInvalid = false;
                labelsValid = ValidatePage(EndPage, out endIndex);
                IsEndPageInvalid = !labelsValid;
            }

            // For Selection and All both locals stay -1 and pass. For a custom range from "7" to
            // "3", the end index 2 is below the start index 6, so the start field is flagged.
            if (labelsValid && endIndex < startIndex)
            {
                IsStartPageInvalid = false;
                labelsValid = false;
                ShowErrorMessage(LocalizersRegistry.Localize("InvalidPageNumberSequenceMessage"));
                IsStartPageInvalid = true;
            }

            return labelsValid;
        }

        private bool ValidatePage(string page, out int index)
        {
            try
            {
                if (_useLogicalPages)
                {
                    // A logical label is valid exactly when GetPageNumber returns without
                    // throwing.
                    index = _model.Document.Pages.GetPageNumber(page);
                    return true;
                }

                // Physical text must parse as an integer; the indexer access then probes that the
                // page exists, relying on it to throw for an out-of-range index.
                int tempIndex = int.Parse(page);
                index = tempIndex - 1;
                _ = _model.Document.Pages[index];
                return true;
            }
            catch
            {
                index = -1;
                ShowErrorMessage(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), page));
            }

            return false;
        }

        private void ShowErrorMessage(string message)
        {
            GaldeTix.Show(message, LocalizersRegistry.Localize("PageLabelsDialog_Title"));
        }

        private bool CheckSelection()
        {
            // Fails only when the Selection range is chosen and the dialog opened without a
            // selection.
            bool result = _selection != null || Range != Ranges.Selection;
            if (!result)
            {
                ShowErrorMessage(LocalizersRegistry.Localize("NoSelectionPagesErrorMessage"));
            }

            return result;
        }
    }
}
