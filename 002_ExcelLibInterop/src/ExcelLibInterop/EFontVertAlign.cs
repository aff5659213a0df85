namespace ExcelLibInterop
{
  /// <summary>
  /// A font's position against the baseline: on it (none), raised or lowered; the VertAlign names are the ribbon's for the same three, the others the in-cell editor's.
  /// </summary>
  public enum EFontVertAlign
  {
    xlFontVertAlignNone,
    xlFontVertAlignSuperscript,
    xlFontVertAlignSubscript,
    VertAlignBaseline = xlFontVertAlignNone,
    VertAlignSuperscript = xlFontVertAlignSuperscript,
    VertAlignSubscript = xlFontVertAlignSubscript,
    xlFontVertAlignBaseline = xlFontVertAlignNone,
    BASELINE = xlFontVertAlignNone,
    SUPERSCRIPT = xlFontVertAlignSuperscript,
    SUBSCRIPT = xlFontVertAlignSubscript
  }
}
