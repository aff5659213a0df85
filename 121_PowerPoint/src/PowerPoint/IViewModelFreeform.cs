/*
 * Declares freeform pen drawing on slides. Only BeginFreeform takes a slide index and line colour,
 * so AddFreeformPoint and EndFreeform depend on state kept between calls.
 */
using DocumentLibrary;
using System.Windows;
using System.Windows.Media;

namespace PowerPoint
{
    public interface IViewModelFreeform
    {
        bool HasUnsavedFreeforms();
        void BeginFreeform(int slideIndex, Point modelPoint, DrawMLColor lineColor);

        void AddFreeformPoint(Point modelPoint);

        void EndFreeform();

        void SaveFreeforms();

        void SaveFreeformsFromSlideShow();

        void ClearFreeForms();

        ImageSource DrawFreeforms(Size shapesPixelSize, Rect shapesViewPort, ImageSource source);
    }
}
