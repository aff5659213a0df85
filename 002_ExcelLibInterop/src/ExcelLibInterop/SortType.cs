namespace ExcelLibInterop
{
  /// <summary>
  /// What a sort level sorts on: the cells' values, their fill or font colour, or a custom list.
  /// </summary>
  public enum SortType
  {
    NormalText,
    CellColorSort,
    FontColorSort,
    CustomList
  }
}
