/*
 * Contract for a pointer drag on a page: DragStart with a page and point returns whether a drag
 * began, then Drag follows each move and DragStop ends it.
 */
using System.Windows;
using System.Windows.Input;

using PDF.Controls.Annotations;

namespace PDF.Controls
{
  using Point = System.Windows.Point;
  public interface IDragHandler
  {
    bool IsDragging
    {
      get;
    }

    UIElement Page
    {
      get;
    }

    bool DragStart(UIElement page, Point point);

    void Drag(Point point);

    void DragStop(Point point);

    void SnapTo(Point pointToSnapTo, Point matchPoint, DraggingEventArgs args);

    Cursor QueryCursor(Point point);

    Cursor DefaultCursor
    {
      get;
    }

    ResizeMode ResizeMode
    {
      get;
    }

    bool ShouldStopDragging(Point currentPoint, int clickTimestamp);

    /// <summary>
    /// OnAttach and OnDettach pair up the handler's use with a PagesContainer.
    /// </summary>
    void OnAttach(PagesContainer container);

    void OnDettach(PagesContainer container);
  }
}
