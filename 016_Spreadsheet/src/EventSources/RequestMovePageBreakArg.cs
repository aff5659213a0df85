/*
 * Data for a page-break drag: its orientation, the starting mouse point and cell, and minimum and
 * maximum bounds for both row/column index and position.
 */
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.Utils;

namespace Spreadsheet.EventSources
{
    public class RequestMovePageBreakArg
    {
        public System.Windows.Point startMousePoint;
        public bool IsVertical { get; set; }
        public CellAddress startCell { get; set; }
        public int MinRC { get; set; }
        public int MaxRC { get; set; }
        public int StartPos { get; set; }
        public int MinPos { get; set; }
        public int MaxPos { get; set; }
    }
}
