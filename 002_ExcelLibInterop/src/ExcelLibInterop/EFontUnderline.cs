namespace ExcelLibInterop
{
  /// <summary>
  /// A font's kind of underline, in the order the format dialog lists them.
  /// </summary>
  public enum EFontUnderline
  {
    xlFontUnderlineNone,
    xlFontUnderlineSingle,
    xlFontUnderlineDouble,
    xlFontUnderlineSingleAccountant,
    xlFontUnderlineDoubleAccountant
  }
}
