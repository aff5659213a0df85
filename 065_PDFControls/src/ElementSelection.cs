using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PDF.Controls
{
    using Point = System.Windows.Point;

    /// <summary>
    /// Shared pens and drawings for selection visuals; the setters are static, so a change applies
    /// to every selection drawn afterwards.
    /// </summary>
    public static class ElementSelection
    {
        public static Pen PrimaryPen { get; set; } = new Pen(Brushes.Red, 1);
        public static Pen SecondaryPen { get; set; } = new Pen(Brushes.White, 1);
        public static Pen HighlightPen { get; set; } = new Pen(Brushes.Yellow, 1);

        public static Pen AlignmentGuidesPen { get; set; }


        public static Pen EditableElementsPen { get; set; }

        public static Drawing ResizingHandle { get; set; } = new GeometryDrawing(Brushes.White, new Pen(Brushes.Red, 1),
            new EllipseGeometry(new Point(0, 0), 4, 4));

        public static Drawing RotationHandle { get; set; }

        /// <summary>
        /// The rotation handle is built here because it combines several geometries into one path,
        /// which a single property initializer cannot express.
        /// </summary>
        static ElementSelection()
        {
            var geometry = new PathGeometry();
            geometry.AddGeometry(new EllipseGeometry(new Point(0, 0), 8, 8));
            geometry.AddGeometry(new LineGeometry(new Point(-6, 0), new Point(6, 0)));
            geometry.AddGeometry(new LineGeometry(new Point(0, -4), new Point(6, 0)));
            // A null fill leaves the circle hollow, so only its outline and the inner strokes are
            // drawn.
            RotationHandle = new GeometryDrawing(null, new Pen(Brushes.Red, 1), geometry);
        }
    }

}
