/*
 * Event data for a caret move: the caret's span from (X1, Y1) to (X2, Y2), whether the view should
 * scroll it into sight, and whether it sits at a line end.
 */
namespace PDF.Controls.Annotations {
  public class CaretPositionChangedEventArgs : System.EventArgs {
    public double X1 { get; private set; }
    public double X2 { get; private set; }
    public double Y1 { get; private set; }
    public double Y2 { get; private set; }
    public bool ScrollToMakeVisible { get; private set; }
    public bool AtLineEnd { get; private set; }

    /// <summary>
    /// Coordinates are passed as x1, y1, x2, y2, which is not the order the properties are declared
    /// in.
    /// </summary>
    public CaretPositionChangedEventArgs(double x1, double y1, double x2, double y2, bool scrollToMakeVisible, bool atLineEnd) {
      this.X1 = x1;
      this.Y1 = y1;
      this.X2 = x2;
      this.Y2 = y2;
      this.ScrollToMakeVisible = scrollToMakeVisible;
      this.AtLineEnd = atLineEnd;
    }
  }
 }
