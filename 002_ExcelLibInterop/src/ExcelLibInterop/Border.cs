using System.Windows.Media;

namespace ExcelLibInterop
{
  /// <summary>
  /// One edge of a cell border, as the engine hands it out and takes it back: its line style, weight and colour.
  /// </summary>
  public class Border
  {
    public EBorderStyle Style { get; set; }

    public EBorderWeight Weight { get; set; }

    public Color Color { get; set; }

    public Border Clone() => (Border)MemberwiseClone();
  }
}
