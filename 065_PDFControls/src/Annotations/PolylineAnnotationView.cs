/*
 * Polyline view: supplies the polyline annotation to the shared polyline view and exposes its two
 * line endings for editing.
 */
using PDF;

namespace PDF.Controls.Annotations
{
    public class PolylineAnnotationView : BasePolylineAnnotationView, ILineEndingsContainer
    {
        protected override PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get
            {
                return PolylineAnnotation;
            }
        }

        private PDF.PolylineAnnotation PolylineAnnotation
        {
            get { return Annotation as PDF.PolylineAnnotation; }
        }

        /// <summary>
        /// Setters write through to the annotation without comparing values, so every assignment
        /// repaints the view, even one that repeats the current ending.
        /// </summary>
        public LineEnding LineEnding1
        {
            get { return PolylineAnnotation.LineEnding1; }
            set
            {
                PolylineAnnotation.LineEnding1 = value;
                InvalidateContent();
            }
        }
        public LineEnding LineEnding2
        {
            get { return PolylineAnnotation.LineEnding2; }
            set
            {
                PolylineAnnotation.LineEnding2 = value;
                InvalidateContent();
            }
        }
    }
}
