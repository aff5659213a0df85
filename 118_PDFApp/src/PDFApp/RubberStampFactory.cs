/*
 * Builds vector drawings for stamps and marks, and scales images into signature-sized drawings.
 * Create(string) draws the localized stamp name as text geometry on a rounded rectangle whose
 * colour depends on the stamp name. CreateCheckMark and CreateXMark stroke small paths within 20
 * units using round-capped pens. Create(ImageSource) fits an image within 200 units per side, and
 * DrawingsStorage uses it for stored bitmaps.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Localization;

namespace PDFApp
{
    class RubberStampFactory
    {
        public static Drawing Create(string name)
        {
            // The label is 20-unit bold text in the invariant culture. Building geometry from it
            // makes the stamp a plain vector drawing.
            FormattedText label = new FormattedText(
                GetLocalizedName(name),
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface("Segoe UI bold"),
                20,
                Brushes.Black);

            // The outline and text use the colour at full opacity, while the fill uses alpha 51,
            // which is 51/255 or 20 percent.
            Brush strokeBrush = new SolidColorBrush(GetColor(name));
            Brush fillBrush = new SolidColorBrush(GetColor(name, 51));

            Drawing text = new GeometryDrawing(strokeBrush, null, label.BuildGeometry(new Point(0, 0)));

            // The border is the text bounds grown by 10 on every side with 10-unit corner radii,
            // and it is added first so the text draws on top.
            Rect bounds = text.Bounds;
            bounds.Inflate(10, 10);

            DrawingGroup group = new DrawingGroup();
            group.Children.Add(new GeometryDrawing(
                fillBrush,
                new Pen(strokeBrush, 2),
                new RectangleGeometry(
                    bounds,
                    10, 10)));
            group.Children.Add(text);

            return group;
        }

        public static string GetLocalizedName(string name)
        {
            // The key is the stamp name with the PDFStampName prefix, so Approved looks up
            // PDFStampNameApproved.
            return LocalizersRegistry.Localize("PDFStampName" + name);
        }

        private static Color GetColor(string stampName, byte alpha = 255)
        {
            // Names fall into three colour groups: Approved, Completed and Final share one,
            // NotApproved and Void another, and every other name gets the third. Matching is exact
            // and case-sensitive.
            if (stampName == "Approved" || stampName == "Completed" || stampName == "Final")
            {
                return Color.FromArgb(alpha, 0, 146, 3);
            }
            else if (stampName == "NotApproved" || stampName == "Void")
            {
                return Color.FromArgb(alpha, 209, 0, 0);
            }

            return Color.FromArgb(alpha, 41, 103, 166);
        }

        public static Drawing CreateCheckMark()
        {
            var cm = new PathGeometry();
            PathFigure cmPathFigure = new PathFigure();
            // Two joined strokes run from (0,10) down to (5,20) and up to (15,0), with no fill
            // brush.
            cmPathFigure.StartPoint = new Point(0, 10);

            cmPathFigure.Segments.Add(new LineSegment(new Point(5, 20), true));
            cmPathFigure.Segments.Add(new LineSegment(new Point(15, 0), true));
            
            var pen = new Pen(Brushes.Black, 2);
            pen.EndLineCap = PenLineCap.Round;
            pen.StartLineCap = PenLineCap.Round;
            cm.Figures.Add(cmPathFigure);

            return new GeometryDrawing(null, pen, cm);
        }
        
        public static Drawing CreateXMark()
        {
            var pen = new Pen(Brushes.Black, 2);
            pen.EndLineCap = PenLineCap.Round;
            pen.StartLineCap = PenLineCap.Round;
            var cm = new PathGeometry();

            PathFigure cmPathFigure = new PathFigure();
            // The first figure starts at the default point (0,0), so the two figures are the
            // diagonals of a 20 by 20 square.
            cmPathFigure.Segments.Add(new LineSegment(new Point(20, 20), true));
            cm.Figures.Add(cmPathFigure);

            cmPathFigure = new PathFigure();
            cmPathFigure.StartPoint = new Point(0, 20);
            cmPathFigure.Segments.Add(new LineSegment(new Point(20, 0), true));
            cm.Figures.Add(cmPathFigure);

            return new GeometryDrawing(null, pen, cm);
        }

        public static Drawing Create(ImageSource imageSource)
        {
            //image signature must not be bigger than 200 pixels in height of width

            double scale = 1;

            // The scale keeps the aspect ratio: width is fitted first, then height is checked with
            // that scale, and images are never enlarged. Example: 400x800 gives 0.5 from the
            // width, then 800x0.5 = 400 > 200, so the scale becomes 0.25 and the size 100x200.
            if (imageSource.Width > 200)
            {
                scale = 200 / imageSource.Width;
            }
 
            if (imageSource.Height * scale > 200)
            {
                scale = 200 / imageSource.Height;
            }

            return new ImageDrawing
            (
                imageSource,
                new Rect(0, 0, scale * imageSource.Width, scale * imageSource.Height)
            );
        }
    }
}
