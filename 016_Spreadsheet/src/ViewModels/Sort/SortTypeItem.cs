/*
 * Pairs the text of a sort type option with the SortType value that Item checks when it rebuilds
 * its order and color lists.
 */
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Sort
{
    internal class SortTypeItem
    {
        internal SortTypeItem(string stringId, SortType sortType)
        {
            DisplayText = stringId;
            SortType = sortType;
        }

        #region Properties
        public string DisplayText { get; set; }

        internal SortType SortType { get; set; }
        #endregion Properties

    }
}
