using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using PDF.Controls;
using PDF.Controls.Annotations;

namespace PDFCommon.Behaviors
{
    /// <summary>
    /// While its annotation is dragged, draws a guide across the page wherever one of the
    /// annotation's edges or centre lines meets the same line of another annotation on that page;
    /// the guides go when the drag stops.
    /// </summary>
    public class AlignmentGuidesBehavior<T> : Behavior<T> where T : AnnotationView
    {
        private const double Tolerance = 1.0;

        private GuidesAdorner adorner;

        protected override void OnAttached()
        {
            AssociatedObject.Dragging += OnDragging;
            AssociatedObject.DragStopped += OnDragStopped;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Dragging -= OnDragging;
            AssociatedObject.DragStopped -= OnDragStopped;
            RemoveGuides();
        }

        private void OnDragging(object sender, DraggingEventArgs e)
        {
            if (VisualTreeHelper.GetParent(AssociatedObject) is not UIElement page)
                return;

            if (adorner == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(page);
                if (layer == null)
                    return;

                adorner = new GuidesAdorner(page);
                layer.Add(adorner);
            }

            adorner.Guides = FindGuides(page);
            adorner.InvalidateVisual();
        }

        private void OnDragStopped(object sender, EventArgs e) => RemoveGuides();

        private void RemoveGuides()
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }

        /// <summary>
        /// x values give vertical guides, y values horizontal ones, in the page's coordinates.
        /// </summary>
        private (List<double> xs, List<double> ys) FindGuides(UIElement page)
        {
            Rect dragged = BoundsIn(AssociatedObject, page);
            var xs = new List<double>();
            var ys = new List<double>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(page); i++)
            {
                if (VisualTreeHelper.GetChild(page, i) is not AnnotationView other || other == AssociatedObject)
                    continue;

                Rect bounds = BoundsIn(other, page);
                xs.AddRange(Matches(Lines(dragged.Left, dragged.Right), Lines(bounds.Left, bounds.Right)));
                ys.AddRange(Matches(Lines(dragged.Top, dragged.Bottom), Lines(bounds.Top, bounds.Bottom)));
            }

            return (xs.Distinct().ToList(), ys.Distinct().ToList());
        }

        private static double[] Lines(double from, double to) => new[] { from, (from + to) / 2, to };

        private static IEnumerable<double> Matches(double[] dragged, double[] other) =>
            dragged.Where(d => other.Any(o => Math.Abs(d - o) <= Tolerance));

        private static Rect BoundsIn(FrameworkElement element, UIElement page) =>
            element.TransformToVisual(page).TransformBounds(new Rect(element.RenderSize));

        private class GuidesAdorner : Adorner
        {
            public GuidesAdorner(UIElement page) : base(page)
            {
                IsHitTestVisible = false;
            }

            public (List<double> xs, List<double> ys) Guides { get; set; }

            protected override void OnRender(DrawingContext drawingContext)
            {
                Pen pen = ElementSelection.AlignmentGuidesPen ?? ElementSelection.HighlightPen;
                Size size = AdornedElement.RenderSize;

                foreach (double x in Guides.xs ?? new List<double>())
                    drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, size.Height));

                foreach (double y in Guides.ys ?? new List<double>())
                    drawingContext.DrawLine(pen, new Point(0, y), new Point(size.Width, y));
            }
        }
    }
}
