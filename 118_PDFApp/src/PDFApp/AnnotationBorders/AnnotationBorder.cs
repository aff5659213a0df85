using System.Windows;
using System.Windows.Media;
using PDF.Controls.Annotations;

namespace PDFApp.AnnotationBorders
{
    /// <summary>
    /// The frame drawn around an annotation being edited: a thin rectangle, solid when the
    /// annotation has focus and dashed otherwise. The resizable and line borders draw their
    /// handles with the same brush and pen.
    /// </summary>
    public class AnnotationBorder : IBorder
    {
        public static readonly Brush Brush = new SolidColorBrush(Color.FromRgb(0x1E, 0x90, 0xFF));
        public static readonly Pen HandlerPen = new Pen(Brushes.White, 1.5);

        private static readonly Pen FocusedPen = new Pen(Brush, 1);
        private static readonly Pen UnfocusedPen = new Pen(Brush, 1) { DashStyle = DashStyles.Dash };

        public virtual double Width => 10;

        public virtual void Draw(DrawingContext context, bool focused, Rect rect)
        {
            context.DrawRectangle(null, focused ? FocusedPen : UnfocusedPen, rect);
        }
    }

    /// <summary>A border that draws nothing and only keeps its width of inset.</summary>
    public class EmptyBorder : IBorder
    {
        public EmptyBorder(double width)
        {
            Width = width;
        }

        public double Width { get; }

        public void Draw(DrawingContext context, bool focused, Rect rect)
        {
        }
    }
}
