namespace ExcelLibInterop
{
  /// <summary>
  /// Sort order of a pivot field, handed to the spreadsheet engine in <see cref="PivotSortOptions"/>.
  /// </summary>
  public enum PivotSortType
  {
    SortAscending,
    SortDescending
  }

  /// <summary>
  /// The parts a pivot date field is grouped by, in the order of the file format's groupBy values.
  /// </summary>
  public enum PivotGroupByPart
  {
    Range,
    Seconds,
    Minutes,
    Hours,
    Days,
    Months,
    Quarters,
    Years
  }

  /// <summary>
  /// Kind of a formula that the engine could not import; its values come from the engine, and the
  /// suite names none of them.
  /// </summary>
  public enum EWrongFormulaType
  {
  }
}
