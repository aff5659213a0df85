/*
 * Polygon editor: ends drawing when a click falls within 10 pixels of the first vertex, and can
 * draw a grey marker around that vertex.
 */
using System.Windows;
using System.Windows.Media;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    class PolygonBoundingBoxEditor : BasePolylineBoundingBoxEditor
    {
        public bool ShowInitialVertexRectangle
        {
            // The marker applies only in Free mode, once more than three vertices are cached.
            get { return ResizeMode == ResizeMode.Free && NumberOfVertices > 3; }
        }

        protected override PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get { return PolygonAnnotation;}
        }

        protected override BasePolylineAnnotationView BasePolylineAnnotationView
        {
            get
            {
                return PolygonAnnotationView;
            }
        }

        private PolygonAnnotationView PolygonAnnotationView
        {
            get { return AnnotationView as PolygonAnnotationView;}
        }

        private PDF.PolygonAnnotation PolygonAnnotation
        {
            get { return Annotation as PDF.PolygonAnnotation;}
        }

        public void DrawInitialVertexRectangle(DrawingContext drawingContext)
        {
             var point = PolygonAnnotationView.InitialVertex;
             var rect = new Rect(point, point);
             rect.Inflate(10, 10);
             var pen = new Pen(new SolidColorBrush(Color.FromRgb(118,118,118)), 1);
             drawingContext.DrawRectangle(null, pen, rect);
       }
         
         /// <summary>
         /// Ends creation when the click is inside the 20×20 box centred on the first vertex: with
         /// the first vertex at (100,100), (108,95) closes the polygon but (111,100) does not.
         /// </summary>
         protected override bool OnShouldStopDragging(Point currentPoint)
         {
             var rect = new Rect(InitialVertex, InitialVertex);
             rect.Inflate(10, 10);
             return rect.Contains(currentPoint);
         }
    }
}
