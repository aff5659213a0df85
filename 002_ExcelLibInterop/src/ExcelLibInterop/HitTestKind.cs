namespace ExcelLibInterop
{
  /// <summary>
  /// What lies under a point of the sheet view, as the engine's hit test reports it: a cell, a header or its sizing
  /// edge, a button, a page break, a print-area edge or corner, a hyperlink, a comment, or a drawing object.
  /// </summary>
  public enum HitTestKind
  {
    htNone,
    htCell,
    htColHeader,
    htRowHeader,
    htColSizing,
    htRowSizing,
    htButtonSelectAll,
    htButtonColHeaders,
    htButtonRowHeaders,
    htButtonFormula,
    htButtonFormulaList,
    htButtonFormulaLastUsed,
    htLeftScroll,
    htRightScroll,
    htTableCombobox,
    htComment,
    htHyperLink,
    htShapeHyperLink,
    htLockedShapeHyperLink,
    htPictureHyperLink,
    htShapeMove,
    htShapeMoveRotationPoint,
    htShapeEditText,
    htHPageBreakTop,
    htHPageBreakBottom,
    htVPageBreakLeft,
    htVPageBreakRight,
    htPrintAreaLeft,
    htPrintAreaTop,
    htPrintAreaLeftTop,
    htPrintAreaRightTop,
    htPrintAreaLeftBottom,
    htPrintAreaRightBottom,
    htkChart,
    htkDrawing,
    htkShapeText,
    htkCommentShape,
    htkNoteShape,
    htkPivotField,
    htkPivotToggle,
    heExcelDrawingShape,
    heExcelDrawingPicture,
    heExcelDrawingControl
  }
}
