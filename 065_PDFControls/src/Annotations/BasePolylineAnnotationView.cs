/*
 * Maps a polyline-style annotation's user-space vertices into this view's local coordinates.
 * Subclasses supply the annotation, and the Vertices getter builds a fresh list on every read.
 */
using System.Collections.Generic;
using System.Windows;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    public abstract class BasePolylineAnnotationView : ShapeAnnotationView
    {
        public List<Point> Vertices
        {
            get
            {
                var userVertices = BasePolylineAnnotation.Vertices;
                var vertices = new List<Point>(userVertices.Count);
                foreach (var vertex in userVertices)
                {
                    vertices.Add(DevicePoint(vertex));
                }
                return vertices;
            }

        }

        protected abstract PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get;
        }

        /// <summary>
        /// Converts in two steps: page user units to page device pixels, then from the page view's
        /// space into this element's own space.
        /// </summary>
        protected Point DevicePoint(PDF.Point userPoint)
        {
            var devicePoint = PagePresentationView.DevicePoint(userPoint);
            devicePoint = PagePresentationView.TranslatePoint(devicePoint, this);
            return devicePoint;
        }
    }
}
