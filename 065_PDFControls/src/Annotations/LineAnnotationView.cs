using System.Windows;
using System.Windows.Input;
using PDF;

namespace PDF.Controls.Annotations
{
    // The line markup annotation.
    public class LineAnnotationView : ShapeAnnotationView, ILineEndingsContainer
    {
        public LineAnnotationView()
        {
        
        }

        private LineAnnotation LineAnnotation
        {
            get
            {
                return Annotation as LineAnnotation;
            }
        }

        // The line ending on the first point
        public LineEnding LineEnding1
        {
            get
            {
                return LineAnnotation.LineEnding1;
            }
            set
            {
                LineAnnotation.LineEnding1 = value;
                // Redisplay the line
                InvalidateContent();
                // The new ending can change the line's drawn bounds, so the view is arranged again
                // after the content is invalidated.
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        // The line ending on the second point
        public LineEnding LineEnding2
        {
            get
            {
                return LineAnnotation.LineEnding2;
            }
            set
            {
                LineAnnotation.LineEnding2 = value;
                // Redisplay the line
                InvalidateContent();
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        // Gets the line point in device space
        private System.Windows.Point DevicePoint(PDF.Point userPoint)
        {
            // UserSpace -> PageSpace -> ViewSpace -> Public ControlSpace
            System.Windows.Point viewPt = PagePresentationView.DevicePoint(userPoint);
            // Returns coordinates relative to this view, not to the page view, so the line points
            // can be drawn in the view's own space.
            System.Windows.Point shapePt = PagePresentationView.TranslatePoint(viewPt, this);
            return shapePt;
        }
        // The start point
        public System.Windows.Point Point1
        {
            get
            {
                return DevicePoint(LineAnnotation.Point1);
            }
        }

        // The end point
        public System.Windows.Point Point2
        {
            get
            {
                return DevicePoint(LineAnnotation.Point2);
            }
        }

        // Leader end points
        public System.Windows.Point LeaderPoint1
        {
            get
            {
                return DevicePoint(LineAnnotation.LeaderPoint1);
            }
        }
        public System.Windows.Point LeaderPoint2
        {
            get
            {
                return DevicePoint(LineAnnotation.LeaderPoint2);
            }
        }
        // Returns whether there are any leader lines
        public bool HasLeaderLines
        {
            get
            {
                // Leader lines are present if either the length or the offset is nonzero; both
                // must be exactly 0 for there to be none.
                return LineAnnotation.LeaderLinesLength != 0 || LineAnnotation.LeaderLinesOffset != 0;
            }
        }

        // Creates a string with the dimension or null
        public string GetDimension()
        {
            return LineAnnotation.GetDimension();
        }

        // Gets or sets the length of the leader lines that extend the linked segment.
        public double LeaderLinesExtension
        {
            get
            {
                return LineAnnotation.LeaderLinesExtension;
            }
            set
            {
                LineAnnotation.LeaderLinesExtension = value;
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }
        
        // Gets or sets the length of the leader lines.
        public double LeaderLinesLength
        {
            get
            {
                return LineAnnotation.LeaderLinesLength;
            }
            set
            {
                LineAnnotation.LeaderLinesLength = value;
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        // Live nudging on arrow keys
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (ShouldMove(e.Key))
            {
                // The points are moved in device space so that one key press always moves the same
                // number of screen pixels, whatever the zoom level.
                System.Windows.Point a = PagePresentationView.DevicePoint(LineAnnotation.Point1);
                System.Windows.Point b = PagePresentationView.DevicePoint(LineAnnotation.Point2);
                double delta = PageEditorView.GetMovedDelta();
                var (dx, dy) = e.Key switch
                {
                    Key.Left => (-delta, 0d),
                    Key.Right => (delta, 0d),
                    Key.Up => (0d, -delta),
                    Key.Down => (0d, delta),
                    _ => (0d, 0d),
                };
                a.Offset(dx, dy);
                b.Offset(dx, dy);
                // Both endpoints get the same offset, so the line keeps its length and direction.
                LineAnnotation.Point1 = PagePresentationView.UserPoint(a);
                LineAnnotation.Point2 = PagePresentationView.UserPoint(b);
                // Redisplay the line at its new place
                InvalidateContent();
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        // Recompute text properties when dimension
        public void UpdateMeasureText()
        {
            if (LineAnnotation.IsDimension)
            {
                string dimension = LineAnnotation.GetDimension();
                // A null dimension leaves the existing contents unchanged.
                if (dimension != null)
                {
                    Annotation.Contents = dimension;
                    InvalidateContent();
                }
            }
        }

        // Gets or sets the border width.
        public override double BorderWidth
        {
            get
            {
                return base.BorderWidth;
            }
            set
            {
                base.BorderWidth = value;
                PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        // Gets or sets the contents.
        public override string AnnotationContents
        {
            get
            {
                return base.AnnotationContents;
            }
            set
            {
                base.AnnotationContents = value;
                // The view is redrawn only when the caption is shown, because otherwise the
                // contents do not affect how the line is displayed.
                if (LineAnnotation.ShowCaption)
                {
                    InvalidateContent();
                    PagePresentationView.ArrangeAnnotationView(this);
                }
            }
        }
    }
}
