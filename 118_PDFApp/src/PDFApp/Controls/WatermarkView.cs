/*
 * Draws the localized print watermark text over its whole render area, using the same text and
 * transform that XpsEncoder builds, so the on-screen watermark matches those XpsEncoder values.
 */
using PDF.Controls.Converters;
using System;
using System.Windows;
using System.Windows.Media;

namespace PDFApp.Controls
{
    public class WatermarkView : FrameworkElement
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            FormattedText fortText = XpsEncoder.GetWatermarkFormattedText(WatermarkFont, WatermarkText);

            // The matrix depends on this element's current size, so the watermark is placed again
            // on every render.
            var matrix = XpsEncoder.GetWatermarkMatrix(this.RenderSize.Width, this.RenderSize.Height, fortText);

            drawingContext.PushTransform(new MatrixTransform(matrix));

            double offset = 0;

            if (fortText.TextAlignment == TextAlignment.Center)
            {
                // When the text is aligned center MatrixTransform moves the text to the left
                // half of its width, so we should move it back.
                offset = fortText.Width / 2;
            }

            // The two pushed transforms are popped in reverse order below, so nothing leaks into
            // later drawing.
            drawingContext.PushTransform(new TranslateTransform(offset, 0));
            drawingContext.DrawText(fortText, new Point(0, 0));
            drawingContext.Pop();
            drawingContext.Pop();
        }
        public static Typeface WatermarkFont
        {
            get
            {
                // A new Typeface is created on each access.
                return new Typeface("Segoe UI regular");
            }
        }
        public static String WatermarkText
        {
            get
            {
                return OfficeSuite.Localization.LocalizersRegistry.Localize("PrintWatermark");
            }
        }
    }
}
