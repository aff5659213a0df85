/*
 * Vertical form of the pixel ruler. It defaults to a width of 32, scales top to bottom with text
 * running up, and overrides two table hooks of the base ruler: it draws a table border thumb as a
 * rectangle and returns no drawing for clearing table border margins.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiraLor;
using static quarefen.MeasureTypes;


namespace OfficeSuite.Wpf.Controls.Rulers
{
    public class VerticalPixelRuler : PixelRuler
    {
        static VerticalPixelRuler()
        {
            WidthProperty.OverrideMetadata(typeof(VerticalPixelRuler), new FrameworkPropertyMetadata(32.0));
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

        protected override DrawingGroup DrawTableBorderThumb(RulerBorderInfo cell, double lengthOffset, double topRuler,
            double bottomRuler, double length, double scaleLengthUserUnits)
        {
            int height = (int)(bottomRuler - topRuler);
            // Converts the cell position to a double and maps it from user units onto the ruler
            // length. Example: position 2 on a 10-unit scale over a length of 500 gives pos 100.
            double pos = (double)ValueConverter.Convert(cell.Position, typeof(double), null, null) * length /
                         scaleLengthUserUnits;
            Rect border = new Rect((int)(pos + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset, height / 3,
                height);
            
            // Left and top borders shrink to a 1 by 1 rectangle with no pen. Other borders keep
            // the rectangle whose width is a third of the height, outlined with the ruler border
            // pen; for example, a height of 30 gives a width of 10.
            if (cell.Border == RulerBorder.Left || cell.Border == RulerBorder.Top)
            {
                border = new Rect((int)(pos + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset, 1, 1);
                return DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, null, border);    
            }
            
            return DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, Palette.WholeRulerBorderPen, border);
        }

        protected override DrawingGroup ClearTableBorderMargin(double lengthOffset, double topRuler,
            double bottomRuler, double length, double scaleLengthUserUnits, double start, double width)
        {
            // Returns null instead of a drawing group, so this ruler adds nothing when table
            // border margins are cleared.
            return null;
        }
    }
}
