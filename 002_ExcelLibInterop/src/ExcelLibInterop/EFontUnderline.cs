namespace ExcelLibInterop
{
  /// <summary>
  /// A font's kind of underline, in the order the format dialog lists them (the upper-case names are the formula box's for the same five).
  /// </summary>
  public enum EFontUnderline
  {
    xlFontUnderlineNone,
    xlFontUnderlineSingle,
    xlFontUnderlineDouble,
    xlFontUnderlineSingleAccountant,
    xlFontUnderlineDoubleAccountant,
    NONE = xlFontUnderlineNone,
    SINGLE = xlFontUnderlineSingle,
    DOUBLE = xlFontUnderlineDouble,
    SINGLE_ACCOUNTANT = xlFontUnderlineSingleAccountant,
    DOUBLE_ACCOUNTANT = xlFontUnderlineDoubleAccountant
  }
}
