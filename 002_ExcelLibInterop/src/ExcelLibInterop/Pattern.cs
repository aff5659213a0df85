using System.Windows.Media;

namespace ExcelLibInterop
{
  /// <summary>
  /// The fill part of a cell format, as the engine hands it out and takes it back: the pattern and its two colours
  /// (the fore colour is a solid fill's colour), or a gradient; each value is null when mixed or left unchanged.
  /// </summary>
  public class Pattern
  {
    public EPatternType? Type { get; set; }

    public Color? ForeColor { get; set; }

    public Color? BackColor { get; set; }

    public Gradient Gradient { get; set; }

    internal object MemberwiseCopy() => MemberwiseClone();
  }

  /// <summary>The engine's fill patterns, as the file formats name them.</summary>
  public enum EPatternType
  {
    xlPatternNone,
    xlPatternSolid,
    xlPatternGray50,
    xlPatternGray75,
    xlPatternGray25,
    xlPatternHorizontal,
    xlPatternVertical,
    xlPatternDown,
    xlPatternUp,
    xlPatternChecker,
    xlPatternSemiGray75,
    xlPatternLightHorizontal,
    xlPatternLightVertical,
    xlPatternLightDown,
    xlPatternLightUp,
    xlPatternGrid,
    xlPatternCrissCross,
    xlPatternGray16,
    xlPatternGray8
  }
}
