using System.Collections.Generic;
using System.Windows.Media;

namespace ExcelLibInterop
{
  /// <summary>
  /// A cell's gradient fill, as the engine hands it out and takes it back. A Linear gradient runs at Degree; a
  /// FromCorner one starts from the rectangle Left, Top, Right, Bottom (fractions of the cell, 0.5 each for the
  /// centre). The stops are in order of position.
  /// </summary>
  public class Gradient
  {
    public EGradientType Type { get; set; }

    public double Degree { get; set; }

    public double Left { get; set; }

    public double Right { get; set; }

    public double Top { get; set; }

    public double Bottom { get; set; }

    public List<GradientStop> Stops { get; set; } = new List<GradientStop>();
  }

  /// <summary>
  /// One colour of a gradient fill at its position, 0 to 1 along the gradient.
  /// </summary>
  public class GradientStop
  {
    public Color Color { get; set; }

    public double Position { get; set; }

    public GradientStop Clone()
    {
      return new GradientStop { Color = Color, Position = Position };
    }
  }
}
