/*
 * Declares the inking contract for a view model: strokes are built as subpaths from model-space
 * points with optional stylus force, each erase call returns a RectF, and DrawInk returns a Maybe,
 * so it may produce no image.
 */
using MiraLor.Controls;
using System.Windows;
using System.Windows.Media;
using DocumentLibrary;
using TextEditing;

namespace PowerPoint
{
    public interface IViewModelInk
    {
        void BeginInkSubpath(Point modelPoint, float? force = null);
        void AddInkPoint(Point modelPoint, float? force = null);
        void EndInkSubpath();
        void EndInking();

        bool IsInking { get; }

        void ClearInk();

        // Eraser
        RectF EraseInk(Point modelPoint, float? force = null);
        void EndInkErasing();
        void StopInkErasingMode();
        bool PendingEraseInk { get; }

        // DrawInk
        Maybe<ImageSource> DrawInk(Size shapesPixelSize, Rect shapesViewPort, ImageSource source);

        PresetEraser Eraser { get; }
    }
}
