namespace ExcelLibInterop
{
  /// <summary>
  /// A point of the sheet view in the engine's logical pixels, as the engine hands it out and takes it back (a value:
  /// its callers fill X and Y in place).
  /// </summary>
  public struct Point
  {
    public Point(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X;

    public int Y;

    /// <summary>
    /// The same point in WPF's type (the sheet view's event args hand it on so).
    /// </summary>
    public static implicit operator System.Windows.Point(Point point)
    {
      return new System.Windows.Point(point.X, point.Y);
    }
  }
}
