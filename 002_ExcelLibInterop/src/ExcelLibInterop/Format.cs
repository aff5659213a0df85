namespace ExcelLibInterop
{
  /// <summary>
  /// A cell format as the engine hands out the selection's and takes one back to apply: a part left null is
  /// unchanged (and, handed out, mixed across the selection), as in its parts (Font, Alignment).
  /// </summary>
  public class Format
  {
    public Font Font { get; set; }

    public Alignment Alignment { get; set; }
  }
}
