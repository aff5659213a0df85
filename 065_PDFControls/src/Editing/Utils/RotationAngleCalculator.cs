/*
 * Computes an element's on-screen rotation angle and provides an adorner that hosts a single child
 * element. Calculate composes the element's CTM with the viewer transform and measures the
 * direction of the bounding box's left edge, from bottom to top. SelectedElementAdorner adds its
 * child as its only visual and passes layout straight through to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PDF;
using Size = System.Windows.Size;

namespace PDF.Controls.Editing.Utils
{
    using Rect = System.Windows.Rect;
    /// <summary>
    /// Returns element's rotation angle in viewer transform
    /// </summary>
    internal class RotationAngleCalculator
    {
        public static int? Calculate(PageElementEditor elementEditor, PDF.Matrix transform)
        {
            // Composes the element's own matrix with the viewer transform, so the angle reflects
            // both.
            transform = elementEditor.CTM * transform;

            var p01 = transform.ConvertPoint(new PDF.Point(elementEditor.BoundingBox.Left, elementEditor.BoundingBox.Bottom));
            var p02 = transform.ConvertPoint(new PDF.Point(elementEditor.BoundingBox.Left, elementEditor.BoundingBox.Top));

            var dpt0 = new System.Windows.Point(p01.x, p01.y);
            var vec = new System.Windows.Point(p02.x, p02.y) - dpt0;

            vec.Normalize();

            var angle = vec.Y;
            if (angle < -1.0) angle = -1.0; else if (angle > 1.0) angle = 1.0; // consider numeric errors for Math.Acos

            if (double.IsInfinity(angle) || double.IsNaN(angle))
                return null;

            // Example: a left edge pointing straight up on screen gives vec (0,-1), so acos gives
            // 180, plus 180 = 360, reported as 0. vec (1,0) gives 90+180 = 270. vec (-1,0) gives
            // -90+180 = 90.
            double angleDeg = 180.0 / System.Math.PI * System.Math.Acos(angle);
            if (vec.X < 0) angleDeg = -angleDeg;

            angleDeg += 180;

            angleDeg = System.Math.Round(angleDeg);
            // After rounding, the result is always in 0..359.
            if (angleDeg == 360) angleDeg = 0; // should be never 360 degrees

            return (int)angleDeg;
        }
    }


    /// <summary>
    /// Measures its child with the incoming constraint and reports the child's desired size. The
    /// child is arranged over the full final size from the origin. GetVisualChild ignores the index
    /// because there is exactly one child.
    /// </summary>
    internal class SelectedElementAdorner : Adorner
    {
        readonly UIElement child;

        public SelectedElementAdorner(UIElement adornedElement, UIElement child)
          : base(adornedElement)
        {
            this.child = child;
            this.AddVisualChild(this.child);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index) { return this.child; }

        protected override Size MeasureOverride(Size constraint)
        {
            this.child.Measure(constraint);
            return this.child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
