/*
 * Lets the user draw freehand ink strokes. A drag on a page that isn't this editor's page inserts
 * a new ink annotation and feeds pointer positions into its path; otherwise drags fall back to the
 * base bounding-box moves and resizes. DragStart, Drag and DragStop share the Drawing flag, which
 * decides on each call whether points are recorded or the base editor takes the gesture. Each
 * finished stroke is saved at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDF;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    public class FreeDrawEditor : AnnotationBoundingBoxEditor
    {
        public bool Drawing { get; private set; }

        protected InkAnnotation InkAnnotation { get { return this.Annotation as InkAnnotation; } }

        public override Boolean DragStart(UIElement page, Point point)
        {
            // Drawing is recomputed only when no page is bound or the drag starts on another page;
            // otherwise it keeps its value from the earlier drag.
            if (this.Page == null || page != this.Page)
                Drawing = this.InsertAnnotationAtPoint(page as PagePresentationView, point);

            if (Drawing)
            {
                // While the markup popout view is open, the drag is refused and no stroke begins.
                if (((this.AnnotationView as MarkupAnnotationView).PopoutView != null))
                    return false;

                this.AnnotationView.ForceFragmentLoading = true;
                // Passing true makes GetDraggingFlags return InsertPoints for the new ink.
                mDraggingFlags = this.GetDraggingFlags(point, PageView.GetAnnotationRect(this.Annotation), true);
                // The screen point is turned into page user space before MoveTo opens the path.
                this.InkAnnotation.MoveTo(this.AnnotationView.PagePresentationView.UserPoint(point));
                return true;
            }
            else
                return base.DragStart(page, point);
        }

        public override void Drag(Point point)
        {
            if (Drawing)
            {
                this.InkAnnotation.AddPoint(this.AnnotationView.PagePresentationView.UserPoint(point));
                // The view is re-arranged after each point so its placement follows the ink's
                // updated geometry.
                this.AnnotationView.PagePresentationView.ArrangeAnnotationView(this.AnnotationView);
                this.AnnotationView.InvalidateContent();
            }
            else base.Drag(point);
        }

        public override void DragStop(Point point)
        {
            if (Drawing)
            {
                this.InkAnnotation.EndPath();
                this.AnnotationView.PagePresentationView.ArrangeAnnotationView(this.AnnotationView);
                this.AnnotationView.InvalidateContent();
                // Clearing the flags means the next drag starts fresh.
                mDraggingFlags = DraggingFlags.Empty;

                // Save failures are reported to the user so ending a stroke never throws out of
                // the mouse handler.
                try { this.AnnotationView.SaveChanges(); }
                catch (Exception e) { MessageBox.Show(e.Message); }
            }
            else base.DragStop(point);
        }

        /// <summary>
        /// Shift leaves the flags unchanged here; aspect locking is decided in GetDraggingFlags.
        /// </summary>
        protected override Boolean ShouldShiftChangeDraggingFlags { get { return false; } }

        public override DraggingFlags GetDraggingFlags(Point pt, Rect annotationBox, Boolean newAnnotation)
        {
            if (newAnnotation)
                return DraggingFlags.InsertPoints;

            DraggingFlags flags = base.GetDraggingFlags(pt, annotationBox, newAnnotation);
            switch (flags)
            {
                case DraggingFlags.ResizeTopLeft:
                case DraggingFlags.ResizeBottomRight:
                case DraggingFlags.ResizeTopRight:
                case DraggingFlags.ResizeBottomLeft:
                    // Only corner resizes of a box with nonzero width and height keep the aspect
                    // ratio; a 100×0 box dragged at a corner gets no KeepAspectRatio.
                    if (annotationBox.Width != 0 && annotationBox.Height != 0)
                        flags |= DraggingFlags.KeepAspectRatio;
                    break;
            }

            return flags;
        }

        public override Cursor QueryCursor(Point point)
        {
            return Drawing ? Cursors.FreeDraw : base.QueryCursor(point);
        }
    }
}
