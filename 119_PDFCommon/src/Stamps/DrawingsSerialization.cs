/*
 * Converts signatures between WPF Drawing trees and a serializable model of nested content
 * objects, each path being a flat list of points. A point carrying a segment-type marker starts a
 * new segment. Reading turns an XML body into SignatureContent and then, through CreateDrawing,
 * into DrawingGroup and GeometryDrawing objects, while PNG bodies become an image drawing. Writing
 * walks the drawing and geometry tree with CreateContentObject and flattens each segment with
 * GetPathPointsFromSegment. It inserts each figure's start point, then wraps the XML in a JSON
 * record. The version number tells the reader whether a path's first point is only the figure
 * start.
 */
using Newtonsoft.Json;
using OfficeSuite;
using MiraLor.Utils;
using PDFCommon.Stamps.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;

namespace PDFCommon.Stamps
{
    public static class DrawingsSerialization
    {
        /// <summary>
        /// These marker strings are written on the first point of each segment and read back to
        /// pick the segment class, so writer and reader must use the same values.
        /// </summary>
        private const string SegmentTypePolyLineSegment = "poly-line-segment";
        private const string SegmentTypePolyBezierSegment = "poly-bezier-segment";
        private const string SegmentTypeLineSegment = "line-segment";
        private const string SegmentTypeBezierSegment = "bezier-segment";
        /// <summary>
        /// DocType values decide how the body of a stored signature is decoded.
        /// </summary>
        private const string DocTypePng = "PNG";
        private const string DocTypeXml = "XML";
        private const string DocTypePngBase64 = "PNGB64";

        /// <summary>
        /// The list is consumed from the front. The first point is always taken, whether it has a
        /// marker or not, plus the unmarked points that follow, up to the next marked point.
        /// Markers [line, -, poly, -, -] give runs of 2 and then 3 points. Because the first point
        /// is always taken, every call on a non-empty list makes progress.
        /// </summary>
        private static bool GetNextSegmentPoints(
            List<PathPoint> pathPoints, out List<PathPoint> segmentPoints)
        {
            segmentPoints = null;

            if (pathPoints.Count < 1)
                return false;

            segmentPoints = pathPoints
                .TakeWhile((p, idx) =>
                    (idx == 0 && !String.IsNullOrEmpty(p.SegmentType))
                    || String.IsNullOrEmpty(p.SegmentType))
                .ToList();

            // This removes the run from the caller's list, which is why GetSegmentsFromPathPoints
            // works on a copy.
            pathPoints.RemoveRange(0, segmentPoints.Count);

            return segmentPoints.Count > 0;
        }

        private static Point ConvertPoint(PathPoint pp, System.Windows.Media.Transform t)
        {
            var point = new Point(pp.X, pp.Y);

            if (null != t)
                return t.Transform(point);

            return point;
        }

        /// <summary>
        /// Builds one figure's segments from its points, after transforming each point. The first
        /// point of the first run becomes the figure start. From version 3 on, that point is
        /// removed from the first segment, because the writer inserted it only as the start. Older
        /// data keeps it as part of the segment too. With no points, the start stays at (0,0) and
        /// the list is empty.
        /// </summary>
        private static List<PathSegment> GetSegmentsFromPathPoints(
            int version, List<PathPoint> pathPoints, System.Windows.Media.Transform transform, out Point firstPoint)
        {
            List<PathPoint> segmentPoints = null;
            var segments = new List<PathSegment>();
            firstPoint = new Point(0, 0);
            var pp = new List<PathPoint>(pathPoints);

            while (GetNextSegmentPoints(pp, out segmentPoints))
            {
                PathSegment segment = null;
                List<Point> points = segmentPoints
                    .Select(p => ConvertPoint(p, transform))
                    .ToList();

                if (segments.Count < 1)
                {
                    firstPoint = points.First();

                    if (version >= 3)
                    {
                        points.RemoveAt(0);
                    }
                }


                // The segment class comes from the run's first point; an unmarked or unknown run
                // becomes a polyline. A line uses only its first point, and a Bezier needs three
                // points or indexing fails. Example for version 3: written [S(line), A, B(poly),
                // C] gives start S, LineSegment(A) and PolyLineSegment(B, C).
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
                    default:
                        segment = new PolyLineSegment(points, true);
                        break;
                }

                if (null != segment)
                {
                    segments.Add(segment);
                }
            }

            return segments;
        }

        /// <summary>
        /// A missing or unparsable value falls back to Nonzero. The writer stores
        /// FillRule.ToString(), so "EvenOdd" parses back.
        /// </summary>
        private static System.Windows.Media.FillRule GetFillRule(ContentObjectProperty<string> fillRule)
        {
            if (!Enum.TryParse(fillRule?.Value ?? String.Empty, out System.Windows.Media.FillRule r))
                r = System.Windows.Media.FillRule.Nonzero;

            return r;
        }

        /// <summary>
        /// Builds a drawing recursively from a content object. Fill and stroke are inherited from
        /// the parent unless the object sets its own color, and the object's opacity then applies
        /// to both. The writer sets LineWidth whenever it sets StrokeColor, which the pen
        /// constructor relies on. Names other than group and path throw.
        /// </summary>
        private static System.Windows.Media.Drawing CreateDrawing(int version,
            ContentObject contentObject,
            System.Windows.Media.Brush activeBrush,
            System.Windows.Media.Pen activePen,
            System.Windows.Media.Transform transform)
        {
            var brush = activeBrush;

            if (null != contentObject.FillColor)
            {
                brush = new System.Windows.Media.SolidColorBrush(contentObject.FillColor.AsRgbColor);
                brush.Opacity = contentObject.Opacity.AsOpacityValue;
            }

            var pen = activePen;

            if (null != contentObject.StrokeColor)
            {
                pen = new System.Windows.Media.Pen(
                    new SolidColorBrush(contentObject.StrokeColor.AsRgbColor)
                    { Opacity = contentObject.Opacity.AsOpacityValue },
                    contentObject.LineWidth.Value)
                {
                    MiterLimit = 0,
                    StartLineCap = System.Windows.Media.PenLineCap.Round,
                    LineJoin = System.Windows.Media.PenLineJoin.Round,
                    EndLineCap = System.Windows.Media.PenLineCap.Round
                };
            }

            // Groups written by this class carry no fill or stroke color, so the brush and pen
            // passed in reach the children unchanged; at the top they are null.
            if (contentObject.Name == "content-group")
            {
                var dg = new System.Windows.Media.DrawingGroup();

                foreach (var c in contentObject.ContentObjects)
                {
                    dg.Children.Add(
                        CreateDrawing(version, c, brush, pen, transform));
                }

                return dg;
            }
            else if (contentObject.Name == "content-path")
            {
                var gd = new System.Windows.Media.GeometryDrawing();

                gd.Pen = pen;
                gd.Brush = brush;

                var pg = new System.Windows.Media.PathGeometry();
                pg.FillRule = GetFillRule(contentObject.FillRule);

                foreach (var dp in contentObject.DrawingPaths)
                {
                    var segments = GetSegmentsFromPathPoints(version, dp.Points, transform, out var firstPoint);

                    // Each stored path becomes one figure that is never marked closed; a closed
                    // shape is kept as an explicit final line back to its start point.
                    var figure = new PathFigure();
                    figure.Segments = new PathSegmentCollection(segments);
                    figure.StartPoint = firstPoint;

                    pg.Figures.Add(figure);
                }

                gd.Geometry = pg;

                return gd;
            }

            throw new NotImplementedException(
                "Unsupported ContentObject name:" + contentObject.Name);
        }

        /// <summary>
        /// The PNG bytes are decoded into a BitmapImage, and RubberStampFactory.Create turns that
        /// image into the drawing.
        /// </summary>
        private static System.Windows.Media.Drawing GetDrawingFromPngBytes(byte[] bytes)
        {
            var ms = new MemoryStream(bytes);
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            bi.EndInit();

            var si = RubberStampFactory.Create(bi);

            return si;
        }

        /// <summary>
        /// Returns null for a missing signature or one with no content objects, and draws only the
        /// first content object. The transform negates Y to undo the writer's flip: a stored point
        /// (10, 30) lands at (10, -30).
        /// </summary>
        public static System.Windows.Media.Drawing GetDrawingFromSignatureContent(SignatureContent signature)
        {
            if (null == signature)
                return null;

            if (signature.ContentObjects.Count < 1)
                return null;

            return CreateDrawing(signature.Version,
                    signature.ContentObjects[0],
                    null,
                    null,
                    new System.Windows.Media.MatrixTransform(1, 0, 0, -1, 0, 0));
        }

        /// <summary>
        /// Raw PNG text is turned into bytes with the default encoding, PNGB64 is base64-decoded,
        /// and XML is deserialized into SignatureContent. Any other DocType returns null.
        /// </summary>
        public static System.Windows.Media.Drawing GetDrawingFromAndroidSignature(AndroidSignature signature)
        {
            System.Windows.Media.Drawing d = null;

            switch (signature.DocType)
            {
                case DocTypePng:
                    d = GetDrawingFromPngBytes(Encoding.Default.GetBytes(signature.ContentBody));
                    break;
                case DocTypePngBase64:
                    d =  GetDrawingFromPngBytes(Convert.FromBase64String(signature.ContentBody));
                    break;
                case DocTypeXml:
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SignatureContent));                    
                    d = GetDrawingFromSignatureContent((SignatureContent)serializer.Deserialize(new StringReader(signature.ContentBody)));
                    break;
            }

            return d;
        }

        /// <summary>
        /// Expects an ImageDrawing whose source is a BitmapSource and returns the base64 text of a
        /// PNG encoding. Any failure, including a cast error or a null source, gives an empty
        /// string.
        /// </summary>
        private static string GetSignaturePngFromDrawing(System.Windows.Media.Drawing drawing)
        {
            var png = String.Empty;

            try
            {
                MemoryStream memoryStream = new MemoryStream();
                BitmapSource bitmapSource = ((System.Windows.Media.ImageDrawing)drawing).ImageSource as BitmapSource;

                PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                bitmapEncoder.Save(memoryStream);

                png = Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception)
            {
                png = "";
            }

            return png;
        }

        /// <summary>
        /// Retrieves the collection of points from the provided segment instance.
        /// </summary>
        /// <param name="segment">Instance of <see cref="PathSegment"/> derived type.</param>
        /// <returns>Collection of converted <see cref="PathPoint"/>.
        /// If the first point had Segment Type assigned, it returns the first element with assigned SegmentType.
        /// </returns>
        /// <exception cref="NotImplementedException"></exception>
        public static List<PathPoint> GetPathPointsFromSegment(PathSegment segment, System.Windows.Media.Transform transform)
        {
            // The transform, when given, is applied to each point, and only the first returned
            // point carries the segment marker. Segment types other than the four handled throw,
            // as in the else branch below.
            var points = new List<PathPoint>();
            string segmentType = null;
            PointCollection segmentPoints;

            if (segment is LineSegment)
            {
                var ls = (LineSegment)segment;
                segmentPoints = new PointCollection(new Point[] { ls.Point });
                segmentType = SegmentTypeLineSegment;
            }
            else if (segment is PolyLineSegment)
            {
                segmentPoints = ((PolyLineSegment)segment).Points;
                segmentType = SegmentTypePolyLineSegment;
            }
            else if (segment is PolyBezierSegment)
            {
                segmentPoints = ((PolyBezierSegment)segment).Points;
                segmentType = SegmentTypePolyBezierSegment;
            }
            else if (segment is BezierSegment)
            {
                var bs = (BezierSegment)segment;
                segmentPoints = new PointCollection(new Point[] { bs.Point1, bs.Point2, bs.Point3 });
                segmentType = SegmentTypeBezierSegment;
            }
            else
            {
                throw new NotImplementedException();
            }

            // A null point collection gives an empty list, and that empty list then carries no
            // marker.
            points = segmentPoints?.Select(p =>
            {
                var point = transform?.Transform(p) ?? p;

                return new PathPoint()
                {
                    X = point.X,
                    Y = point.Y
                };

            }).ToList() ?? new List<PathPoint>();

            if(0 < points.Count)
                points[0].SegmentType = segmentType;

            return points;
        }

        /// <summary>
        /// Sets the initial properties of provided objects.
        /// </summary>
        /// <param name="contentObject">Instance of <see cref="ContentObject"/> to set the ContentObjectProperty base properties.</param>
        /// <param name="pen">Instance of <see cref="System.Windows.Media.Pen"/> to be converted into base properties</param>
        /// <param name="brush">Instance of <see cref="System.Windows.Media.Brush"/> to be converted into base properties</param>
        /// <param name="fillRule">Instance of <see cref="System.Windows.Media.FillRule"/> to be converted into base properties</param>
        public static void InitContentObject(ContentObject contentObject,
            System.Windows.Media.Pen pen,
            System.Windows.Media.Brush brush,
            System.Windows.Media.FillRule fillRule = System.Windows.Media.FillRule.Nonzero)
        {
            // Only solid-color brushes keep their color; any other pen or fill brush is stored as
            // black. Opacity is always written as 1, so brush opacity is not kept. A null pen
            // leaves StrokeColor and LineWidth null, and a null brush leaves FillColor null.
            var penColor = (pen?.Brush as System.Windows.Media.SolidColorBrush)?.Color ?? System.Windows.Media.Colors.Black;
            var brushColor = (brush as System.Windows.Media.SolidColorBrush)?.Color ?? System.Windows.Media.Colors.Black;

            contentObject.Opacity = new ContentObjectHexProperty() { AsOpacityValue = 1 };
            contentObject.StrokeColor = pen != null ? new ContentObjectHexProperty() { AsRgbColor = penColor } : null;
            contentObject.FillColor = brush != null ? new ContentObjectHexProperty() { AsRgbColor = brushColor } : null;
            contentObject.LineWidth = pen != null ? new ContentObjectProperty<double>(pen.Thickness) : null;
            contentObject.FillRule = new ContentObjectProperty<string>(fillRule.ToString());
        }

        /// <summary>
        /// Turns one geometry into a content object. A GeometryGroup becomes a group whose children
        /// all reuse the drawing's pen and brush. A StreamGeometry is flattened first, and each
        /// figure of a PathGeometry becomes one point list. A geometry with a transform that is not
        /// the Identity instance throws, as do other geometry kinds.
        /// </summary>
        private static ContentObject CreateContentObject(System.Windows.Media.GeometryDrawing drawing, System.Windows.Media.Geometry geometry, System.Windows.Media.Transform transform)
        {
            if (geometry.Transform != null && geometry.Transform != System.Windows.Media.Transform.Identity)                
                throw new NotImplementedException();


            if ((geometry as System.Windows.Media.GeometryGroup) is var geometryGroup && null != geometryGroup)
            {
                ContentObject contentObject = new ContentObject()
                {
                    Name = "content-group",
                    ContentObjects = new List<ContentObject>()
                };

                InitContentObject(contentObject, null, null, System.Windows.Media.FillRule.Nonzero);

                foreach (var childGeometry in geometryGroup.Children)
                {
                    contentObject.ContentObjects.Add(CreateContentObject(drawing, childGeometry, transform));
                }

                return contentObject;
            }

            // A StreamGeometry cannot be enumerated, so it is converted to its flattened path
            // geometry first, which keeps open strokes.
            if (geometry is System.Windows.Media.StreamGeometry)            
                geometry = (geometry as System.Windows.Media.StreamGeometry).GetFlattenedPathGeometry();
            

            if ((geometry as System.Windows.Media.PathGeometry) is var pathGeometry && null != pathGeometry)
            {
                ContentObject contentObject = new ContentObject()
                {
                    Name = "content-path",
                    DrawingPaths = new List<DrawingPath>()
                };


                InitContentObject(contentObject, drawing.Pen, drawing.Brush, (geometry as System.Windows.Media.PathGeometry).FillRule);

                foreach (var figure in pathGeometry.Figures)
                {
                    var drawingPath = new DrawingPath() { Points = new List<PathPoint>() };

                    // The points of all segments are joined into one list; each segment's first
                    // point keeps its marker, which is where the reader splits them again.
                    drawingPath.Points.AddRange(figure.Segments.SelectMany(s => GetPathPointsFromSegment(s, transform)));

                    if (drawingPath.Points.Count > 0)
                    {
                        // The start point takes over the first segment's marker and is inserted at
                        // the front, so it leads the first run. The version-3 reader then pulls it
                        // back out as the figure start.
                        var startPoint = figure.StartPoint;

                        if(null != transform)
                        {
                            startPoint = transform.Transform(startPoint);
                        }

                        var firstPoint = new PathPoint()
                        {
                            X = startPoint.X,
                            Y = startPoint.Y,
                            SegmentType = drawingPath.Points.First().SegmentType
                        };

                        drawingPath.Points.First().SegmentType = null; //delete this type since we will insert one more point on position 0.                        

                        drawingPath.Points.Insert(0, firstPoint);

                        // The closed flag is not stored, so a closed figure ends with a line back
                        // to its start.
                        if (figure.IsClosed)
                        {
                            // The untransformed start point is passed because
                            // GetPathPointsFromSegment applies the transform itself.
                            drawingPath.Points.AddRange(GetPathPointsFromSegment(new LineSegment(figure.StartPoint, true), transform));
                        }
                    }

                    // A figure with no points is still added as an empty path, which the reader
                    // turns into a figure starting at (0,0) with no segments.
                    contentObject.DrawingPaths.Add(drawingPath);
                }

                return contentObject;
            }

            throw new NotImplementedException("Unsupported geometry type: " + geometry);
        }

        /// <summary>
        /// A DrawingGroup whose transform is not the Identity instance throws. Any drawing other
        /// than a group or a GeometryDrawing also throws.
        /// </summary>
        private static ContentObject CreateContentObject(System.Windows.Media.Drawing drawing, System.Windows.Media.Transform transform)
        {
            if ((drawing as System.Windows.Media.DrawingGroup) is var drawingGroup && null != drawingGroup)
            {
                if (drawingGroup.Transform != null && drawingGroup.Transform != System.Windows.Media.Transform.Identity)
                    throw new NotImplementedException();

                ContentObject contentObject = new ContentObject()
                {
                    Name = "content-group",
                    ContentObjects = new List<ContentObject>()
                };


                InitContentObject(contentObject, null, null, System.Windows.Media.FillRule.Nonzero);

                foreach (var childDrawing in drawingGroup.Children)
                {
                    contentObject.ContentObjects.Add(CreateContentObject(childDrawing, transform));
                }

                return contentObject;
            }

            if ((drawing as System.Windows.Media.GeometryDrawing) is var geometryDrawing && null != geometryDrawing)            
                return CreateContentObject(geometryDrawing, geometryDrawing.Geometry, transform);
            

            throw new NotImplementedException("Unsupported drawing type: " + drawing);
        }

        /// <summary>
        /// The version is set to 3 because every path written here starts with an inserted start
        /// point, which the reader must drop from the first segment.
        /// </summary>
        public static SignatureContent GetSignatureContentFromDrawing(System.Windows.Media.Drawing drawing, System.Windows.Media.Transform transform)
        {
            var signatureContent = new SignatureContent();
            signatureContent.ContentObjects = new List<ContentObject>();
            signatureContent.Version = 3;

            signatureContent.ContentObjects.Add(CreateContentObject(drawing, transform));

            return signatureContent;
        }

        /// <summary>
        /// Serializes to UTF-8 XML with no namespace declarations. The resulting bytes are then
        /// decoded to a string with the platform default encoding.
        /// </summary>
        private static string GetSignatureXmlFromDrawing(System.Windows.Media.Drawing drawing, System.Windows.Media.Transform transform, out SignatureContent signatureContent)
        {
            signatureContent = null;

            signatureContent = GetSignatureContentFromDrawing(drawing, transform);

            Encoding code = new UTF8Encoding();
            var xmlWriterSettings = new XmlWriterSettings() { Encoding = code };

            MemoryStream memStream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(memStream, xmlWriterSettings);

            XmlSerializerNamespaces xmlnsNop = new XmlSerializerNamespaces();
            xmlnsNop.Add("", "");

            XmlSerializer serializer = new XmlSerializer(typeof(SignatureContent));
            serializer.Serialize(xmlWriter, signatureContent, xmlnsNop);

            return System.Text.Encoding.Default.GetString(memStream.ToArray());
        }

        /// <summary>
        /// The id must be a GUID string, otherwise Guid.Parse throws. The timestamp is the current
        /// UTC time converted to a Unix timestamp.
        /// </summary>
        private static AndroidSignature CreateAndroidSignature(string id, string docType, string contentBody)
        {            
            return new AndroidSignature()
            {
                SeqNumber = 0,
                Id = Guid.Parse(id),
                CorruptedTimestamp = OfficeSuite.BrivoVia.Conversions.UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow),
                ContentType = "SIGNATURE",
                UserUnit = 1,
                Rotation = 0,
                DocType = docType,
                ContentBody = contentBody
            };
        }

        /// <summary>
        /// An image drawing is stored as base64 PNG under PNGB64, and a geometry drawing or group
        /// is stored as XML. Any other drawing leaves the record null, so the JSON is "null". The
        /// result is the JSON text of the record.
        /// </summary>
        public static string GetAndroidSignatureFromDrawing(System.Windows.Media.Drawing drawing, string id)
        {
            SignatureContent signatureContent;

            AndroidSignature androidSignature = null;
            var contentBody = "";

            if (drawing is System.Windows.Media.ImageDrawing)
            {
                contentBody = GetSignaturePngFromDrawing(drawing);
                androidSignature = CreateAndroidSignature(id, DocTypePngBase64, contentBody);
            }
            else if ((drawing is System.Windows.Media.GeometryDrawing) || (drawing is System.Windows.Media.DrawingGroup))
            {
                // The mapping is x' = x - Left and y' = Bottom - y. With Left 10, Top 20 and
                // Bottom 50, the point (10,50) maps to (0,0) and (10,20) maps to (0,30). The
                // content therefore spans from (0,0) to (Width, Height), matching the corners set
                // below.
                var tranform = new System.Windows.Media.MatrixTransform(1, 0, 0, -1, -drawing.Bounds.Left, drawing.Bounds.Bottom);

                contentBody = GetSignatureXmlFromDrawing(drawing, tranform, out signatureContent);

                androidSignature = CreateAndroidSignature(id, DocTypeXml, contentBody);

                androidSignature.LowerLeft = new PathPoint() { X = 0, Y = 0 };
                androidSignature.UpperRight = new PathPoint() { X = drawing.Bounds.Width, Y = drawing.Bounds.Height };
            }

            return JsonConvert.SerializeObject(androidSignature);
        }
    }
}
