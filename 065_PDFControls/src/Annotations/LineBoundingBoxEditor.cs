/*
 * Edits a line annotation with the mouse. GetDraggingFlags hit-tests the cursor against the two
 * end points, the two leader points and three line segments, and returns which part a drag will
 * move. DragStart saves those four points in device coordinates, along with the leader length and
 * the caption flag, and then hides the caption. Drag rebuilds every new position from these saved
 * values plus the cursor's offset from the drag origin, not from the previous move. DragStop, or
 * OnDettach while a drag is active, restores the caption. QueryCursor reuses the same hit test
 * when no drag is running.
 */
using PDF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    class LineBoundingBoxEditor : AnnotationBoundingBoxEditor
    {

        /// <summary>
        /// Device-space copies of Point1, Point2, LeaderPoint1 and LeaderPoint2, taken in
        /// DragStart. Drag adds the cursor offset to these, so they must stay unchanged for the
        /// whole drag.
        /// </summary>
        Point mInintialPoint1;
        Point mInintialPoint2;
        Point mInintialPoint3;
        Point mInintialPoint4;
        double mInitialLeaderLinesLength;
        /// <summary>
        /// Caption visibility saved at DragStart. It is written back in DragStop or OnDettach
        /// because the caption stays hidden while dragging.
        /// </summary>
        bool mShowCaptionBeforeDrag;
        LineAnnotation LineAnnotation
        {
            get { return (LineAnnotation)Annotation; }
        }
        public override bool DragStart(UIElement page, Point point)
        {
            if (base.DragStart(page, point))
            {
                mInintialPoint1 = PageView.DevicePoint(LineAnnotation.Point1);
                mInintialPoint2 = PageView.DevicePoint(LineAnnotation.Point2);
                mInintialPoint3 = PageView.DevicePoint(LineAnnotation.LeaderPoint1);
                mInintialPoint4 = PageView.DevicePoint(LineAnnotation.LeaderPoint2);
                mInitialLeaderLinesLength = LineAnnotation.LeaderLinesLength;
                mShowCaptionBeforeDrag = LineAnnotation.ShowCaption;
                // The caption is hidden only after the base editor accepts the drag, so a refused
                // drag leaves it untouched.
                LineAnnotation.ShowCaption = false;
                return true;
            }
            return false;
        }
        public override void OnDettach(PagesContainer container)
        {
            // Only a drag in progress has hidden the caption, so only then is the saved value
            // written back.
            if (IsDragging)
            {
                LineAnnotation.ShowCaption = mShowCaptionBeforeDrag;
            }
            base.OnDettach(container);
        }
        public override DraggingFlags GetDraggingFlags(Point pt, Rect annotationBox, bool newAnnotation)
        {
            if (AnnotationView.IsReadOnly || AnnotationView.IsLocked)
                return DraggingFlags.Empty;

            // In Free resize mode the end point follows the cursor, whatever lies under it.
            if (ResizeMode == ResizeMode.Free)
                return DraggingFlags.MovePoint2;

            // BorderWidth is converted to device units by mapping a vertical segment of that
            // length from the page origin. This makes the tolerance follow the zoom.
            var annotPoint = PageView.DevicePoint(new PDF.Point(0, 0));
            var borderPoint = PageView.DevicePoint(new PDF.Point(0, LineAnnotation.BorderWidth));

            double borderWidth = Math.Sqrt(Math.Pow(annotPoint.X - borderPoint.X, 2) + Math.Pow(annotPoint.Y - borderPoint.Y, 2));

            // Hit tolerance in device pixels is half the rendered border, but never below 5. A
            // 4-unit border shown at 200% is 8 pixels wide; half of that is 4, so 5 is used.
            double maxDistance = Math.Max(5, borderWidth / 2);

            var annotPoint1 = PageView.DevicePoint(LineAnnotation.Point1);
            var annotPoint2 = PageView.DevicePoint(LineAnnotation.Point2);
            var leaderPoint1 = PageView.DevicePoint(LineAnnotation.LeaderPoint1);
            var leaderPoint2 = PageView.DevicePoint(LineAnnotation.LeaderPoint2);
            // Length of the Point1–Point2 line. It is passed as the divisor to all three segment
            // tests below.
            double length = Math.Sqrt(Math.Pow(annotPoint2.X - annotPoint1.X, 2) + Math.Pow(annotPoint2.Y - annotPoint1.Y, 2));


            // Handles are tested before segments, and Point2 before Point1, so where hit areas
            // overlap the earlier test wins. Distances are compared squared, which avoids a square
            // root.
            double x = annotPoint2.X - pt.X;
            double y = annotPoint2.Y - pt.Y;
            if (x * x + y * y < maxDistance * maxDistance)
            {
                return DraggingFlags.MovePoint2;
            }
            x = annotPoint1.X - pt.X;
            y = annotPoint1.Y - pt.Y;
            if (x * x + y * y < maxDistance * maxDistance)
            {
                return DraggingFlags.MovePoint1;
            }
            x = leaderPoint2.X - pt.X;
            y = leaderPoint2.Y - pt.Y;
            if (x * x + y * y < maxDistance * maxDistance)
                return DraggingFlags.MovePoint4;
            x = leaderPoint1.X - pt.X;
            y = leaderPoint1.Y - pt.Y;
            if (x * x + y * y < maxDistance * maxDistance)
                return DraggingFlags.MovePoint3;
            // Segment tests run in this order: the line joining LeaderPoint1 and LeaderPoint2,
            // then each leader line from an end point to its leader point. Any hit moves the whole
            // annotation.
            if (IsMovingLine(leaderPoint1, leaderPoint2, pt, length, maxDistance))
                return DraggingFlags.MoveLine;
            if (IsMovingLine(annotPoint1, leaderPoint1, pt, length, maxDistance))
                return DraggingFlags.MoveLine;
            if (IsMovingLine(annotPoint2, leaderPoint2, pt, length, maxDistance))
                return DraggingFlags.MoveLine;

            return DraggingFlags.Empty;
        }
        /// <summary>
        /// Returns true when pt lies inside the segment's bounding box grown by maxDist, and the
        /// cross product of (end−start) and (start−pt) divided by dist is at most maxDist. When
        /// dist equals the segment length, that quotient is the perpendicular distance: for start
        /// (0,0), end (10,0), pt (5,3) and dist 10 it is 30/10 = 3. The box keeps points on the
        /// line's extension past either end from matching.
        /// </summary>
        bool IsMovingLine(Point start, Point end, Point pt, double dist, double maxDist)
        {
            var rect = new Rect(start, end);
            rect.Inflate(maxDist, maxDist);
            if (rect.Contains(pt) && Math.Abs((end.X - start.X) * (start.Y - pt.Y) - (start.X - pt.X) * (end.Y - start.Y)) / dist <= maxDist)
                return true;
            return false;
        }
        /// <summary>
        /// Determines distance between point and line in two-dimensional space
        /// <param name="pt">Initial point</param>
        /// <param name="linePt1">One of the line's points</param>
        /// <param name="linePt2">Another line's point</param>
        /// <returns>Signed distance between point and line</returns>
        /// </summary>
        private static double CalculateDistance(Point pt, Point linePt1, Point linePt2)
        {
            // Writes the line through both points as A·x + B·y + C = 0, and the sign of the result
            // tells which side pt is on. For the line (0,0)–(10,0) and pt (5,3): A=0, B=−10, C=0,
            // giving −30/10 = −3.
            var A = linePt2.Y - linePt1.Y;
            var B = linePt1.X - linePt2.X;
            var C = linePt2.X * linePt1.Y - linePt1.X * linePt2.Y;

            return (A * pt.X + B * pt.Y + C) / Math.Sqrt(A * A + B * B);
        }
        /// <summary>
        /// Converts PDF point into Windows point
        /// </summary>
        /// <param name="point">PDF point</param>
        /// <returns>Windows point</returns>
        private Point GetWindowsPoint(PDF.Point point)
        {
            // Copies the coordinates without any device mapping, so the result stays in the PDF
            // point's own units.
            return new Point(point.X, point.Y);
        }
        public override void DragStop(Point point)
        {
            // Restores the caption hidden in DragStart. For a LineAnnotationView it then refreshes
            // the measure text before the base editor ends the drag.
            LineAnnotation.ShowCaption = mShowCaptionBeforeDrag;
            (AnnotationView as LineAnnotationView)?.UpdateMeasureText();
            base.DragStop(point);
        }
        public override void Drag(Point point)
        {
            // Offset from the drag origin. Positions are rebuilt from the DragStart copies on each
            // call, so this is the total offset, not a step.
            double dx = point.X - mX0;
            double dy = point.Y - mY0;

            // Shift adds or removes KeepAspectRatio on every move, except when the whole line is
            // being moved.
            if (ShouldShiftChangeDraggingFlags && !CheckDraggingMode(DraggingFlags.MoveLine))
            {
                bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                mDraggingFlags = shiftPressed ? mDraggingFlags | DraggingFlags.KeepAspectRatio : mDraggingFlags & ~DraggingFlags.KeepAspectRatio;
            }
            bool repaintApperance = false;
            var pageRect = new Rect(PageView.RenderSize);

            if ((CheckDraggingMode(DraggingFlags.MovePoint1)) && (!CheckDraggingMode(DraggingFlags.MoveLine)))
            {
                // Point1 is clamped to the page only when Point2 started off the page. Otherwise
                // its offset is applied unclamped.
                if (!pageRect.Contains(mInintialPoint2))
                {
                    // If Point2 is out of boundary itself, check Point1 only:
                    if (pageRect.Left > mInintialPoint1.X + dx)
                        dx = pageRect.Left - mInintialPoint1.X;
                    else if (pageRect.Right < mInintialPoint1.X + dx)
                        dx = pageRect.Right - mInintialPoint1.X;

                    if (pageRect.Top > mInintialPoint1.Y + dy)
                        dy = pageRect.Top - mInintialPoint1.Y;
                    else if (pageRect.Bottom < mInintialPoint1.Y + dy)
                        dy = pageRect.Bottom - mInintialPoint1.Y;
                }
                // With KeepAspectRatio, the new Point1 comes from FindNearestPoint, given the
                // fixed Point2 and the raw cursor. The clamped dx and dy are not used in this
                // case.
                if (CheckDraggingMode(DraggingFlags.KeepAspectRatio))
                {
                    var point1 = PageView.DevicePoint(LineAnnotation.Point2);
                    var newPoint = FindNearestPoint(point1, point);
                    LineAnnotation.Point1 = PageView.UserPoint(newPoint);
                }
                else
                {
                    LineAnnotation.Point1 = PageView.UserPoint(new Point(mInintialPoint1.X + dx, mInintialPoint1.Y + dy));
                }
            }
            else if ((CheckDraggingMode(DraggingFlags.MovePoint2)) && (!CheckDraggingMode(DraggingFlags.MoveLine)))
            {
                // Mirror of the Point1 branch, with the roles of the two end points swapped.
                if (!pageRect.Contains(mInintialPoint1))
                {
                    // If Point1 is out of boundary itself, check Point2 only:
                    if (pageRect.Left > mInintialPoint2.X + dx)
                        dx = pageRect.Left - mInintialPoint2.X;
                    else if (pageRect.Right < mInintialPoint2.X + dx)
                        dx = pageRect.Right - mInintialPoint2.X;

                    if (pageRect.Top > mInintialPoint2.Y + dy)
                        dy = pageRect.Top - mInintialPoint2.Y;
                    else if (pageRect.Bottom < mInintialPoint2.Y + dy)
                        dy = pageRect.Bottom - mInintialPoint2.Y;
                }

                if (CheckDraggingMode(DraggingFlags.KeepAspectRatio))
                {
                    var point1 = PageView.DevicePoint(LineAnnotation.Point1);
                    var newPoint = FindNearestPoint(point1, point);
                    LineAnnotation.Point2 = PageView.UserPoint(newPoint);
                }
                else
                {
                    LineAnnotation.Point2 = PageView.UserPoint(new Point(mInintialPoint2.X + dx, mInintialPoint2.Y + dy));
                }
            }
            else if ((mDraggingFlags & ~DraggingFlags.KeepAspectRatio) == DraggingFlags.MovePoint3 || (mDraggingFlags & ~DraggingFlags.KeepAspectRatio) == DraggingFlags.MovePoint4)
            {
                // KeepAspectRatio is masked out of the test above, so holding Shift does not block
                // leader dragging. The new leader length is the saved length minus the cursor's
                // signed distance, in user units, from the line through the saved LeaderPoint1 and
                // LeaderPoint2. A saved length of 20 and a distance of −5 give 25.
                PDF.Point endPoint = PageView.UserPoint(point);
                PDF.Point annotPoint = PageView.UserPoint(mInintialPoint3);
                PDF.Point leaderPoint = PageView.UserPoint(mInintialPoint4);
                Point windowEndPoint = GetWindowsPoint(endPoint);
                Point windowLeaderPoint = GetWindowsPoint(annotPoint);
                Point windowAnnotPoint = GetWindowsPoint(leaderPoint);
                double newLength = mInitialLeaderLinesLength - CalculateDistance(windowEndPoint, windowLeaderPoint, windowAnnotPoint);
                LineAnnotation.LeaderLinesLength = newLength;
            }
            else
            {
                // Moving the whole annotation
                if (!PageView.Viewport.Contains(PageView.GetAnnotationRect(Annotation)))
                {
                    // Set when the annotation's rect is not fully inside the viewport. The content
                    // is then invalidated after arranging.
                    repaintApperance = true;
                }

                // Each axis is clamped so the line keeps at least one end on the page; the left
                // test uses the larger X. With page left 0, ends at X 50 and 100, and dx −150:
                // 100−150 < 0, so dx becomes −100 and the ends land at −50 and 0.
                if (pageRect.Left > Math.Max(mInintialPoint1.X, mInintialPoint2.X) + dx)
                    dx = pageRect.Left - Math.Max(mInintialPoint1.X, mInintialPoint2.X);
                else if (pageRect.Right < Math.Min(mInintialPoint1.X, mInintialPoint2.X) + dx)
                    dx = pageRect.Right - Math.Min(mInintialPoint1.X, mInintialPoint2.X);

                if (pageRect.Top > Math.Max(mInintialPoint1.Y, mInintialPoint2.Y) + dy)
                    dy = pageRect.Top - Math.Max(mInintialPoint1.Y, mInintialPoint2.Y);
                else if (pageRect.Bottom < Math.Min(mInintialPoint1.Y, mInintialPoint2.Y) + dy)
                    dy = pageRect.Bottom - Math.Min(mInintialPoint1.Y, mInintialPoint2.Y);

                LineAnnotation.Point1 = PageView.UserPoint(new Point(mInintialPoint1.X + dx, mInintialPoint1.Y + dy));
                LineAnnotation.Point2 = PageView.UserPoint(new Point(mInintialPoint2.X + dx, mInintialPoint2.Y + dy));
            }

            // The view is told about the drag with the current flags, then rearranged so it
            // reflects the new points.
            AnnotationView.OnDragging(mDraggingFlags, false, false);

            PageView.ArrangeAnnotationView(AnnotationView);

            if (repaintApperance)
            {
                AnnotationView.InvalidateContent();
            }
        }
        public override void SnapTo(Point point, Point matchPoint, DraggingEventArgs args)
        {
            // Snapping applies only to whole-line moves. It places the annotation rect's top-left
            // corner at point.
            if (CheckDraggingMode(DraggingFlags.MoveLine))
            {
                var annotRect = PageView.GetAnnotationRect(AnnotationView.Annotation);
                annotRect.X = point.X;
                annotRect.Y = point.Y;
                PageView.SetAnnotationRect(AnnotationView, annotRect);
            }
        }
        /// <summary>
        /// Line ending style for this line. Line ending styles specify how to draw the line endings when line is drawn on the device.  
        /// </summary>
        public LineEnding LineEnding1
        {
            get
            {
                return LineAnnotation.LineEnding1;
            }
            set
            {
                LineAnnotation.LineEnding1 = value;
                // Redraws the view so the new ending style appears at once.
                AnnotationView.InvalidateContent();
            }
        }

        /// <summary>
        /// Line ending style for this line. Line ending styles specify how to draw the line endings when line is drawn on the device.  
        /// </summary>
        public LineEnding LineEnding2
        {
            get
            {
                return LineAnnotation.LineEnding2;
            }
            set
            {
                LineAnnotation.LineEnding2 = value;
                AnnotationView.InvalidateContent();
            }
        }
        public override Cursor QueryCursor(Point point)
        {
            if (!IsDragging)
            {
                // Outside a drag the hit test is repeated. When its flags lack the MoveLine bit,
                // null is returned; otherwise the base cursor is used.
                var flags = GetDraggingFlags(point, AnnotationView.PagePresentationView.GetAnnotationRect(AnnotationView.Annotation), false);
                // Moving line has no cursor, default would be show instead
                if ((flags & DraggingFlags.MoveLine) == 0)
                    return null;
            }
            return base.QueryCursor(point);
        }
    }
}
