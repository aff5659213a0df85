/*
 * Edits free text annotation boxes. A new annotation is inserted by dragging its bottom-right
 * corner, with auto-resizing on and serialization deferred. On release, the box is widened to at
 * least its height and serialization is re-enabled for non-typewriter editors. Clicks inside an
 * existing box yield no dragging flags, and clicks outside use the base handles. MinBoxWidth
 * carries the minimum width from GetDraggingFlags to DragStop, where it is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PDF;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Transactions;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    internal class FreeTextBoundingBoxEditor : AnnotationBoundingBoxEditor
    {
        public override DraggingFlags GetDraggingFlags(Point pt, Rect annotationBox, Boolean newAnnotation)
        {
            if (newAnnotation)
            {
                (this.AnnotationView as FreeTextEditor).IsAutoResizingEnabled = true;
                this.SerializeOnDragStop = false;
                Rect r = PageView.GetAnnotationRect(Annotation);
                // The minimum width equals the height at insert time, so a box 20 units tall ends
                // at least 20 wide.
                this.MinBoxWidth = 1 * r.Height;
                return DraggingFlags.InsertBottomRight;
            }

            return annotationBox.Contains(pt)
                ? DraggingFlags.Empty
                : base.GetDraggingFlags(pt, annotationBox, newAnnotation);
        }

        private Double? MinBoxWidth { get; set; }

        public override bool DragStart(UIElement page, Point point)
        {
            if (base.DragStart(page, point))
            {
                TextSelectionManager.HideTextHandles();
                FreeTextEditor e = this.AnnotationView as FreeTextEditor;
                // Serialization on release stays on only for a non-typewriter editor.
                this.SerializeOnDragStop = (e != null) && !e.TypeWriter;
                e.Focus();
                return true;
            }
            else
                return false;
        }

        public override void DragStop(Point point)
        {
            if (PageView != null)
            {
                FreeTextEditor e = this.AnnotationView as FreeTextEditor;
                // A non-null MinBoxWidth marks the release that ends inserting a new annotation.
                if (MinBoxWidth != null)
                {
                    Rect r = PageView.GetAnnotationRect(AnnotationView.Annotation);
                    if (r.Width < MinBoxWidth)
                        r.Width = (Double) MinBoxWidth;
                    PageView.SetAnnotationRect(this.AnnotationView, r);
                    MinBoxWidth = null;
                    // With the insert finished, the deferred serialization is enabled for
                    // non-typewriter editors.
                    this.SerializeOnDragStop = !e.TypeWriter;
                }
                else if (!e.TypeWriter)
                    e.IsAutoResizingEnabled = false;
            }
            // The base handling runs after these adjustments, so the widened rectangle and updated
            // SerializeOnDragStop are already in place.
            base.DragStop(point);
        }
    }
}
