namespace ExcelLibInterop
{
  /// <summary>
  /// A point of the sheet view in the engine's logical pixels, as the engine hands it out and takes it back.
  /// </summary>
  public class Point
  {
    public Point()
    {
    }

    public Point(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; set; }

    public int Y { get; set; }
  }
}
