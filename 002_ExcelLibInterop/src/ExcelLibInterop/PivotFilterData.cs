using System.Collections.Generic;

namespace ExcelLibInterop
{
  /// <summary>
  /// One value of a pivot filter's list, as the engine lists it: its text, and whether it is shown.
  /// </summary>
  public class FilterItem
  {
    public bool IsChecked { get; set; }

    public string Title { get; set; }
  }

  /// <summary>
  /// A pivot table's page (report) filter: the table, the filter, and its values.
  /// </summary>
  public class PivotPageFilterData
  {
    public int TableId { get; set; }

    public int FilterId { get; set; }

    public List<FilterItem> FilterData { get; set; }
  }

  /// <summary>
  /// The filter of a pivot table's row or column field: the table, the filter, the field, its values,
  /// and whether a value or label filter is set on it.
  /// </summary>
  public class PivotFieldFilterData
  {
    public int TableId { get; set; }

    public int FilterId { get; set; }

    public int FieldId { get; set; }

    public List<FilterItem> FilterData { get; set; }

    public bool HasValueFilter { get; set; }

    public bool HasLabelFilter { get; set; }
  }
}
