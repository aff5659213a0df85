/*
 * Draws the selection handles for a line annotation: one circular handle at each endpoint of the
 * line held by the associated view, with no rectangular frame.
 */
using System.Windows;
using System.Windows.Media;
using PDF.Controls.Annotations;

namespace PDFApp.AnnotationBorders
{
    public class LineAnnotationBorder : AnnotationBorder
    {
        private LineAnnotationView mEditor;

        public LineAnnotationBorder(LineAnnotationView editor)
        {
            this.mEditor = editor;
        }

        /// <summary>
        /// Ignores focused and rect and does not call base.Draw; each handle is centred on the
        /// view's current Point1 or Point2 with radius Width/2, so a Width of 10 gives 5-unit
        /// circles.
        /// </summary>
        public override void Draw(DrawingContext context, bool focused, Rect rect)
        {
            context.DrawEllipse(
                AnnotationBorder.Brush,
                AnnotationBorder.HandlerPen,
                mEditor.Point1,
                this.Width / 2d,
                this.Width / 2d);

            context.DrawEllipse(
                AnnotationBorder.Brush,
                AnnotationBorder.HandlerPen,
                mEditor.Point2,
                this.Width / 2d,
                this.Width / 2d);
        }
    }
}
