namespace ExcelLibInterop
{
  /// <summary>
  /// A cell format as the engine hands out the selection's and takes one back to apply: a part left null is
  /// unchanged (and, handed out, mixed across the selection), as in its parts (Font, Alignment, Borders, Pattern,
  /// Protection, NumberFormat).
  /// </summary>
  public class Format
  {
    public Font Font { get; set; }

    public Alignment Alignment { get; set; }

    public Borders Borders { get; set; }

    public Pattern Pattern { get; set; }

    public Protection Protection { get; set; }

    public NumberFormat NumberFormat { get; set; }

    /// <summary>A copy whose parts the copy's changes leave alone (the number format is the engine's own copy).</summary>
    public Format Clone()
    {
      var copy = (Format)MemberwiseClone();
      copy.Font = (Font)Font?.MemberwiseCopy();
      copy.Alignment = (Alignment)Alignment?.MemberwiseCopy();
      copy.Borders = Borders?.Clone();
      copy.Pattern = (Pattern)Pattern?.MemberwiseCopy();
      copy.Protection = (Protection)Protection?.MemberwiseCopy();
      copy.NumberFormat = NumberFormat?.Clone();
      return copy;
    }
  }
}
