namespace ExcelLibInterop
{
  /// <summary>
  /// The keys held with a mouse or touch event that the sheet view hands to the engine's view (BaseView).
  /// </summary>
  public enum KeyboardFlags
  {
    None = 0
  }
}
