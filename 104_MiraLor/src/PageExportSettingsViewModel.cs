using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MiraLor.Utils;

namespace MiraLor
{
    /// <summary>
    /// The page choice shared by printing and exporting: all pages, the current page, the selection
    /// or a typed range such as "1-3, 5", with the range's parsing and validation. A change of
    /// either choice is notified and marks the print settings as changed.
    /// </summary>
    public abstract class PageExportSettingsViewModel : ViewModelBase
    {
        private PrintWhatEnum printWhat = PrintWhatEnum.AllPages;
        private string printCustomPages = string.Empty;

        /// <summary>
        /// Set when the user changes a print setting; reported with the print and cleared after it.
        /// </summary>
        protected bool printSettingsChanged;

        public PrintWhatEnum PrintWhat
        {
            get { return printWhat; }
            set
            {
                if (SetProperty(ref printWhat, value))
                    printSettingsChanged = true;
            }
        }

        public string PrintCustomPages
        {
            get { return printCustomPages; }
            set
            {
                if (SetProperty(ref printCustomPages, value))
                    printSettingsChanged = true;
            }
        }

        /// <summary>
        /// False only for a typed range that is empty or can't be read; the other choices are
        /// always valid.
        /// </summary>
        public bool IsPageRangeValid
        {
            get
            {
                if (PrintWhat != PrintWhatEnum.CustomRange)
                    return true;

                try
                {
                    return ParseCustomPages(PrintCustomPages).Count > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The 1-based number of the page the document shows.
        /// </summary>
        protected virtual int CurrentPage => 1;

        protected virtual int GetTotalPagesCount => 0;

        /// <summary>
        /// Turns a page as the user typed it into its number; the base takes it as typed.
        /// </summary>
        protected virtual string ParsePageNumber(string pageInput)
        {
            return pageInput;
        }

        protected virtual List<PageRange> ParseCustomPages(string customPages)
        {
            return CustomRangeParser.ParseCustomRange(customPages, ParsePageNumber, false);
        }

        /// <summary>
        /// The 1-based page ranges of the choice: null for all pages and for the selection (which the
        /// document supplies itself), the current page as a range of one, or the typed ranges.
        /// Throws CustomRangeParsingException for a typed range that can't be read.
        /// </summary>
        public List<PageRange> GetPrintWhatPages()
        {
            switch (PrintWhat)
            {
                case PrintWhatEnum.CurrentPage:
                    return new List<PageRange> { new PageRange(CurrentPage, CurrentPage) };
                case PrintWhatEnum.CustomRange:
                    return ParseCustomPages(PrintCustomPages);
                default:
                    return null;
            }
        }
    }
}
