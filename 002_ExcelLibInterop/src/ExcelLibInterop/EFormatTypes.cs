namespace ExcelLibInterop
{
  /// <summary>
  /// The number format categories of the Format Cells dialog, as the engine reports a format's type.
  /// </summary>
  public enum EFormatTypes
  {
    eFormatGeneral,
    eFormatNumber,
    eFormatCurrency,
    eFormatAccounting,
    eFormatDateTime,
    eFormatPercentage,
    eFormatFraction,
    eFormatScientific,
    eFormatText,
    eFormatSpecial,
    eFormatCustom
  }
}
