namespace ExcelLibInterop
{
  /// <summary>
  /// A font's position against the baseline: on it (none), raised or lowered.
  /// </summary>
  public enum EFontVertAlign
  {
    xlFontVertAlignNone,
    xlFontVertAlignSuperscript,
    xlFontVertAlignSubscript
  }
}
