namespace ExcelLibInterop
{
  /// <summary>
  /// The line style of a cell border, as the engine hands it out and takes it back (Empty: no style set).
  /// </summary>
  public enum EBorderStyle
  {
    Empty,
    XlLineStyleNone,
    XlContinuous,
    XlDash,
    XlDashDot,
    XlDashDotDot,
    XlDot,
    XlDouble,
    XlSlantDashDot
  }
}
