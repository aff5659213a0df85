/*
 * Draws the selection outline and manipulation handles for a page element into a WPF
 * DrawingContext. Highlight maps the element's bounding-box corners through a PDF transform into
 * device points. It draws alignment guides during a drag, then an outline pushed outward by half a
 * handle size. The outline is a pixel-snapped rectangle when the box is axis-aligned and a closed
 * quadrilateral otherwise, with an optional second pen just inside it. Handle drawings and the
 * guide pen are read from ElementSelection. The handles are rotated, and mirrored if needed, to
 * follow the element's orientation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PDF;
using PDF.Core.PageContent;
using PDF.DevUI.Controls;
using PDF.DevUI.Pdf.Edit.PageContent;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Vector = System.Windows.Vector;

namespace PDF.Controls.Editing.Utils
{
    internal static class LayoutElementHighlighter
    {
        /// <summary>
        /// dragMode limits what is drawn: alignment guides appear only while dragging, resize
        /// handles only for Resizing or None, and the rotation handle only for Rotating or None.
        /// </summary>
        public static void Highlight(DrawingContext context, PDF.Rect boundingBox, PDF.Matrix transform, System.Windows.Media.Pen primaryPen,
                            System.Windows.Media.Pen? secondaryPen,
                            bool drawHorizontalResizingHandles, bool drawVerticalResizingHandles, bool drawRotationHandle, PageElementDragHandler.DragMode dragMode)
        {
            // Corner naming in device space: dpt00 is bottom-left, dpt11 bottom-right, dpt12
            // top-left and dpt21 top-right of the PDF box.
            var dpt00 = transform.ConvertPoint(new PDF.Point(boundingBox.Left(), boundingBox.Bottom()));
            var dpt11 = transform.ConvertPoint(new PDF.Point(boundingBox.Right(), boundingBox.Bottom()));
            var dpt12 = transform.ConvertPoint(new PDF.Point(boundingBox.Left(), boundingBox.Top()));
            var dpt21 = transform.ConvertPoint(new PDF.Point(boundingBox.Right(), boundingBox.Top()));

            // Skips drawing entirely when either side of the box exceeds 1,000,000 device units.
            if (System.Math.Max(PDF.Core.Math.Distance(dpt00, dpt11), PDF.Core.Math.Distance(dpt00, dpt12)) > 1000000)
                return; // don't draw very big bounding boxes

            System.Windows.Point pt0 = new System.Windows.Point(dpt00.X, dpt00.Y);
            System.Windows.Point pt1 = new System.Windows.Point(dpt11.X, dpt11.Y);
            System.Windows.Point pt2 = new System.Windows.Point(dpt12.X, dpt12.Y);
            System.Windows.Point pt3 = new System.Windows.Point(dpt21.X, dpt21.Y);

            bool hasResizingHandles = drawHorizontalResizingHandles || drawVerticalResizingHandles || drawRotationHandle;
            // Half the larger handle dimension, e.g. a 8×10 handle gives 5, so handles centred on
            // the shifted corners sit outside the element; zero when no handles are drawn.
            double ofs = hasResizingHandles ? System.Math.Max(ElementSelection.ResizingHandle.Bounds.Width, ElementSelection.ResizingHandle.Bounds.Height) / 2 : 0;

            if (dragMode != PageElementDragHandler.DragMode.None && ElementSelection.AlignmentGuidesPen is not null)
            {
                // Guides use the unshifted corners and start ofs beyond them, so they must be
                // built before the corners move below.
                var guidesGeom = GetGuidelinesGeometry(pt0, pt1, pt2, pt3, ofs);
                context.DrawGeometry(null, ElementSelection.AlignmentGuidesPen, guidesGeom);
            }

            #region Draw outer rectangle

            System.Windows.Media.PathGeometry existPathGeometry = new();

            // Corners are passed in perimeter order (BL, BR, TR, TL), which the helper relies on
            // to test that adjacent sides are horizontal or vertical.
            Rect? optPureRect = IntegralRectFromPoints(pt0, pt1, pt3, pt2);
            var v = transform.ConvertVector(new PDF.Point(0, 1));
            var p = transform.ConvertVector(new PDF.Point(1, 0));
            Vector perpVector = new Vector(v.X, v.Y);
            Vector parVector = new Vector(p.X, p.Y);

            perpVector.Normalize();
            parVector.Normalize();

            // Each corner moves ofs outward along both unit box axes, keeping the shape for the
            // non-rectangular path consistent with the inflated rectangle.
            pt0 += ofs * (-perpVector - parVector);
            pt1 += ofs * (-perpVector + parVector);
            pt2 += ofs * (perpVector - parVector);
            pt3 += ofs * (perpVector + parVector);

            if (optPureRect is Rect pureRect)
            {
                pureRect = Rect.Inflate(pureRect, ofs, ofs);

                if (secondaryPen is not null)
                    context.DrawRectangle(null, secondaryPen, Rect.Inflate(pureRect, -0.5 * (primaryPen.Thickness + secondaryPen.Thickness), -0.5 * (primaryPen.Thickness + secondaryPen.Thickness)));

                existPathGeometry.AddGeometry(new RectangleGeometry(pureRect));
            }
            else
            {
                if (secondaryPen is not null)
                {
                    PathFigure outerFigure = new();
                    // Same inward inset as the rectangle case, applied along the box axes of each
                    // corner, so it works for rotated or skewed boxes.
                    outerFigure.StartPoint = pt0 + (primaryPen.Thickness + secondaryPen.Thickness) / 2 * (parVector + perpVector);
                    outerFigure.IsClosed = true;
                    outerFigure.Segments.Add(new LineSegment(pt1 + (primaryPen.Thickness + secondaryPen.Thickness) / 2 * (-parVector + perpVector), true));
                    outerFigure.Segments.Add(new LineSegment(pt3 + (primaryPen.Thickness + secondaryPen.Thickness) / 2 * (-parVector - perpVector), true));
                    outerFigure.Segments.Add(new LineSegment(pt2 + (primaryPen.Thickness + secondaryPen.Thickness) / 2 * (parVector - perpVector), true));

                    PathGeometry outerGeometry = new();
                    outerGeometry.Figures.Add(outerFigure);
                    context.DrawGeometry(null, secondaryPen, outerGeometry);
                }

                PathFigure existFigure = new();
                existFigure.StartPoint = pt0;
                existFigure.IsClosed = true;
                existFigure.Segments.Add(new LineSegment(pt1, true));
                existFigure.Segments.Add(new LineSegment(pt3, true));
                existFigure.Segments.Add(new LineSegment(pt2, true));

                existPathGeometry.Figures.Add(existFigure);
            }

            context.DrawGeometry(null, primaryPen, existPathGeometry);

            #endregion

            if (hasResizingHandles)
            {
                Vector rotationVec = perpVector;
                double rotationVecY = rotationVec.Y;
                if (rotationVecY < -1.0) rotationVecY = -1.0; else if (rotationVecY > 1.0) rotationVecY = 1.0;

                var handleMatrix = System.Windows.Media.Matrix.Identity;
                // Normalizing a zero vector yields NaN, so a degenerate transform leaves the
                // handles unrotated.
                if (!double.IsInfinity(rotationVecY) && !double.IsNaN(rotationVecY)) // if zero vector, don't touch the rotation
                {
                    // Example: perpVector (0,-1), PDF up drawn as screen up, gives acos(-1)=180,
                    // plus 180 = 360, i.e. no rotation; perpVector (1,0) gives 90, negated to -90,
                    // plus 180 = 90.
                    var angleDeg = 180.0 / System.Math.PI * System.Math.Acos(rotationVecY);
                    if (rotationVec.X > 0.0) angleDeg = -angleDeg;
                    angleDeg += 180;
                    handleMatrix.Rotate(angleDeg);

                    Vector vec2 = parVector;
                    // A positive cross product of the x and y axis directions means the transform
                    // mirrors the page. For example, par (1,0) with perp (0,1) gives 1, so the
                    // handle is flipped horizontally before rotating.
                    var isLeftOriented = vec2.X * rotationVec.Y - vec2.Y * rotationVec.X > 0;
                    if (isLeftOriented)
                        handleMatrix.ScalePrepend(-1, 1);
                }

                // Midpoint of the top edge; it holds one vertical resize handle and anchors the
                // rotation handle.
                var verticalHandlePt = pt2 + (pt3 - pt2) * 0.5;
                if (dragMode == PageElementDragHandler.DragMode.Resizing || dragMode is PageElementDragHandler.DragMode.None)
                {
                    if (drawVerticalResizingHandles && drawHorizontalResizingHandles)
                    {
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt0);
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt1);
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt2);
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt3);
                    }
                    if (drawHorizontalResizingHandles)
                    {
                        // Midpoints of the left and right edges, for horizontal resizing.
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt0 + (pt2 - pt0) * 0.5);
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt3 + (pt1 - pt3) * 0.5);
                    }
                    if (drawVerticalResizingHandles)
                    {
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, verticalHandlePt);
                        // Midpoint of the bottom edge.
                        DrawHandle(context, ElementSelection.ResizingHandle, handleMatrix, pt1 + (pt0 - pt1) * 0.5);
                    }
                }
                if (drawRotationHandle)
                {
                    if (dragMode == PageElementDragHandler.DragMode.Rotating || dragMode is PageElementDragHandler.DragMode.None)
                    {
                        double rotatorLen = 40;
                        var rotatorPt = verticalHandlePt + rotatorLen * rotationVec;
                        // The handle sits 40 units beyond the top edge along the element's up
                        // direction. The connecting line stops half the handle height short of
                        // that point, so it meets the handle's edge rather than its centre.
                        var rotatorLine = new System.Windows.Media.LineGeometry(verticalHandlePt, verticalHandlePt + (rotatorLen - ElementSelection.RotationHandle.Bounds.Height * 0.5) * rotationVec);
                        context.DrawGeometry(null, primaryPen, rotatorLine);
                        DrawHandle(context, ElementSelection.RotationHandle, handleMatrix, rotatorPt);
                    }
                }
            }
        }

        // Expects the matrix to be already initialized with rotation
        private static void DrawHandle(DrawingContext context, System.Windows.Media.Drawing handleDrawing, System.Windows.Media.Matrix matrix, Point centerPos)
        {
            // Rounding the centre to whole device units keeps handles pixel-aligned.
            // TranslatePrepend moves the drawing's own bounds centre to the origin before the
            // given rotation. Translate then moves it onto centerPos, and Pop undoes the pushed
            // transform.
            var bounds = handleDrawing.Bounds;
            centerPos.X = System.Math.Round(centerPos.X);
            centerPos.Y = System.Math.Round(centerPos.Y);
            matrix.TranslatePrepend(-0.5 * (bounds.Left + bounds.Right), -0.5 * (bounds.Top + bounds.Bottom));
            matrix.Translate(centerPos.X, centerPos.Y);
            context.PushTransform(new System.Windows.Media.MatrixTransform(matrix));
            context.DrawDrawing(handleDrawing);
            context.Pop();
        }

        /// <summary>
        /// Returns a rectangle only when the rounded corners, taken in perimeter order, form an
        /// axis-aligned rectangle in either orientation. Example: (10.4,20.6), (50.2,20.6),
        /// (50.2,80.3), (10.4,80.3) round to y0==y1, x1==x2, y2==y3, x3==x0, giving Rect
        /// (10,21)-(50,80). Any rotated corner returns null.
        /// </summary>
        private static Rect? IntegralRectFromPoints(Point pt0, Point pt1, Point pt2, Point pt3)
        {
            var x0 = System.Math.Round(pt0.X);
            var y0 = System.Math.Round(pt0.Y);
            var x1 = System.Math.Round(pt1.X);
            var y1 = System.Math.Round(pt1.Y);
            var x2 = System.Math.Round(pt2.X);
            var y2 = System.Math.Round(pt2.Y);
            var x3 = System.Math.Round(pt3.X);
            var y3 = System.Math.Round(pt3.Y);

            if (x0 == x1)
            {
                if (y1 != y2 || x2 != x3 || y3 != y0)
                    return null;
            }
            else if (y0 == y1)
            {
                if (x1 != x2 || y2 != y3 || x3 != x0)
                {
                    return null;
                }
            }
            else
                return null;

            // pt0 and pt2 are opposite corners, so they span the whole rectangle whatever the
            // box's orientation.
            return new Rect(new Point(x0, y0), new Point(x2, y2));
        }


        /// <summary>
        /// Parameters arrive as bottom-left, bottom-right, top-left, top-right. The first direction
        /// extends the bottom and top edges past both ends. The second extends the left and right
        /// edges. Each of the eight segments starts offset beyond its corner and runs 100000 units
        /// outward.
        /// </summary>
        private static PathGeometry GetGuidelinesGeometry(Point dpt11, Point dpt21, Point dpt12, Point dpt22, double offset)
        {
            var pg = new PathGeometry();

            const double maxLen = 100000;
            Point from;
            Point to;

            Vector v;
            v = dpt21 - dpt11;
            v.Normalize();
            from = dpt21 + offset * v; to = from + maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt11 - offset * v; to = from - maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt22 + offset * v; to = from + maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt12 - offset * v; to = from - maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));

            v = dpt12 - dpt11;
            v.Normalize();
            from = dpt12 + offset * v; to = from + maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt11 - offset * v; to = from - maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt22 + offset * v; to = from + maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));
            from = dpt21 - offset * v; to = from - maxLen * v;
            pg.AddGeometry(new LineGeometry(from, to));

            return pg;
        }
    }
}
