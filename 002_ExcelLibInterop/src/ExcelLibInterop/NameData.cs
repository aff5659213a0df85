namespace ExcelLibInterop
{
  /// <summary>
  /// A defined name of the workbook, as the engine hands it out and takes it back: the name, what it refers to (a
  /// formula such as =Sheet1!$A$1:$B$4), its comment and its scope (the sheet's index, or -1 for the workbook); a
  /// table's name is one too.
  /// </summary>
  public class NameData
  {
    public string Name { get; set; }

    public bool IsTableName { get; set; }

    public string RefersTo { get; set; }

    public string Comment { get; set; }

    public int Scope { get; set; } = -1;
  }
}
