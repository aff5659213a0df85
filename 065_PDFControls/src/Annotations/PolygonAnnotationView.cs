/*
 * Polygon view: supplies the polygon annotation to the shared polyline view and exposes its first
 * vertex in view coordinates, which the editor uses to draw its closing marker.
 */
using System.Windows;
namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    public class PolygonAnnotationView : BasePolylineAnnotationView
    {
        /// <returns>A <see cref="Point"/> in device coordinates representing the first vertex of the polygon.</returns>
        public Point InitialVertex
        {
            get
            {
                return DevicePoint(PolygonAnnotation.InitialVertex);
            }
        }

        protected override PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get
            {
                return PolygonAnnotation;
            }
        }

        private PDF.PolygonAnnotation PolygonAnnotation
        {
            // Null if the annotation is not a polygon.
            get { return Annotation as PDF.PolygonAnnotation;}
        }
    }
}
