/*
 * Lets the user draw and edit polyline-style annotations on a page with the mouse. While creating,
 * each click commits a vertex and a rubber-band next vertex follows the pointer. While editing, a
 * press near an existing vertex drags just that vertex, and a press elsewhere inside the padded
 * bounds moves the whole shape. mVertices holds a device-space copy of the annotation's vertices,
 * reloaded from the annotation at DragStart and DragStop, and GetDraggingFlags records which
 * vertex Drag will move. ResizeMode None follows the vertex-editing path; any other mode follows
 * the creation path, which ends on a double click on the last vertex or on a subclass check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    internal abstract class BasePolylineBoundingBoxEditor : AnnotationBoundingBoxEditor
    {
        /// <summary>
        /// Win32 call that returns the system double-click interval in milliseconds;
        /// ShouldStopDragging compares click timestamp differences against it.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();


        protected abstract PDF.BasePolylineAnnotation BasePolylineAnnotation
        {
            get;
        }

        protected abstract BasePolylineAnnotationView BasePolylineAnnotationView { get; }

        protected int NumberOfVertices
        {
            get
            {
                return mVertices.Count;
            }
        }

        protected Point InitialVertex
        {
            get
            {
                return mVertices[0];
            }
        }

        private Point NextVertex
        {
            get { return mNextVertex; }
            // Setting the rubber-band vertex also pushes it, converted to user units, to the
            // annotation so the preview segment follows.
            set
            {
                mNextVertex = value;
                BasePolylineAnnotation.SetNextVertex(PageView.UserPoint(mNextVertex));
            }
        }

        /// <summary>
        /// Device-space vertices. They match the annotation only after InitVertices, or while
        /// creation appends clicked points.
        /// </summary>
        private List<Point> mVertices = new List<Point>();
        /// <summary>
        /// Index of the vertex picked by GetDraggingFlags for dragging; -1 means none, and DragStop
        /// resets it.
        /// </summary>
        private int mMovingVertexIndex = -1;
        private Point mNextVertex;
        /// <summary>
        /// Timestamp of the previous click, used to detect the double click that ends creation.
        /// </summary>
        private int mLastClickTimestamp;
        /// <summary>
        /// Latest computed pointer position for the vertex being moved or added; StartNewLine
        /// commits it.
        /// </summary>
        private Point currentPoint;

        /// <summary>
        /// Commits the rubber-band vertex at the last computed position and starts a new segment
        /// from there. The guard skips a click that lands back on the only vertex, so no
        /// zero-length first segment is made. mX0/mY0 are reset so that later drag deltas are
        /// measured from the new vertex.
        /// </summary>
        public void StartNewLine()
        {
            if (NumberOfVertices == 1 && currentPoint.Equals(InitialVertex))
            {
                return;
            }
            BasePolylineAnnotation.CommitNextVertex();
            mVertices.Add(currentPoint);
            NextVertex = currentPoint;
            mX0 = currentPoint.X;
            mY0 = currentPoint.Y;
        }

        /// <summary>
        /// For an existing annotation the vertex cache is loaded before the base call. For a new
        /// one (no view yet), the start point becomes the first vertex only after the base accepts
        /// the drag.
        /// </summary>
        public override bool DragStart(UIElement page, Point point)
        {
            var defaultBB = AnnotationView == null;
            if (!defaultBB)
            {
                InitVertices();
            }
            if (!base.DragStart(page, point))
            {
                return false;
            }
            if (defaultBB)
            {
                OnNewAnnotationDragStart(point);
            }
            return true;
        }

        public override DraggingFlags GetDraggingFlags(Point currentPoint, Rect annotationBox, bool newAnnotation = false)
        {
            if (newAnnotation)
            {
                return DraggingFlags.MovePoint1;
            }
            // The vertex count check must stay before IsPointInBoundingBox, which reads the first
            // vertex and would throw on an empty list.
            if (AnnotationView.IsReadOnly || AnnotationView.IsLocked ||
                NumberOfVertices == 0 || !IsPointInBoundingBox(currentPoint))
            {
                return DraggingFlags.Empty;
            }
            // During a drag the chosen vertex stays locked, even if the pointer passes near
            // another vertex.
            if (IsDragging && mMovingVertexIndex >= 0)
            {
                return DraggingFlags.MovePoint1;
            }

            // Takes the first vertex whose squared distance is below the squared radius, which
            // avoids a square root. With maxDist 5, a pointer 3 px right and 3 px below vertex 2
            // gives 18 < 25, so vertex 2 becomes the moving vertex.
            var maxDist = GetMaxDist();
            var sqrDist = maxDist * maxDist;
            for (var i = 0; i < NumberOfVertices; i++)
            {
                var vertex = mVertices[i];
                
                var dx = vertex.X - currentPoint.X;
                var dy = vertex.Y - currentPoint.Y;
                if (dx * dx + dy * dy < sqrDist)
                {
                    mMovingVertexIndex = i;
                    return DraggingFlags.MovePoint1;
                }
            }
            return DraggingFlags.Move;
        }

        public override void Drag(Point current_point)
        {
            // Whole-shape moves are handed to the base editor unchanged.
            if (mDraggingFlags == DraggingFlags.Move || mDraggingFlags == (DraggingFlags.Move | DraggingFlags.KeepAspectRatio))
            {
                base.Drag(current_point);
                return;
            }
            // Holding Shift adds KeepAspectRatio, which switches the new position to
            // FindNearestPoint snapping; releasing Shift removes it.
            if (ShouldShiftChangeDraggingFlags)
            {
                var shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                mDraggingFlags = shiftPressed ? mDraggingFlags | DraggingFlags.KeepAspectRatio : mDraggingFlags & ~DraggingFlags.KeepAspectRatio;
            }

            bool invalidateAnnotationView;
            invalidateAnnotationView = false;
            // Deltas are measured from mX0/mY0, which StartNewLine resets to the latest committed
            // vertex.
            var deltaX = current_point.X - mX0;
            var deltaY = current_point.Y - mY0;
            var oldAnnotationViewRect = PageView.GetAnnotationRect(Annotation);
            if (ResizeMode == ResizeMode.None)
            {
                // Snap reference is the previous vertex; for vertex 0 it is the next one, or
                // vertex 0 itself if it is alone. mVertices is not updated during the drag, so the
                // original position plus the total delta gives the current position.
                var pt = mMovingVertexIndex == 0 ? (NumberOfVertices > 1 ? mVertices[1] : mVertices[0]) : mVertices[mMovingVertexIndex - 1];
                currentPoint = CheckDraggingMode(DraggingFlags.KeepAspectRatio) ?  FindNearestPoint(pt, current_point) : new Point(mVertices[mMovingVertexIndex].X + deltaX, mVertices[mMovingVertexIndex].Y + deltaY);
                BasePolylineAnnotation.SetVertex(mMovingVertexIndex, PageView.UserPoint(currentPoint));
            }
            else
            {
                // While creating, the rubber-band vertex is offset from NextVertex, or snapped
                // relative to the last committed vertex when Shift is held.
                currentPoint = CheckDraggingMode(DraggingFlags.KeepAspectRatio) ? FindNearestPoint(mVertices.Last(), current_point) : new Point(NextVertex.X + deltaX, NextVertex.Y + deltaY);
                BasePolylineAnnotation.SetNextVertex(PageView.UserPoint(currentPoint));
            }
            var newAnnotationViewRect = PageView.GetAnnotationRect(Annotation);
            // An explicit repaint is requested when the annotation's rect leaves the viewport or
            // does not change at all.
            if (!PageView.Viewport.Contains(newAnnotationViewRect) || oldAnnotationViewRect == newAnnotationViewRect)
            {
                invalidateAnnotationView = true;
            }
            AnnotationView.OnDragging(mDraggingFlags, false, false);
            PageView.ArrangeAnnotationView(AnnotationView);
            if (invalidateAnnotationView)
            {
                AnnotationView.InvalidateContent();
            }
        }

        /// <summary>
        /// Editing (ResizeMode None) ends on the first release. In creation, a click on the only
        /// vertex is ignored but timestamped. A click on the last vertex within the double-click
        /// time finishes: clicks at 1000 and 1300 ms with a 500 ms setting give 300 ≤ 500. Any
        /// other click is left to OnShouldStopDragging.
        /// </summary>
        public override bool ShouldStopDragging(Point currentPoint, int clickTimestamp)
        {
            if (ResizeMode == ResizeMode.None)
            {
                return true;
            }
            if (NumberOfVertices == 1 && currentPoint.Equals(InitialVertex))
            {
                mLastClickTimestamp = clickTimestamp;
                return false;
            }
            if (currentPoint.Equals(mVertices[mVertices.Count - 1])
                && clickTimestamp - mLastClickTimestamp <= GetDoubleClickTime())
            {
                return true;
            }
            mLastClickTimestamp = clickTimestamp;
            return OnShouldStopDragging(currentPoint);
        }

        /// <summary>
        /// Hook for subclasses to end creation on their own gesture; the default keeps drawing.
        /// </summary>
        protected virtual bool OnShouldStopDragging(Point currentPoint)
        {
            return false;
        }

        /// <summary>
        /// Finalises creation in Free mode, then reloads the cache from the annotation so a later
        /// edit starts from the stored vertices.
        /// </summary>
        public override void DragStop(Point point)
        {
            if (ResizeMode == ResizeMode.Free)
            {
                BasePolylineAnnotation.FinishNewAnnotation();
            }
            InitVertices();
            mMovingVertexIndex = -1;
            // If the annotation is a dimension it needs to update its text.
            var dimension = Annotation as PDF.BasePolylineAnnotation;
            if (dimension != null && dimension.IsDimension)
            {
                dimension.Contents = dimension.GetDimension();
            }
            base.DragStop(point);
        }

        public override Cursor QueryCursor(Point point)
        {
            // Returns no cursor unless the flags computed for the pointer include a resize flag.
            if ((GetDraggingFlags(point, AnnotationView.PagePresentationView.GetAnnotationRect(AnnotationView.Annotation), false) & DraggingFlags.AllResizeFlags) == 0)
            {
                return null;
            }
            return base.QueryCursor(point);
        }

        /// <summary>
        /// Hit radius for vertices: half the border width in device pixels, with a minimum of 5. It
        /// is measured as the distance between the device images of (0,0) and (0,BorderWidth), so
        /// rotation does not change it. A border spanning 30 device pixels gives 15; one spanning 4
        /// gives 5.
        /// </summary>
        protected double GetMaxDist()
        {
            var p0 = PageView.DevicePoint(new PDF.Point(0, 0));
            var p1 = PageView.DevicePoint(new PDF.Point(0, Annotation.BorderWidth));
            var correctBorderWidth = Math.Sqrt(Math.Pow(p0.X - p1.X, 2) + Math.Pow(p0.Y - p1.Y, 2));
            return Math.Max(5, correctBorderWidth / 2);
        }

        private void InitVertices()
        {
            mVertices.Clear();
            foreach (var vertex in BasePolylineAnnotation.Vertices)
            {
                mVertices.Add(PageView.DevicePoint(vertex));
            }
        }

        private void OnNewAnnotationDragStart(Point point)
        {
            mVertices.Add(point);
            NextVertex = point;
        }

        /// <summary>
        /// Axis-aligned box of all cached vertices, padded by 5 pixels on each side; it needs at
        /// least one vertex.
        /// </summary>
        private bool IsPointInBoundingBox(Point pt)
        {
            var topLeft = mVertices[0];
            var botRight = mVertices[0];
            foreach (var p in mVertices)
            {
                topLeft.X = Math.Min(topLeft.X, p.X);
                topLeft.Y = Math.Min(topLeft.Y, p.Y);
                botRight.X = Math.Max(botRight.X, p.X);
                botRight.Y = Math.Max(botRight.Y, p.Y);
            }
            var rect = new Rect(topLeft, botRight);
            rect.Inflate(5, 5);
            return rect.Contains(pt);
        }
    }
}
