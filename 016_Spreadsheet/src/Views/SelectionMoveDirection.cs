namespace Spreadsheet.Views
{
    /// <summary>
    /// Where a navigation command moves the selection or the active cell of the sheet view (ExcelView.MoveSelection,
    /// MoveActiveCell): by a cell, a page, to an edge of the data or of the sheet, to a whole row, column or sheet, or
    /// on to the next or previous cell of the selection (the Navigate values, also in the Enter key's direction).
    /// </summary>
    public enum SelectionMoveDirection
    {
        up,
        down,
        left,
        right,
        pageUp,
        pageDown,
        pageLeft,
        pageRight,
        startOfRow,
        startOfSheet,
        endOfSheet,
        topEdgeOfData,
        bottomEdgeOfData,
        leftEdgeOfData,
        rightEdfeOfData,
        entireRow,
        entireColumn,
        entireSheet,
        NavigateForward,
        NavigateBackward,
        NavigateForwardInEnterDirection,
        NavigateBackwardInEnterDirection
    }
}
