/*
 * Builds stamp drawings in WPF vector form: a labelled stamp from a stamp name, check and X marks,
 * and an image stamp scaled to fit 200 by 200. A labelled stamp is the localized name turned into
 * geometry over a rounded rectangle, all colored by the name.
 */
using OfficeSuite.Localization;
using System;
using System.Windows;
using System.Windows.Media;

namespace PDFCommon
{
    public class RubberStampFactory
    {
        public static Drawing Create(string name)
        {
            FormattedText ft = new FormattedText(GetLocalizedName(name), System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface("Segoe UI bold italic"), 20, Brushes.Black);

            Brush brush = new SolidColorBrush(GetColor(name));

            Drawing text = new GeometryDrawing(brush, null, ft.BuildGeometry(new Point(0, 0)));

            Rect rb = text.Bounds;
            // Inflate adds 10 to every side, so text bounds 100 by 27 become a 120 by 47
            // rectangle.
            rb.Inflate(10, 10);

            DrawingGroup dg = new DrawingGroup();

            Brush b = new SolidColorBrush(GetColor(name, 51));
            // The fill uses alpha 51 of the same color under an opaque 2-wide border; it is added
            // first so the text draws on top.
            dg.Children.Add(new GeometryDrawing(b, new Pen(brush, 2), new RectangleGeometry(rb, 10, 10)));

            dg.Children.Add(text);
            
            return dg;
        }

        public static string GetLocalizedName(string name)
        {
            
            // "Approved" is looked up as PDFStampNameApproved.
            return LocalizersRegistry.Localize("PDFStampName" + name);
        }

        /// <summary>
        /// An exact, case-sensitive name match picks one of three colors: one for Approved,
        /// Completed and Final, one for NotApproved and Void, one for all other names.
        /// </summary>
        static Color GetColor(string stampName, byte alpha = 255)
        {
            if (
               stampName == "Approved" ||
               stampName == "Completed" ||
               stampName == "Final"
               )
            {
                return Color.FromArgb(alpha, 00, 146, 03);
            }
            else if (stampName == "NotApproved" ||
                     stampName == "Void")
            {
                return Color.FromArgb(alpha, 209, 00, 00);
            }
            else
                return Color.FromArgb(alpha, 41, 103, 166);
        }

        public static Drawing CreateCheckMark()
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            // A polyline from (0,10) to (5,20) to (15,0), stroked with no fill.
            pathFigure.StartPoint = new Point(0,10);
            pathFigure.Segments.Add(new LineSegment(new Point(5, 20), true));
            pathFigure.Segments.Add(new LineSegment(new Point(15, 0), true));

            Pen pen = new Pen(Brushes.Black, 2);
            pen.EndLineCap = PenLineCap.Round;
            pen.StartLineCap = PenLineCap.Round;

            pg.Figures.Add(pathFigure);

            GeometryDrawing gd = new GeometryDrawing(null, pen, pg);
            return gd;
        }

        public static Drawing CreateXMark()
        {
            Pen pen = new Pen(Brushes.Black, 2);
            pen.EndLineCap = PenLineCap.Round;
            pen.StartLineCap = PenLineCap.Round;

            PathGeometry pg = new PathGeometry();

            PathFigure pathFigure1 = new PathFigure();
            // No start point is set, so this stroke runs from (0,0); the two strokes cross in a 20
            // by 20 box.
            pathFigure1.Segments.Add(new LineSegment(new Point(20, 20), true));
            pg.Figures.Add(pathFigure1);

            PathFigure pathFigure2 = new PathFigure();
            pathFigure2.StartPoint = new Point(0,20);
            pathFigure2.Segments.Add(new LineSegment(new Point(20, 0), true));
            
            pg.Figures.Add(pathFigure2);

            GeometryDrawing gd = new GeometryDrawing(null, pen, pg);
            return gd;
        }

        public static Drawing Create(ImageSource imageSource)
        {
            // Shrinks but never enlarges, keeping aspect ratio. 400x100 gives 0.5 and 200x50. For
            // 300x600 the width step gives 0.667, then a height of 400 exceeds 200, so 1/3 gives
            // 100x200.
            double zoomFactor = 1.0;

            if (imageSource.Width > 200)
                zoomFactor = 200.0 / imageSource.Width;

            if (imageSource.Height * zoomFactor > 200)
                zoomFactor = 200.0 / imageSource.Height;

            ImageDrawing drawing = new ImageDrawing(imageSource,
                new Rect(0, 0, zoomFactor * imageSource.Width, zoomFactor * imageSource.Height));
            return drawing;
        }
    }
}
