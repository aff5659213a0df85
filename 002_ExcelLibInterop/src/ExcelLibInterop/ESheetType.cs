namespace ExcelLibInterop
{
  /// <summary>
  /// The kind of a workbook's sheet, as the engine reports it (ExcelLib.GetActiveSheetType): its 0 is a plain worksheet;
  /// a drawing sheet holds only drawing objects.
  /// </summary>
  public enum ESheetType
  {
    stWorksheet,
    stDrawing
  }
}
