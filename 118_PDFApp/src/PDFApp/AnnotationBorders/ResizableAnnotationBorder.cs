/*
 * Draws the frame for resizable shape annotations, then eight round handles on top of it. Four
 * handles sit at the corners and four at the edge midpoints of a box grown slightly beyond the
 * annotation's rectangle.
 */
using System.Windows;
using System.Windows.Media;

namespace PDFApp.AnnotationBorders
{
    public class ResizableAnnotationBorder : AnnotationBorder
    {
        /// <summary>
        /// One white outline, 1.5 wide, is shared by all eight handles and created once per border
        /// instance rather than on every Draw call.
        /// </summary>
        private Pen HanldePen = new Pen(Brushes.White, 1.5);
            
        public override void Draw(DrawingContext context, bool focused, Rect rect)
        {
            // The base frame is painted first so the handles painted after it stay visible above
            // it.
            base.Draw(context, focused, rect);

            // Rect is a struct passed by value, so growing it by 5 on each side only moves the
            // handles outward; e.g. (10,10,100,50) becomes (5,5,110,60).
            rect.Inflate(new Size(5, 5));

            // Corner handles, each a circle of radius 5 centred on a corner of the grown box.
            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                rect.TopLeft,
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                rect.BottomLeft,
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                rect.TopRight,
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                rect.BottomRight,
                5,
                5);

            // Edge-midpoint handles; for the grown box (5,5,110,60) the top one sits at (60,5) and
            // the left one at (5,35).
            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                new System.Windows.Point(rect.Left + rect.Width / 2, rect.Top),
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                new System.Windows.Point(rect.Left + rect.Width / 2, rect.Bottom),
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                new System.Windows.Point(rect.Left, rect.Top + rect.Height / 2),
                5,
                5);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                HanldePen,
                new System.Windows.Point(rect.Right, rect.Top + rect.Height / 2),
                5,
                5);
        }
    }
}
