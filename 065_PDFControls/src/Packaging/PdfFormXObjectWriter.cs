/*
 * Turns a WPF Drawing into a PDF form XObject. Commit writes the drawing into a
 * PdfContentStreamWriter through the Convert overloads, which walk groups recursively, emit paths
 * for geometries and commit each image as its own image XObject. While converting, transparency
 * states and image references are gathered into ExtGState and XObject dictionaries under generated
 * names that the content stream refers to. Commit then puts them in the form's Resources with the
 * bounding box, the optional matrix and any piece info, and adds or replaces the object in the
 * document.
 */
using PDF;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDF.Controls.Packaging
{
    public partial class PdfFormXObjectWriter
    {
        #region Constructors

        public PdfFormXObjectWriter(Document document)
        {
            Document = document;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before Commit; its Bounds becomes the form's BBox.
        /// </summary>
        public Drawing Drawing { get; set; }

        /// <summary>
        /// When set, it is written as /Matrix in the order ScaleX, ShearY, ShearX, ScaleY,
        /// TranslateX, TranslateY; when null the key is left out.
        /// </summary>
        public PDF.Matrix? Matrix { get; set; }

        /// <summary>
        /// When valid, Commit overwrites this object through SetObject; otherwise a new object is
        /// added and its new id is returned.
        /// </summary>
        public ObjectId Id { get; set; }

        #endregion

        #region Commit

        public ObjectId Commit()
        {
            // Drops resources left over from an earlier Commit, so this form lists only what its
            // own content uses.
            GraphicStates = null;
            XObjects = null;
            System.Windows.Rect bounds = Drawing.Bounds;
            PdfContentStreamWriter contentStream = new PdfContentStreamWriter();
            contentStream.SaveState();
            // The matrix (1 0 0 -1 0 2Y+H) maps y to 2Y+H−y, flipping WPF's downward y axis within
            // the same box. With bounds Y=10 and H=20, y=10 maps to 30 and y=30 maps to 10, so the
            // drawing's top lands at the top of the BBox.
            contentStream.ChangeMatrix(new MatrixTransform(1, 0, 0, -1, 0, (2 * bounds.Y) + bounds.Height));
            Convert(contentStream, Drawing);
            contentStream.RestoreState();

            Dictionary header = new Dictionary();
            header.SetNameValue("Type", "XObject");
            header.SetNameValue("Subtype", "Form");
            header.SetValue("FormType", 1);

            // BBox is [left bottom right top]; for bounds (5, 10, 100, 50) it is [5 10 105 60].
            PDF.Array rect = new PDF.Array();
            rect.Append(bounds.X);
            rect.Append(bounds.Y);
            rect.Append(bounds.X + bounds.Width);
            rect.Append(bounds.Y + bounds.Height);
            header.SetValue("BBox", rect);

            if (Matrix.HasValue)
            {
                PDF.Array matrix = new PDF.Array();
                matrix.Append(Matrix.Value.ScaleX);
                matrix.Append(Matrix.Value.ShearY);
                matrix.Append(Matrix.Value.ShearX);
                matrix.Append(Matrix.Value.ScaleY);
                matrix.Append(Matrix.Value.TranslateX);
                matrix.Append(Matrix.Value.TranslateY);
                header.SetValue("Matrix", matrix);
            }

            Dictionary resources = new Dictionary();
            header.SetValue("Resources", resources);

            // Present only when some brush had alpha below 255 during Convert.
            if (GraphicStates != null)
            {
                resources.SetValue("ExtGState", GraphicStates);
                GraphicStates = null;
            }

            if (XObjects != null)
            {
                resources.SetValue("XObject", XObjects);
            }

            // Adds LastModified and PieceInfo only if SetPieceInfo was called earlier.
            CommitPieceInfo(header);

            if (!Id.IsValid())
            {
                return Document.AddObject(header, contentStream.GetBytes(), true);
            }
            else
            {
                return Document.SetObject(Id, header, contentStream.GetBytes(), true);
            }
        }

        /// <summary>
        /// Call before Commit to have the data written. PieceInfo is not reset by Commit, so
        /// entries carry over to later commits of this writer.
        /// </summary>
        public void SetPieceInfo(string productName, Dictionary privateData)
        {
            if (PieceInfo == null)
            {
                PieceInfo = new Dictionary();
            }

            DateTime now = DateTime.Now;
            // PDF date string: "D:" followed by a four-digit year and two-digit month, day, hour,
            // minute and second, taken from local time. Each call refreshes the single
            // LastModified shared by all entries.
            LastModified = string.Format(CultureInfo.InvariantCulture, "D:{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            Dictionary dict = new Dictionary();
            dict.SetStringValue("LastModified", LastModified);
            dict.SetValue("Private", privateData);

            // Stores the timestamp and private data under the product name as the key.
            PieceInfo.SetValue(productName, dict);
        }

        private void CommitPieceInfo(Dictionary header)
        {
            if (PieceInfo == null)
            {
                return;
            }

            header.SetStringValue("LastModified", LastModified);
            header.SetValue("PieceInfo", PieceInfo);
        }

        #endregion

        #region Convert

        /// <summary>
        /// Recursively write drawing to the PDF content stream.
        /// </summary>
        private void Convert(PdfContentStreamWriter contentStream, Drawing drawing)
        {
            // Dispatches by drawing type. Any type not handled below reaches the
            // NotImplementedException at the end.
            if (drawing is GeometryDrawing)
            {
                ConvertGeometryDrawing(contentStream, drawing as GeometryDrawing);
                return;
            }

            if (drawing is DrawingGroup)
            {
                // Children are written in order, so later children are painted over earlier ones.
                foreach (Drawing child in (drawing as DrawingGroup).Children)
                {
                    Convert(contentStream, child);
                }

                return;
            }

            if (drawing is ImageDrawing)
            {
                ImageDrawing image = (ImageDrawing)drawing;
                // A non-bitmap image source becomes null here and is passed on as null.
                BitmapSource bitmapSource = image.ImageSource as BitmapSource;

                Convert(contentStream, bitmapSource, image.Rect);
                return;
            }

            throw new NotImplementedException(string.Format("Can't convert {0} to PDF content", drawing));
        }

        private void Convert(PdfContentStreamWriter contentStream, BitmapSource bitmapSource, System.Windows.Rect rect)
        {
            contentStream.SaveState();

            // Every ImageDrawing commits its own image object, even when several share a source.
            PdfImageXObjectWriter image = new PdfImageXObjectWriter(Document);
            image.BitmapSource = bitmapSource;
            ObjectId id = image.Commit();

            // Combined cm calls apply the later scale to image space first, so unit-square point
            // (u,v) becomes (X+W·u, Y+H−H·v). For rect (5,10,100,50), (0,0) goes to (5,60) and
            // (1,1) to (105,10); together with the form's flip this keeps the image upright.
            contentStream.ChangeMatrix(new TranslateTransform(rect.X, rect.Y + rect.Height));
            contentStream.ChangeMatrix(new ScaleTransform(rect.Width, -rect.Height));

            // Registers the image in this form's XObject resources and paints it through the
            // returned name.
            contentStream.Do(AddXObject(id));
            contentStream.RestoreState();
        }

        private void ConvertGeometryDrawing(PdfContentStreamWriter contentStream, GeometryDrawing drawing)
        {
            // Wrapped in q/Q so the colours, width, cap and alpha set here do not reach sibling
            // drawings.
            contentStream.SaveState();

            bool fill = false;
            bool stroke = false;

            GraphicState gs = null;

            // Only solid colour brushes are painted; any other brush leaves fill false.
            if (drawing.Brush is SolidColorBrush brush)
            {
                contentStream.SetFillColor(brush.Color);
                fill = true;

                if (brush.Color.A != 255)
                {
                    if (gs == null)
                    {
                        gs = new GraphicState();
                    }

                    // Alpha becomes a 0–1 ExtGState value, e.g. A=128 gives 128/255 ≈ 0.502.
                    // Opaque colours add no state.
                    gs.FillAlpha = brush.Color.A / 255.0;
                }
            }

            if (drawing.Pen != null && drawing.Pen.Brush is SolidColorBrush)
            {
                brush = drawing.Pen.Brush as SolidColorBrush;

                contentStream.SetStrokeColor(brush.Color);
                contentStream.LineWidth = drawing.Pen.Thickness;

                // Only the pen's end cap is mapped. Flat and any value not listed become a butt
                // cap.
                switch (drawing.Pen.EndLineCap)
                {
                    case PenLineCap.Flat:
                    default:
                        contentStream.LineCap = Packaging.LineCap.Butt;
                        break;
                    case PenLineCap.Square:
                        contentStream.LineCap = Packaging.LineCap.ProjectingSquare;
                        break;
                    case PenLineCap.Round:
                        contentStream.LineCap = Packaging.LineCap.Round;
                        break;
                }

                stroke = true;

                if (brush.Color.A != 255)
                {
                    if (gs == null)
                    {
                        gs = new GraphicState();
                    }

                    gs.StrokeAlpha = brush.Color.A / 255.0;
                }
            }

            // One ExtGState entry covers both fill and stroke alpha for this drawing.
            if (gs != null)
            {
                contentStream.GraphicState = AddGrapshicState(gs);
            }

            Convert(contentStream, drawing.Geometry, fill, stroke);

            contentStream.RestoreState();
        }

        /// <summary>
        /// Writes the geometry as a path and paints it: filled, stroked, both, or neither (the path
        /// is then only ended). A path geometry's even-odd rule fills by that rule.
        /// </summary>
        private void Convert(PdfContentStreamWriter contentStream, Geometry geometry, bool fill, bool stroke)
        {
            bool evenOdd = false;

            // Rectangles and ellipses are written directly and keep the nonzero rule; only other
            // geometries can set evenOdd.
            if (geometry is RectangleGeometry rectangle)
            {
                contentStream.AddRect(rectangle.Rect);
            }
            else if (geometry is EllipseGeometry ellipse)
            {
                ConvertEllipseGeometry(contentStream, ellipse);
            }
            else
            {
                // Other geometry types are converted into path figures, whose fill rule decides
                // between f/f* and B/B*.
                PathGeometry path = PathGeometry.CreateFromGeometry(geometry);
                evenOdd = path.FillRule == FillRule.EvenOdd;

                foreach (PathFigure figure in path.Figures)
                {
                    Convert(contentStream, figure);
                }
            }

            // Picks B, f, S or n. The stroke operator has no even-odd variant because the fill
            // rule affects only filling.
            if (fill && stroke)
            {
                contentStream.FillAndStrokePath(evenOdd);
            }
            else if (fill)
            {
                contentStream.FillPath(evenOdd);
            }
            else if (stroke)
            {
                contentStream.StrokePath();
            }
            else
            {
                contentStream.SkipPath();
            }
        }

        private void Convert(PdfContentStreamWriter contentStream, PathFigure figure)
        {
            // Each figure starts a new subpath at its start point.
            contentStream.MoveTo(figure.StartPoint.X, figure.StartPoint.Y);

            foreach (PathSegment segment in figure.Segments)
            {
                if (segment is BezierSegment)
                {
                    BezierSegment bezier = segment as BezierSegment;
                    contentStream.CurveTo(bezier.Point1.X, bezier.Point1.Y,
                        bezier.Point2.X, bezier.Point2.Y,
                        bezier.Point3.X, bezier.Point3.Y);
                    continue;
                }

                if (segment is LineSegment)
                {
                    LineSegment line = segment as LineSegment;
                    contentStream.LineTo(line.Point.X, line.Point.Y);
                    continue;
                }

                if (segment is PolyLineSegment)
                {
                    foreach (System.Windows.Point point in (segment as PolyLineSegment).Points)
                    {
                        contentStream.LineTo(point.X, point.Y);
                    }

                    continue;
                }

                // Points are taken in threes: the first two are buffered as control points and the
                // third emits the curve. For p0..p5 this gives c(p0,p1,p2) and then c(p3,p4,p5);
                // one or two trailing points produce no curve.
                if (segment is PolyBezierSegment)
                {
                    PolyBezierSegment polyBezier = segment as PolyBezierSegment;
                    int i = 0;
                    var points = new System.Windows.Point[2];
                    foreach (System.Windows.Point point in polyBezier.Points)
                    {
                        if (i < points.Length)
                        {
                            points[i++] = point;
                        }
                        else
                        {
                            contentStream.CurveTo(points[0].X, points[0].Y,
                                points[1].X, points[1].Y,
                                point.X, point.Y);
                            i = 0;
                        }
                    }

                    continue;
                }

                // Segment types other than the four above stop the conversion with this exception.
                throw new NotImplementedException("Unsupported path segment type");
            }
        }

        /// <summary>
        /// Approximates the ellipse with four cubic Bezier curves.
        /// </summary>
        private void ConvertEllipseGeometry(PdfContentStreamWriter contentStream, EllipseGeometry ellipse)
        {
            // Handle length for a quarter ellipse as a fraction of the radius, 4(√2−1)/3. With a
            // radius of 10, each control point sits about 5.52 from its on-curve point.
            double kappa = 0.552284749831;

            // Starts at the left point and passes through (cx, cy+ry), the right point and (cx,
            // cy−ry) back to the left point, one curve per quadrant, with no close operator.
            contentStream.MoveTo(ellipse.Center.X - ellipse.RadiusX, ellipse.Center.Y);
            contentStream.CurveTo(
                ellipse.Center.X - ellipse.RadiusX,
                ellipse.Center.Y + (ellipse.RadiusY * kappa),
                ellipse.Center.X - (ellipse.RadiusX * kappa),
                ellipse.Center.Y + ellipse.RadiusY,
                ellipse.Center.X,
                ellipse.Center.Y + ellipse.RadiusY);

            contentStream.CurveTo(
                ellipse.Center.X + (ellipse.RadiusX * kappa),
                ellipse.Center.Y + ellipse.RadiusY,
                ellipse.Center.X + ellipse.RadiusX,
                ellipse.Center.Y + (ellipse.RadiusY * kappa),
                ellipse.Center.X + ellipse.RadiusX,
                ellipse.Center.Y);

            contentStream.CurveTo(
                ellipse.Center.X + ellipse.RadiusX,
                ellipse.Center.Y - (ellipse.RadiusY * kappa),
                ellipse.Center.X + (ellipse.RadiusX * kappa),
                ellipse.Center.Y - ellipse.RadiusY,
                ellipse.Center.X,
                ellipse.Center.Y - ellipse.RadiusY);

            contentStream.CurveTo(
                ellipse.Center.X - (ellipse.RadiusX * kappa),
                ellipse.Center.Y - ellipse.RadiusY,
                ellipse.Center.X - ellipse.RadiusX,
                ellipse.Center.Y - (ellipse.RadiusY * kappa),
                ellipse.Center.X - ellipse.RadiusX,
                ellipse.Center.Y);
        }

        #endregion

        #region Resources

        private string AddGrapshicState(GraphicState gs)
        {
            if (GraphicStates == null)
            {
                GraphicStates = new Dictionary();
            }

            // The suffix is the dictionary's Size before this entry is set. Every call builds its
            // own state dictionary, even when alpha values repeat.
            string name = "Gs" + GraphicStates.Size.ToString();

            Dictionary state = new Dictionary();
            state.SetNameValue("Type", "ExtGState");

            // ca sets fill alpha and CA sets stroke alpha; a null value leaves that key out.
            if (gs.FillAlpha != null)
            {
                state.SetValue("ca", gs.FillAlpha.Value);
            }

            if (gs.StrokeAlpha != null)
            {
                state.SetValue("CA", gs.StrokeAlpha.Value);
            }

            GraphicStates.SetValue(name, state);

            return name;
        }

        private string AddXObject(ObjectId id)
        {
            if (XObjects == null)
            {
                XObjects = new Dictionary();
            }

            // Maps the generated name, such as img0, to the image object id; the content stream's
            // Do operator uses this name.
            string name = "img" + XObjects.Size.ToString();
            XObjects.SetValue(name, id);

            return name;
        }

        #endregion

        /// <summary>
        /// Per-drawing alpha values; null means the matching ExtGState key is not written.
        /// </summary>
        protected class GraphicState
        {
            public double? FillAlpha;
            public double? StrokeAlpha;
        }

        #region Variables

        protected Document Document;
        /// <summary>
        /// GraphicStates and XObjects hold the resources of one Commit; PieceInfo lives until the
        /// writer is discarded.
        /// </summary>
        protected Dictionary GraphicStates, XObjects, PieceInfo;

        /// <summary>
        /// Set by SetPieceInfo and copied into the header by CommitPieceInfo.
        /// </summary>
        protected string LastModified;

        #endregion
    }
}
