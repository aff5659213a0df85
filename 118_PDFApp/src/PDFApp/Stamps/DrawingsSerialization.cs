/*
 * Converts WPF drawings to and from a signature record. Vector drawings (DrawingGroup and
 * GeometryDrawing trees) become a tree of ContentObjects whose paths are flat lists of PathPoint,
 * with a segment-type tag on the first point of each segment. Image drawings become base64 PNG.
 * GetAndroidSignatureFromDrawing picks the format by drawing type, wraps the body in an
 * AndroidSignature and returns it as JSON. GetDrawingFromAndroidSignature switches on DocType and
 * rebuilds a drawing by walking the ContentObject tree through CreateDrawing. Both directions flip
 * the Y axis, so stored coordinates run upward from the bottom-left corner.
 */
using MiraLor.Utils;
using Newtonsoft.Json;
using PDFApp.Stamps.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;

namespace PDFApp.Stamps
{
    /// <summary>
    /// Provides services for converting Drawing objects to/from XML and PNG serialized strings
    /// </summary>
    public static class DrawingsSerialization
    {
        #region Constants

        /// <summary>
        /// Tags stored on the first PathPoint of each segment. The reader splits a path's flat
        /// point list at each tagged point and chooses the segment type from the tag.
        /// </summary>
        private const string SegmentTypePolyLineSegment = "poly-line-segment";
        private const string SegmentTypePolyBezierSegment = "poly-bezier-segment";
        private const string SegmentTypeLineSegment = "line-segment";
        private const string SegmentTypeBezierSegment = "bezier-segment";

        /// <summary>
        /// DocType values: PNG holds image bytes as text decoded with Encoding.Default, PNGB64
        /// holds base64 image bytes, and XML holds a serialized SignatureContent. The writer here
        /// produces only PNGB64 and XML.
        /// </summary>
        private const string DocTypePng = "PNG";
        private const string DocTypeXml = "XML";
        private const string DocTypePngBase64 = "PNGB64";

        #endregion

        #region Private methods

        #region NoDesigner

        /// <summary>
        /// Takes the next segment off the front of the list and removes it from the list. The first
        /// point is always taken, tagged or not, followed by every untagged point up to the next
        /// tagged one. For example, tags [poly-line, none, none, bezier, none, none] give points
        /// 0–2 on the first call and 3–5 on the second. The third call returns false once the list
        /// is empty.
        /// </summary>
        private static bool GetNextSegmentPoints(List<PathPoint> pathPoints, out List<PathPoint> segmentPoints)
        {
            segmentPoints = null;

            if (pathPoints.Count < 1)
            {
                return false;
            }

            segmentPoints = pathPoints.TakeWhile(
                (p, idx) => ((idx == 0) && !string.IsNullOrEmpty(p.SegmentType)) || string.IsNullOrEmpty(p.SegmentType)).ToList();
            pathPoints.RemoveRange(0, segmentPoints.Count);
            return segmentPoints.Count > 0;
        }

        /// <summary>
        /// With no transform the stored point is used as it is.
        /// </summary>
        private static Point ConvertPoint(PathPoint pp, Transform t)
        {
            var p = new Point(pp.X, pp.Y);
            return t?.Transform(p) ?? p;
        }

        /// <summary>
        /// Works on a copy, so the caller's DrawingPath keeps its points. The first point of the
        /// first segment also becomes the figure start, returned in firstPoint. An empty list gives
        /// no segments and a start of (0,0). A line segment uses only its first point and a Bezier
        /// its first three, so a Bezier run with fewer than three points throws.
        /// </summary>
        private static List<PathSegment> GetSegmentsFromPathPoints(List<PathPoint> pathPoints, Transform transform, out Point firstPoint)
        {
            List<PathPoint> segmentPoints = null;

            var segments = new List<PathSegment>();

            firstPoint = new Point(0, 0);

            List<PathPoint> tmpPathPoints = new List<PathPoint>(pathPoints);

            while (GetNextSegmentPoints(tmpPathPoints, out segmentPoints))
            {
                PathSegment segment = null;
                var points = segmentPoints.Select(p => ConvertPoint(p, transform)).ToList();

                if (segments.Count < 1)
                {
                    firstPoint = points.First();
                }

                switch (segmentPoints[0].SegmentType)
                {
                    case SegmentTypePolyLineSegment:
                        segment = new PolyLineSegment(points, true);
                        break;
                    case SegmentTypePolyBezierSegment:
                        segment = new PolyBezierSegment(points, true);
                        break;
                    case SegmentTypeLineSegment:
                        segment = new LineSegment(points.First(), true);
                        break;
                    case SegmentTypeBezierSegment:
                        segment = new BezierSegment(points[0], points[1], points[2], true);
                        break;
                    // Any other tag gives a polyline, including no tag at all when the list begins
                    // with an untagged point.
                    default://asume polyline is default
                        segment = new PolyLineSegment(points, true);
                        break;
                }
                if (segment != null)
                {
                    segments.Add(segment);
                }
            }
            return segments;
        }

        /// <summary>
        /// The stored name is matched case-sensitively as InitContentObject writes it, e.g.
        /// "EvenOdd". A missing, null or unparsable name falls back to Nonzero.
        /// </summary>
        private static FillRule GetFillRule(ContentObjectProperty<string> fillRule)
        {
            FillRule fRule;
            if (!Enum.TryParse<FillRule>(fillRule?.Value ?? string.Empty, out fRule))
            {
                fRule = FillRule.Nonzero;
            }
            return fRule;
        }


        /// <summary>
        /// Builds the drawing tree recursively. An object's own fill and stroke colors override the
        /// brush and pen passed down from its parent. An object without them uses the inherited
        /// ones, which are null at the root. Both brushes take the object's opacity, and the pen
        /// gets round caps and joins. The transform is passed unchanged to every child. Names other
        /// than content-group and content-path throw NotImplementedException.
        /// </summary>
        private static Drawing CreateDrawing(ContentObject contentObject, Brush activeBrush, Pen activePen, Transform transform)
        {
            var brush = activeBrush;
            if (contentObject.FillColor != null)
            {
                brush = new SolidColorBrush(contentObject.FillColor.AsRgbColor);
                brush.Opacity = contentObject.Opacity.AsOpacityValue;
            }
            var pen = activePen;
            if (contentObject.StrokeColor != null)
            {
                pen = new Pen(new SolidColorBrush(contentObject.StrokeColor.AsRgbColor) { Opacity = contentObject.Opacity.AsOpacityValue }, contentObject.LineWidth.Value);
                pen.MiterLimit = 0;
                pen.StartLineCap = PenLineCap.Round;
                pen.LineJoin = PenLineJoin.Round;
                pen.EndLineCap = PenLineCap.Round;
            }

            if (contentObject.Name == "content-group")
            {
                var drawingGroup = new DrawingGroup();
                foreach (var cO in contentObject.ContentObjects)
                {
                    drawingGroup.Children.Add(CreateDrawing(cO, brush, pen, transform));
                }

                return drawingGroup;
            }
                
            if (contentObject.Name == "content-path")
            {
                var drawing = new GeometryDrawing();

                drawing.Pen = pen;
                drawing.Brush = brush;
                var geometry = new PathGeometry();
                geometry.FillRule = GetFillRule(contentObject.FillRule);
                
                // Each DrawingPath becomes one open figure. A closed figure was stored with its
                // start point repeated at the end, so it is drawn back to the start by a line
                // segment.
                foreach (var dp in contentObject.DrawingPaths)
                {
                    Point p;
                    var segments = GetSegmentsFromPathPoints(dp.Points, transform, out p);
                    var figure = new PathFigure();
                    figure.Segments = new PathSegmentCollection(segments);
                    figure.StartPoint = p;
                    geometry.Figures.Add(figure);
                }

                drawing.Geometry = geometry;

                return drawing;
            }
            else
            {
                throw new NotImplementedException("Unsupported ContentObject name:" + contentObject.Name);
            }
        }

        /// <summary>
        /// BitmapImage decodes the bytes from a memory stream, and the bitmap is handed to
        /// RubberStampFactory.Create for the returned drawing.
        /// </summary>
        private static Drawing GetDrawingFromPngBytes(byte[] bytes)
        {
            var ms = new MemoryStream(bytes);

            var bitmapSource = new BitmapImage();
            bitmapSource.BeginInit();
            bitmapSource.StreamSource = ms;
            bitmapSource.EndInit();

            return RubberStampFactory.Create(bitmapSource);
        }

        #endregion

        /// <summary>
        /// Create a drawing from the specified serialized signature
        /// </summary>
        /// <param name="signature">signature to be rendered to drawing</param>
        /// <returns>drawing from the signature</returns>
        public static Drawing GetDrawingFromSignatureContent(SignatureContent signature)
        {
            // A null signature, or one with no content objects, gives null. Only the first content
            // object is drawn; the writer stores a single root object there.
            if ((signature == null)|| (signature.ContentObjects.Count < 1))
            {
                return null;
            }

            // The matrix flips Y: a stored point (10, 5) becomes (10, -5), turning the stored
            // upward Y into WPF's downward Y.
            return CreateDrawing(signature.ContentObjects[0], null, null, new MatrixTransform(1, 0, 0, -1, 0, 0));
        }

        /// <summary>
        /// An unknown DocType returns null. A malformed XML body throws from Deserialize, and a bad
        /// base64 body throws from FromBase64String.
        /// </summary>
        public static Drawing GetDrawingFromAndroidSignature(AndroidSignature signature)
        {
            Drawing drawing = null;

            switch (signature.DocType)
            {
                case DocTypePng:
                    drawing = GetDrawingFromPngBytes(Encoding.Default.GetBytes(signature.ContentBody));
                    break;
                case DocTypePngBase64:
                    drawing = GetDrawingFromPngBytes(Convert.FromBase64String(signature.ContentBody));
                    break;
                case DocTypeXml:
                    XmlSerializer xmlIn = new XmlSerializer(typeof(SignatureContent));
                    drawing = GetDrawingFromSignatureContent((SignatureContent)xmlIn.Deserialize(new StringReader(signature.ContentBody)));
                    break;
            }

            return drawing;
        }

        #region Serialize

        /// <summary>
        /// Casts the drawing to ImageDrawing, encodes its image as one PNG frame and returns it as
        /// base64. Any exception yields an empty string, so the signature then carries an empty
        /// body instead of failing.
        /// </summary>
        private static string GetSignaturePngFromDrawing(Drawing drawing)
        {
            string xml = string.Empty;

            try
            {
                MemoryStream ms = new MemoryStream();
                BitmapSource bitmapSource = ((ImageDrawing)drawing).ImageSource as BitmapSource;
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(ms);

                xml = Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception)
            {
                xml = "";
            }

            return xml;
        }

        /// <summary>
        /// Converts a PathSegment to list of PathPoints
        /// </summary>
        /// <param name="segment">Path segment to be converted</param>
        /// <param name="transform">specifies how points are transformed</param>
        /// <returns>List of PathPoints contained within the PathSegment</returns>
        public static List<PathPoint> GetPathPointsFromSegment(PathSegment segment, Transform transform)
        {
            var pathPoints = new List<PathPoint>();
            string segmentType = null;
            PointCollection points;
            if (segment is LineSegment)
            {
                LineSegment lineSegment = (LineSegment)segment;
                points = new PointCollection(new Point[] { lineSegment.Point });
                segmentType = SegmentTypeLineSegment;//signal, that this point must start line segment
            }
            else if (segment is PolyLineSegment)
            {
                points = ((PolyLineSegment)segment).Points;
                segmentType = SegmentTypePolyLineSegment; //signal, that this point must start polyline segment
            }
            else if (segment is PolyBezierSegment)
            {
                points = ((PolyBezierSegment)segment).Points;
                segmentType = SegmentTypePolyBezierSegment;//signal, that this point must start polybezier segment
            }
            else if (segment is BezierSegment)
            {
                BezierSegment bezierSegment = (BezierSegment)segment;
                points = new PointCollection(new Point[] { bezierSegment.Point1, bezierSegment.Point2, bezierSegment.Point3 });
                segmentType = SegmentTypeBezierSegment;//signal, that this point must start bezier segment
            }
            else
            {
                throw new NotImplementedException();
            }

            pathPoints = points?.Select(p =>
            {
                var transformed = transform?.Transform(p) ?? p;
                return new PathPoint
                {
                    X = transformed.X,
                    Y = transformed.Y,
                };
            }).ToList() ?? new List<PathPoint>();

            // An empty segment gives no points and so leaves no tag behind.
            if (pathPoints.Count > 0)
            {
                pathPoints[0].SegmentType = segmentType;
            }

            return pathPoints;
        }


        /// <summary>
        /// Opacity is always stored as 1. Colors come only from a SolidColorBrush; any other brush
        /// type is stored as black. A null pen stores no stroke color or line width, and a null
        /// brush stores no fill. On reading, this lets the object inherit its parent's pen or
        /// brush. The fill rule is stored as its enum name.
        /// </summary>
        public static void InitContentObject(ContentObject contentObject, Pen pen, Brush brush, FillRule fillRule = FillRule.Nonzero)
        {
            var strokeColor = (pen?.Brush as SolidColorBrush)?.Color ?? Colors.Black;
            var fillColor = (brush as SolidColorBrush)?.Color ?? Colors.Black;
            var opacity = 1;
            contentObject.Opacity = new ContentObjectHexProperty { AsOpacityValue = opacity };
            contentObject.StrokeColor = (pen != null) ? new ContentObjectHexProperty { AsRgbColor = strokeColor } : null;
            contentObject.FillColor = (brush != null) ? new ContentObjectHexProperty { AsRgbColor = fillColor } : null;
            contentObject.LineWidth = (pen != null) ? new ContentObjectProperty<double>(pen.Thickness) : null;
            contentObject.FillRule = new ContentObjectProperty<string>(fillRule.ToString());
        }

        /// <summary>
        /// Creates ContentObject from GeometryDrawing
        /// </summary>
        /// <param name="drawing">Drawing to be converted</param>
        /// <returns>Content of the drawing parsed as ContentObject</returns>
        private static ContentObject CreateContentObject(GeometryDrawing drawing, Geometry geometry, Transform transform)
        {
            if ((geometry.Transform != null) && (geometry.Transform != Transform.Identity))
            {
                throw new NotImplementedException();
            }

            var geometryGroup = geometry as GeometryGroup;
            if (geometryGroup != null)
            {
                var contentObject = new ContentObject { Name = "content-group", ContentObjects = new List<ContentObject>() };
                InitContentObject(contentObject, null, null);

                foreach (var g in geometryGroup.Children)
                {
                    contentObject.ContentObjects.Add(CreateContentObject(drawing, g, transform));
                }

                return contentObject;
            }

            if (geometry is StreamGeometry)
            {
                // A StreamGeometry has no readable segments, so it is changed to its flattened
                // path geometry first; this keeps the original stroke path, with arcs and curves
                // as polylines.
                geometry = ((StreamGeometry)geometry).GetFlattenedPathGeometry();
            }

            var pathGeometry = geometry as PathGeometry;
            if (pathGeometry != null)
            {
                var contentObject = new ContentObject { Name = "content-path", DrawingPaths = new List<DrawingPath>() };
                InitContentObject(contentObject, drawing.Pen, drawing.Brush, (geometry as PathGeometry).FillRule);

                foreach (var p in pathGeometry.Figures)
                {
                    var drawingPath = new DrawingPath { Points = new List<PathPoint>() };
                    // The start point goes through a LineSegment, so it is stored tagged
                    // line-segment. For example, a closed figure starting at (0,0) with a polyline
                    // to (5,0) and (5,5), with no transform, is stored as (0,0) line, (5,0)
                    // poly-line, (5,5), (0,0) line. The reader turns the repeated start into a
                    // closing line.
                    var startPoints = GetPathPointsFromSegment(new LineSegment(p.StartPoint, true), transform);
                    var figurePoints = p.Segments.SelectMany(s => GetPathPointsFromSegment(s, transform)).ToList();
                    // The reader takes the first stored point as the figure start, so the start is
                    // written first when the first segment does not begin there.
                    if ((figurePoints.Count < 1) || (figurePoints[0].X != startPoints[0].X) || (figurePoints[0].Y != startPoints[0].Y))
                    {
                        drawingPath.Points.AddRange(startPoints);
                    }
                    drawingPath.Points.AddRange(figurePoints);
                    if (p.IsClosed)
                    {
                        drawingPath.Points.AddRange(startPoints);
                    }

                    contentObject.DrawingPaths.Add(drawingPath);
                }

                return contentObject;
            }

            throw new NotImplementedException("Unsupported geometry type: " + geometry);
        }

        /// <summary>
        /// Creates ContentObject from Drawing
        /// </summary>
        /// <param name="drawing">Drawing to be converted</param>
        /// <returns>Content of the drawing parsed as ContentObject</returns>
        private static ContentObject CreateContentObject(Drawing drawing, Transform transform)
        {
            var drawingGroup = drawing as DrawingGroup;
            if (drawingGroup != null)
            {
                if ((drawingGroup.Transform != null) && (drawingGroup.Transform != Transform.Identity))
                {
                    throw new NotImplementedException();
                }

                var contentObject = new ContentObject { Name = "content-group", ContentObjects = new List<ContentObject>() };
                InitContentObject(contentObject, null, null);

                foreach (var d in drawingGroup.Children)
                {
                    contentObject.ContentObjects.Add(CreateContentObject(d, transform));
                }

                return contentObject;
            }

            var geometryDrawing = drawing as GeometryDrawing;
            if (geometryDrawing != null)
            {
                return CreateContentObject(drawing as GeometryDrawing, (drawing as GeometryDrawing).Geometry, transform);
            }

            throw new NotImplementedException("Unsupported drawing type: " + drawing);
        }

        /// <summary>
        /// Convert a Drawing to the signature
        /// </summary>
        /// <param name="drawing">Drawing to be serialized</param>
        /// <param name="transform">specifies how points are transformed</param>
        /// <returns>Represented drawing as serialized signature</returns>
        public static SignatureContent GetSignatureContentFromDrawing(Drawing drawing, Transform transform)
        {
            var signature = new SignatureContent();

            signature.ContentObjects = new List<ContentObject>();
            signature.Version = "1";
            signature.ContentObjects.Add(CreateContentObject(drawing, transform));
            return signature;
        }

        /// <summary>
        /// Serializes to UTF-8 XML with an empty namespace mapping, so no xmlns attributes are
        /// written. The resulting bytes are read back into a string with Encoding.Default. The
        /// built SignatureContent is also returned through the out parameter.
        /// </summary>
        private static string GetSignatureXmlFromDrawing(Drawing drawing, Transform transform, out SignatureContent signatureContent)
        {
            signatureContent = null;

            signatureContent = GetSignatureContentFromDrawing(drawing, transform);

            UTF8Encoding encoding = new UTF8Encoding();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = encoding;

            MemoryStream stream = new MemoryStream();
            XmlWriter writerXml = XmlWriter.Create(stream, settings);

            // Suppress namespace
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SignatureContent));
            xmlSerializer.Serialize(writerXml, signatureContent, ns);

            return Encoding.Default.GetString(stream.ToArray());
        }

        /// <summary>
        /// The id must parse as a Guid, otherwise Guid.Parse throws. The timestamp is the current
        /// UTC time in Unix form. The sequence number, rotation and user unit get fixed starting
        /// values.
        /// </summary>
        private static AndroidSignature CreateAndroidSignature(string id, string docType, string contentBody)
        {
            var signature = new AndroidSignature();
            signature.SeqNumber = 0;
            signature.Id = Guid.Parse(id);
            signature.CorruptedTimestamp = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow);
            signature.ContentType = "SIGNATURE";
            signature.UserUnit = 1.0d;
            signature.Rotation = 0;
            signature.DocType = docType;
            signature.ContentBody = contentBody;

            return signature;
        }

        /// <summary>
        /// Chooses the body by drawing type: an ImageDrawing is stored as base64 PNG, and a
        /// DrawingGroup or GeometryDrawing as XML with its bounds. For any other type the signature
        /// stays null and the JSON result is "null".
        /// </summary>
        public static string GetAndroidSignatureFromDrawing(Drawing drawing, string id)
        {
            SignatureContent signatureContent;
            AndroidSignature signature = null;

            var imageDrawing = drawing as ImageDrawing;
            if (imageDrawing != null)
            {
                string stampContentPNG = GetSignaturePngFromDrawing(drawing);
                signature = CreateAndroidSignature(id, DocTypePngBase64, stampContentPNG);
            }

            var drawingGroup = drawing as DrawingGroup;
            var geometryDraw = drawing as GeometryDrawing;
            if ((drawingGroup != null) || (geometryDraw != null))
            {
                //transform origin to zero point(bottom left corner)
                var transform = new MatrixTransform(1, 0, 0, -1, -drawing.Bounds.Left, drawing.Bounds.Bottom);
                string stampContentXML = GetSignatureXmlFromDrawing(drawing, transform, out signatureContent);
                signature = CreateAndroidSignature(id, DocTypeXml, stampContentXML);

                signature.LowerLeft = new PathPoint { X = 0, Y = 0 };
                signature.UpperRight = new PathPoint { X = drawing.Bounds.Width, Y = drawing.Bounds.Height };
            }

            return JsonConvert.SerializeObject(signature);
        }

        #endregion

        #endregion
    }
}
