using System.Windows.Media;

namespace ExcelLibInterop
{
  /// <summary>
  /// The font part of a cell format, as the engine hands it out and takes it back: each value is null when the
  /// selection mixes cells that differ in it, or when it is left unchanged.
  /// </summary>
  public class Font
  {
    public string Name { get; set; }

    public double? Size { get; set; }

    public bool? Bold { get; set; }

    public bool? Italic { get; set; }

    public bool? Underline { get; set; }

    public bool? DoubleUnderline { get; set; }

    public EFontUnderline? UnderlineKind { get; set; }

    public bool? Strikethrough { get; set; }

    public bool? Outline { get; set; }

    public bool? Shadow { get; set; }

    public EFontVertAlign? VerticalAlign { get; set; }

    public Color? Color { get; set; }

    public byte? ColorIndex { get; set; }

    public byte? Charset { get; set; }

    public int? Scheme { get; set; }

    public int? Weight { get; set; }

    internal object MemberwiseCopy() => MemberwiseClone();
  }
}
