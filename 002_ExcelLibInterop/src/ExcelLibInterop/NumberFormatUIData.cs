namespace ExcelLibInterop
{
  /// <summary>
  /// What the number format page shows of a number format, as the engine reads it from the format: its decimal places,
  /// the locale of its currency or date (its LCID) and its currency symbol; null where the format has none.
  /// </summary>
  public class NumberFormatUIData
  {
    public int? DecimalPlaces { get; set; }

    public int? Locale { get; set; }

    public string CurrencyString { get; set; }
  }
}
