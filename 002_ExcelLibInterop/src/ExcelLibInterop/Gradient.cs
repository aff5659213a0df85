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

    /// <summary>
    /// Two gradients are equal when they run the same way through the same stops (a sort by colour finds a cell's
    /// gradient fill among the ones the engine lists).
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is Gradient other && Type == other.Type && Degree == other.Degree && Left == other.Left &&
             Right == other.Right && Top == other.Top && Bottom == other.Bottom &&
             System.Linq.Enumerable.SequenceEqual(Stops, other.Stops);
    }

    public override int GetHashCode()
    {
      return Type.GetHashCode() ^ Degree.GetHashCode() ^ Stops.Count;
    }
  }

  /// <summary>
  /// One colour of a gradient fill at its position, 0 to 1 along the gradient.
  /// </summary>
  public class GradientStop
  {
    public Color Color { get; set; }

    public double Position { get; set; }

    /// <summary>
    /// The document theme colour that Color was taken from, or null for a colour of its own.
    /// </summary>
    public ColorReference ColorRef { get; set; }

    public override bool Equals(object obj)
    {
      return obj is GradientStop other && Color == other.Color && Position == other.Position;
    }

    public override int GetHashCode()
    {
      return Color.GetHashCode() ^ Position.GetHashCode();
    }

    public GradientStop Clone()
    {
      return new GradientStop { Color = Color, Position = Position, ColorRef = ColorRef };
    }
  }

  /// <summary>
  /// A colour given by its place in the document theme's palette (Theme: the index of the theme colour).
  /// </summary>
  public class ColorReference
  {
    public int Theme { get; set; }
  }
}
