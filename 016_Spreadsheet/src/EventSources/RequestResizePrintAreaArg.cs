/*
 * Data for a print-area resize drag: the starting mouse point, cell and point, the minimum and
 * maximum cells and points, and the hit-test kind.
 */
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.Utils;

namespace Spreadsheet.EventSources
{
    public class RequestResizePrintAreaArg
    {
        /// <summary>
        /// Both imported namespaces define Point, so each use here is fully qualified.
        /// </summary>
        public System.Windows.Point startMousePoint;
        public CellAddress startCell { get; set; }
        public CellAddress minCell { get; set; }
        public CellAddress maxCell { get; set; }
        public ExcelLibInterop.Point StartPoint { get; set; }
        public ExcelLibInterop.Point MinPoint { get; set; }
        public ExcelLibInterop.Point MaxPoint { get; set; }
        public HitTestKind HitKind { get; set; }
    }
}
