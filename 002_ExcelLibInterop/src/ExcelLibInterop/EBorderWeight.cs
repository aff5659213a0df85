namespace ExcelLibInterop
{
  /// <summary>
  /// The weight of a cell border's line, as the engine hands it out and takes it back.
  /// </summary>
  public enum EBorderWeight
  {
    XlHairline,
    XlThick
  }
}
