namespace ExcelLibInterop
{
  /// <summary>
  /// A defined name of the workbook, as the engine lists it: its name, and whether it names a table.
  /// </summary>
  public class NameData
  {
    public string Name { get; set; }

    public bool IsTableName { get; set; }
  }
}
