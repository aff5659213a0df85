/*
 * A PixelRuler laid out vertically, with a default width of 32, a top-to-bottom scale and upward
 * text. Table borders are drawn as filled rectangles with a border pen. The first border is drawn
 * as a 1×1 unoutlined dot, and no drawing is produced for clearing border margins.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using quarefen.wordbe;

namespace WordApp
{
    public class VerticalPixelRuler : PixelRuler
    {
        static VerticalPixelRuler()
        {
            // Changes the default Width only for this type. An explicit Width set on an instance
            // still takes precedence.
            WidthProperty.OverrideMetadata(typeof(VerticalPixelRuler),
                new FrameworkPropertyMetadata(32.0));
        }

        public VerticalPixelRuler()
        {
            ApplyScaleDirection = ScaleDirection.TopToBottom;
            ApplyTextDirection = TextDirection.Up;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /*
         * This function will draw the borders for Table
         */
        protected override DrawingGroup DrawTableBorderThumb(bool first, double lengthOffset, double topRuler,
            double bottomRuler, double length, double scaleLengthUserUnits, double start)
        {
            // The ruler span is truncated to an int, and the thumb is height/3 wide by integer
            // division. For example, a span of 30 gives a 10 by 30 rectangle.
            var height = (int)(bottomRuler - topRuler);
            // Scales the converted start value into ruler units. For example, a converted 2 with
            // length 400 and scaleLengthUserUnits 8 gives 100, which is then offset by
            // lengthOffset.
            var indexScaled = (double)ValueConverter.Convert(start, typeof(double), null, null) * length /
                scaleLengthUserUnits;
            var rect = new Rect((int)(indexScaled + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset,
                height / 3, height);
            // The first border gets only a 1×1 rectangle with no pen, in place of the full thumb.
            if (first)
            {
                rect = new Rect((int)(indexScaled + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset, 1, 1);
                return DrawRectangleInDirection(brushDarkFill, null, rect);
            }

            return DrawRectangleInDirection(brushDarkFill, BorderPen, rect);
        }

        protected override DrawingGroup ClearTableBorderMargin(bool first, double lengthOffset, double topRuler,
            double bottomRuler, double length, double scaleLengthUserUnits, double start, double width)
        {
            // Always returns null, so this ruler contributes no margin-clearing drawing.
            return null;
        }
    }
}
