using System.Collections.Generic;

namespace ExcelLibInterop
{
  /// <summary>
  /// One field of a pivot table's source, as the engine lists it: its name, its number format, and
  /// whether its values are numbers or dates.
  /// </summary>
  public class PivotFieldUIData
  {
    public string FieldName { get; set; }

    public NumberFormat NumberFormat { get; set; }

    public bool IsNumericField { get; set; }

    public bool IsDateField { get; set; }
  }

  /// <summary>
  /// A field of a pivot table's values area: the source field's index, how it is summarized, its
  /// number format and its own name.
  /// </summary>
  public class PivotDataFieldUIData
  {
    public uint Index { get; set; }

    public SubtotalType SubtotalKind { get; set; }

    public NumberFormat NumberFormat { get; set; }

    public string CustomName { get; set; }
  }

  /// <summary>
  /// Where a pivot table shows its values field: on the rows or the columns, at which position.
  /// </summary>
  public class PivotValueFieldsOptions
  {
    public bool IsOnRows { get; set; }

    public int Position { get; set; }
  }

  /// <summary>
  /// The selected pivot table's layout: its source fields, the field indexes of its filters, rows and
  /// columns areas, its values area, and where its values field stands.
  /// </summary>
  public class PivotBuildUIData
  {
    public List<PivotFieldUIData> FieldsData { get; set; }

    public List<uint> PageFields { get; set; }

    public List<uint> RowFields { get; set; }

    public List<uint> ColFields { get; set; }

    public List<PivotDataFieldUIData> DataFields { get; set; }

    public PivotValueFieldsOptions ValueFieldsOptions { get; set; }
  }
}
