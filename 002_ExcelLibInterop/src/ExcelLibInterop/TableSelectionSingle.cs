namespace ExcelLibInterop
{
  /// <summary>
  /// A selection of a single range on a sheet, as the engine reports it.
  /// </summary>
  public class TableSelectionSingle : TableSelection
  {
  }
}
