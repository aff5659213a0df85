/*
 * Draws the print watermark over the control's area. With an icon, the text and icon are laid out
 * in paper coordinates and scaled to the render size; without one, centred text is placed directly
 * in render coordinates. Every transform or opacity pushed here is popped before returning.
 */
using OfficeSuite.Localization;
using PDF.Controls.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;

namespace PDFCommon.Controls
{
    public partial class WatermarkView : FrameworkElement
    {
        public double PaperWidth { get; set; }
        public double PaperHeight { get; set; }
        public System.Windows.Thickness PaperHardMargins { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            Transform flowTransform = null;
            // Mirrors horizontally for right-to-left layout: x becomes ActualWidth minus x, so
            // content drawn at 0 lands on the right edge.
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                flowTransform = new MatrixTransform(-1, 0, 0, 1, ActualWidth, 0);
                drawingContext.PushTransform(flowTransform);
            }

            BitmapSource icon = WatermarkIcon;
            if (icon != null)
            {
                FormattedText text = XpsEncoder.GetWatermarkFormattedText(WatermarkFont, WatermarkText, TextAlignment.Left, WatermarkOpacity);

                Matrix matrix = Matrix.Identity;
                // Maps paper units to render units, so a paper 600 wide drawn 300 wide scales by
                // 0.5. This transform stays pushed for both the text and the icon.
                matrix.Scale(RenderSize.Width / PaperWidth, RenderSize.Height / PaperHeight);
                drawingContext.PushTransform(new MatrixTransform(matrix));

                matrix = XpsEncoder.GetWatermarkMatrix(PaperWidth, PaperHeight, text, false, PaperHardMargins);
                drawingContext.PushTransform(new MatrixTransform(matrix));
                drawingContext.DrawText(text, new Point(0, 0));
                drawingContext.Pop();

                // Converts the byte opacity to the 0-to-1 range by dividing by 255. It applies to
                // the icon only; the text gets the opacity passed to GetWatermarkFormattedText.
                drawingContext.PushOpacity(WatermarkOpacity / 255d);
                drawingContext.DrawImage(icon, XpsEncoder.GetIconRect(PaperHardMargins));
                drawingContext.Pop();
                // This pop removes the paper-to-render scale.
                drawingContext.Pop();
            }
            else
            {
                FormattedText text = XpsEncoder.GetWatermarkFormattedText(WatermarkFont, WatermarkText, TextAlignment.Center, WatermarkOpacity);
                Matrix matrix = XpsEncoder.GetWatermarkMatrix(RenderSize.Width, RenderSize.Height, text, true, PaperHardMargins);
                drawingContext.PushTransform(new MatrixTransform(matrix));

                double offset = 0;
                // Shifts centre-aligned text by half its width before drawing at the origin, so
                // text 200 units wide moves 100 along x.
                if (text.TextAlignment == TextAlignment.Center)
                {
                    offset = text.Width / 2;
                }

                drawingContext.PushTransform(new TranslateTransform(offset, 0));
                drawingContext.DrawText(text, new Point(0, 0));
                drawingContext.Pop();
                drawingContext.Pop();
            }

            if (flowTransform != null)
            {
                drawingContext.Pop();
            }
        }
    }
}
