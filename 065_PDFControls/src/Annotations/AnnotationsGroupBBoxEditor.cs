/*
 * Moves a whole AnnotationsGroupEditor selection by mouse drag. DragStart records the pointer
 * position and the editor's Canvas offset, but only when Control is not held, the editor allows
 * moving, and the point hits a grouped annotation. Drag repositions the editor by the pointer's
 * displacement from that start. DragStop applies the final offset and commits it through
 * SaveAnnotationPositions. Drag and DragStop depend on values that only a successful DragStart
 * sets.
 */
using System.Windows;
using System.Windows.Input;
using PDF;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    internal class AnnotationsGroupBBoxEditor : IDragHandler
    {
        private readonly AnnotationsGroupEditor Editor;

        public AnnotationsGroupBBoxEditor(AnnotationsGroupEditor eidtor)
        {
            this.Editor = eidtor;
        }

        public bool IsDragging => mIsDragging;

        public UIElement Page => Editor.PagePresentationView;

        public Cursor DefaultCursor
        {
            get { return null; }
        }

        public ResizeMode ResizeMode
        {
            get { return ResizeMode.Drag; }
        }
        
        private double DragStartLeft, DragStartTop;
        private Point DragStartPoint;
        
        public void Drag(Point point)
        {
            // The new position is the start offset plus the pointer displacement: with the editor
            // at left 100 and the pointer moving from (50,50) to (60,45), MoveTo receives (110,
            // top - 5).
            Editor.MoveTo(DragStartLeft + point.X - DragStartPoint.X, DragStartTop + point.Y - DragStartPoint.Y);
        }

        public bool DragStart(UIElement page, Point point)
        {
            // A Control-click is left to the editor's mouse handler, which toggles the clicked
            // annotation's group membership, so no drag starts.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                return false;
            }

            if (!Editor.CanMove())
            {
                return false;
            }
            DragStartPoint = point;
            // A miss returns false and leaves the editor offsets and mIsDragging as they were.
            if (Editor.GetAnnotation(point) != null)
            {
                DragStartLeft = Editor.Left;
                DragStartTop = Editor.Top;
                mIsDragging = true;
                return true;
            }

            return false;
        }

        public void DragStop(Point point)
        {
            mIsDragging = false;
            // The position is applied once more at the release point before saving, so the saved
            // result does not depend on the last Drag call.
            Editor.MoveTo(DragStartLeft + point.X - DragStartPoint.X, DragStartTop + point.Y - DragStartPoint.Y);
            Editor.SaveAnnotationPositions();
        }

        public void OnAttach(PagesContainer container)
        { }

        public void OnDettach(PagesContainer container)
        { }

        public Cursor QueryCursor(Point point)
        {
            return null;
        }

        public bool ShouldStopDragging(Point currentPoint, int clickTimestamp)
        {
            return true;
        }

        public void SnapTo(Point pointToSnapTo, Point matchPoint, DraggingEventArgs args)
        {
        }

        /// <summary>
        /// Set only by a successful DragStart and cleared by DragStop.
        /// </summary>
        private bool mIsDragging = false;
    }
}
