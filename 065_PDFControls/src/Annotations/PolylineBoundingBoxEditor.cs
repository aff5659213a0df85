namespace PDF.Controls.Annotations
{
    /// <summary>
    /// Polyline bounding-box editor. Only the concrete annotation and view types are supplied here.
    /// </summary>
    internal class PolylineBoundingBoxEditor : BasePolylineBoundingBoxEditor
    {
        protected override Core.Interactive.BasePolylineAnnotation BasePolylineAnnotation
        {
            get { return Annotation as Core.Interactive.PolylineAnnotation; }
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
