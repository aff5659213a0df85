namespace ExcelLibInterop
{
  /// <summary>
  /// What a drop of dragged cells does (move, copy, copy values or formats, …). The values are the engine's and
  /// reach the suite only as the numbers that the drop menu's commands carry as their parameters.
  /// </summary>
  public enum DropSelectionType
  {
  }
}
