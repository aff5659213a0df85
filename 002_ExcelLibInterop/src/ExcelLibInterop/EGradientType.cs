namespace ExcelLibInterop
{
  /// <summary>
  /// How a gradient fill runs: along an angle (Linear) or outward from a corner or the centre (FromCorner).
  /// </summary>
  public enum EGradientType
  {
    Linear,
    FromCorner
  }
}
