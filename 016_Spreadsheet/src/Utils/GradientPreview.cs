using System.Linq;
using System.Windows;
using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// Draws a cell's gradient fill for the dialogs: as a brush for a swatch, or as an image of a given size for
    /// the gallery thumbnails and the sample.
    /// </summary>
    internal static class GradientPreview
    {
        /// <summary>
        /// A Linear gradient runs at its Degree; a FromCorner one spreads outward from the centre of its rectangle
        /// (Left, Top, Right, Bottom, as fractions of the cell).
        /// </summary>
        public static Brush Swatch(Gradient gradient)
        {
            var stops = new GradientStopCollection(
                gradient.Stops.Select(stop => new System.Windows.Media.GradientStop(stop.Color, stop.Position)));
            Brush brush;
            if (gradient.Type == EGradientType.Linear)
            {
                brush = new LinearGradientBrush(stops, gradient.Degree);
            }
            else
            {
                var origin = new System.Windows.Point((gradient.Left + gradient.Right) / 2, (gradient.Top + gradient.Bottom) / 2);
                brush = new RadialGradientBrush(stops) { GradientOrigin = origin, Center = origin, RadiusX = 1, RadiusY = 1 };
            }
            brush.Freeze();
            return brush;
        }

        public static ImageSource Render(Gradient gradient, Size size)
        {
            var drawing = new GeometryDrawing(Swatch(gradient), null, new RectangleGeometry(new Rect(size)));
            var image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }
    }
}
