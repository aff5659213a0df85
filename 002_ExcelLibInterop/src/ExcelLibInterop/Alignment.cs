namespace ExcelLibInterop
{
  /// <summary>
  /// The alignment part of a cell format, as the engine hands it out and takes it back: each value is null when the
  /// selection mixes cells that differ in it, or when it is left unchanged. Rotation is in degrees, counterclockwise.
  /// </summary>
  public class Alignment
  {
    public EHorizontalAlignment? Horizontal { get; set; }

    public EVerticalAlignment? Vertical { get; set; }

    public bool? WrapText { get; set; }

    public bool? Merge { get; set; }

    public bool? ShrinkToFit { get; set; }

    public int? Indent { get; set; }

    public int? Rotation { get; set; }

    internal object MemberwiseCopy() => MemberwiseClone();
  }

  public enum EHorizontalAlignment
  {
    General,
    Left,
    Center,
    Right,
    Fill,
    Justify,
    CenterAcrossSelection,
    Distributed
  }

  public enum EVerticalAlignment
  {
    Top,
    Center,
    Bottom,
    Justify,
    Distributed
  }
}
