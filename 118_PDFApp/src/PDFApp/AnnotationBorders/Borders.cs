/*
 * Shared border instances for annotations, popouts and widgets, created once as static read-only
 * fields so callers can reuse them.
 */
namespace PDFApp.AnnotationBorders
{
    using PDF.Controls.Annotations;
    
    public class Borders
    {
        public static readonly IBorder PopoutBorder = new EmptyBorder(5);
        public static readonly AnnotationBorder AnnotationBorder = new AnnotationBorder();
        public static readonly ResizableAnnotationBorder ShapeAnnotationBorder = new ResizableAnnotationBorder();
        public static readonly IBorder WidgetBorder = new AnnotationBorder();
    }
}
