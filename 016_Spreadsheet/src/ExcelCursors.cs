using System.Windows.Input;

namespace Spreadsheet
{
    /// <summary>
    /// The sheet's mouse cursors: the grid's cross, the header selection arrows, the row and column resize, link, move,
    /// format painter, shape insert and sheet tab drag cursors. Their own cursor images are in no part, so each is the
    /// system cursor that shows the same action.
    /// </summary>
    public static class ExcelCursors
    {
        public static Cursor MainCursor => Cursors.Cross;

        public static Cursor RowResizeCursor => Cursors.SizeNS;

        public static Cursor ColumnResizeCursor => Cursors.SizeWE;

        public static Cursor LinkCursor => Cursors.Hand;

        public static Cursor MoveSelectionCursor => Cursors.SizeAll;

        public static Cursor ColumnHeaderCursor => Cursors.ScrollS;

        public static Cursor RowHeaderCursor => Cursors.ScrollE;

        public static Cursor RowRTLHeaderCursor => Cursors.ScrollW;

        public static Cursor ArrowSelectDown => Cursors.ScrollS;

        public static Cursor ArrowSelectRight => Cursors.ScrollE;

        public static Cursor ArrowSelectLeft => Cursors.ScrollW;

        public static Cursor ArrowSelectRightBottom => Cursors.ScrollSE;

        public static Cursor ArrowSelectLeftBottom => Cursors.ScrollSW;

        public static Cursor FormatPainterCursor => Cursors.Pen;

        public static Cursor InsertShapeCursor => Cursors.Cross;

        public static Cursor InsertShapeDragCursor => Cursors.Cross;

        public static Cursor DragSheetCursor => Cursors.ScrollWE;
    }
}
