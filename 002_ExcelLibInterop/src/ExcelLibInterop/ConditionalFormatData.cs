namespace ExcelLibInterop
{
  /// <summary>
  /// A conditional format rule, as the engine hands it out and takes it back (plain data, through a GC handle): its
  /// kind and comparison, the formulas or values it compares with (Formula2 for a range's upper end), the top or bottom
  /// rank (in percent when Percent), the range it applies to and the format it shows.
  /// </summary>
  public class ConditionalFormatData
  {
    public uint RuleId { get; set; }

    public ECFRuleType RuleType { get; set; }

    public ECFOperator OperatorType { get; set; }

    public string Formula1 { get; set; }

    public string Formula2 { get; set; }

    public int Rank { get; set; }

    public bool Percent { get; set; }

    public bool Bottom { get; set; }

    public string Range { get; set; }

    public Format Format { get; set; }

    /// <summary>A copy whose format the copy's changes leave alone.</summary>
    public ConditionalFormatData Clone()
    {
      var copy = (ConditionalFormatData)MemberwiseClone();
      copy.Format = Format?.Clone();
      return copy;
    }
  }

  /// <summary>The kinds of conditional format rules.</summary>
  public enum ECFRuleType
  {
    Rule_Cell_Is,
    Rule_Expression,
    Rule_Top10,
    Rule_AboveAverage,
    Rule_BelowAverage,
    Rule_Duplicate_Values,
    Rule_Unique_Values,
    Rule_Contains_Text,
    Rule_DataBar,
    Rule_ColorScale
  }

  /// <summary>The comparisons of a cell-value rule (Any: none chosen yet).</summary>
  public enum ECFOperator
  {
    Any,
    Between,
    NotBetween,
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterThanOrEqual,
    LessThanOrEqual
  }
}
