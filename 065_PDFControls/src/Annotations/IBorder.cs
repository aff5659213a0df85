/*
 * Border contract: draws into a rectangle, given focus state, and reports its width.
 */
using System.Windows;
using System.Windows.Media;

namespace PDF.Controls.Annotations
{
  using Rect = System.Windows.Rect;

  public interface IBorder
  {
    void Draw(DrawingContext context, bool focused, Rect rect);

    double Width
    {
      get;
    }
  }
}
