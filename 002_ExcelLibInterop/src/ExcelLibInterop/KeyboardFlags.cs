namespace ExcelLibInterop
{
  /// <summary>
  /// The keys held with a mouse or touch event that the sheet view hands to the engine's view (BaseView).
  /// </summary>
  [System.Flags]
  public enum KeyboardFlags
  {
    None = 0,
    Shift = 1,
    Control = 2,
    Alt = 4
  }
}
