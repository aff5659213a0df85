/*
 * Names one row or column that a sort level can use as its key. The heading text comes from
 * ExcelLib and is read only on first use.
 */
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Sort
{
    internal class SortItem
    {
        private bool _hasHeaders;
        private string _text = null;
        private CellAddress _cellAddress;

        /// <summary>
        /// Item.SortItems uses this value as a position in the list when it keeps the selection on
        /// a replaced list.
        /// </summary>
        internal int Index { get; set; }

        internal bool IsByRows { get; set; }

        /// <summary>
        /// Item.UpdateColorItems reads its Row or Col, as IsByRows decides, to fetch the colors for
        /// this line.
        /// </summary>
        internal CellAddress CellAddress => _cellAddress;

        public SortItem(int index, bool isByRows, bool hasHeaders, CellAddress cellAddress)
        {
            Index = index;
            IsByRows = isByRows;
            _hasHeaders = hasHeaders;
            _cellAddress = cellAddress;
        }
        #region Properties

        public string DisplayText
        {
            get
            {
                // The heading is cached after the first read, so later changes to Index or
                // IsByRows do not change the displayed text.
                return _text ?? (_text = ExcelLib.GetSortHeading(Index, _hasHeaders, IsByRows));
            }
        }

        #endregion
    }
}
