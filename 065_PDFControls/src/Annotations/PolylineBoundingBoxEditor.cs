/*
 * Polyline editor: plugs the polyline annotation and its view into the shared polyline editing;
 * both casts give null for other annotation types.
 */
namespace PDF.Controls.Annotations
{
    internal class PolylineBoundingBoxEditor : BasePolylineBoundingBoxEditor
    {
        protected override PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get { return Annotation as PDF.PolylineAnnotation; }
        }

        protected override BasePolylineAnnotationView BasePolylineAnnotationView
        {
            get
            {
                return AnnotationView as PolylineAnnotationView;
            }
        }
    }
}
