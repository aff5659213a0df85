namespace ExcelLibInterop
{
  /// <summary>
  /// A selection on a sheet, as the engine reports it; Active is its active cell.
  /// </summary>
  public class TableSelection
  {
    public CellAddress Active { get; set; } = new CellAddress();
  }
}
