namespace ExcelLibInterop
{
  /// <summary>
  /// The function that summarizes a pivot table's value field or a subtotal, as the engine takes it.
  /// </summary>
  public enum SubtotalType
  {
    xlSum,
    xlCount,
    xlAverage,
    xlMax,
    xlMin,
    xlProduct,
    xlCountNums
  }
}
