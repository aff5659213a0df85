/*
 * Lets the user drag a rectangle over the document view and copies that region to the clipboard as
 * an image. Mouse down starts a drag and captures the mouse, and moves update the end point. Mouse
 * up crops a full render of the enclosing DocumentView to the selection, puts it on the clipboard
 * and sets Flash. OnRender draws a red frame while dragging; while Flash is set it also fills and
 * fades the frame and shows a centered localized plate, and the plate animation's completion
 * clears Flash. The brushes are created lazily and kept, so opacity animations started on them
 * persist between renders.
 */
using OfficeSuite.Localization;
using PDF.Controls;
using PDF.Controls.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PDFApp.Controls
{
    internal class SnapshotTouchHandler : FrameworkElement
    {
        const Double PlateTextMarginLeft = 28;
        const Double PlateTextMarginTop = 16;
        const Double PlateTextFontSize = 13.0;


        Brush plateBrush;
        /// <summary>
        /// Each brush is built on first use and reused, so BeginAnimation calls in one render still
        /// act on the brush drawn in the next.
        /// </summary>
        Brush PlateBrush => plateBrush ?? (plateBrush = new SolidColorBrush(PlateBackgroundColor));

        Brush plateTextBrush;
        Brush PlateTextBrush => plateTextBrush ?? (plateTextBrush = new SolidColorBrush(PlateForegroundColor));

        Brush frameBorderBrush;
        Brush FrameBorderBrush => frameBorderBrush ?? (frameBorderBrush = new SolidColorBrush(Colors.Red));

        Brush frameFillBrush;
        Brush FrameFillBrush => frameFillBrush ?? (frameFillBrush = new SolidColorBrush(FrameFillColor));

        readonly Typeface PlateTextFont = new Typeface("Segoe UI regular");
        readonly Color PlateBackgroundColor = Color.FromRgb(29, 29, 29);
        readonly Color PlateForegroundColor = Colors.White;
        /// <summary>
        /// White fill at alpha 0xB0 (176 of 255), so the page stays partly visible under the flash.
        /// </summary>
        readonly Color FrameFillColor = Color.FromArgb(0xB0, 0xFF, 0xFF, 0xFF);

        internal Point StartPoint { get; set; }
        internal Point EndPoint { get; set; }

        /// <summary>
        /// new Rect(StartPoint, EndPoint) normalizes any drag direction, then the result is clipped
        /// to this element. Dragging from (50,40) to (10,300) on a 200x100 element gives
        /// (10,40,40,260), clipped to (10,40,40,60); a rect outside the element becomes Rect.Empty,
        /// whose width is negative infinity.
        /// </summary>
        Rect SnapshotRect
        {
            get
            {
                var rect = new Rect(StartPoint, EndPoint);
                rect.Intersect(new Rect(RenderSize));
                return rect;
            }
        }

        protected Boolean Dragging { get; set; }
        protected Boolean Flash { get; set; }

        public SnapshotTouchHandler()
        {
            StartPoint = EndPoint = new Point(0, 0);
        }

        internal DocumentView DocumentView
        {
            get
            {
                // Walks visual ancestors and returns the nearest DocumentView, or null if there is
                // none.
                for (DependencyObject obj = VisualParent; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is DocumentView documentView)
                    {
                        return documentView;
                    }
                }
                return null;
            }
        }

        private void DrawCopiedToClipboardPlate(DrawingContext dc)
        {
            if (!Flash)
            {
                return;
            }

            var snapshotRect = SnapshotRect;
            var text = new FormattedText(
                LocalizersRegistry.Localize("PdfSnapshot_PlateText"),
                CultureInfo.InstalledUICulture,
                FlowDirection.LeftToRight,
                PlateTextFont, PlateTextFontSize,
                PlateTextBrush);

            // The plate pads the text by 28 on each side and 16 above and below: text measuring
            // 100x18 gives a 156x50 plate.
            var plateWidth = text.Width + PlateTextMarginLeft * 2;
            var plateHeight = text.Height + PlateTextMarginTop * 2;
            var plateSize = new Size(plateWidth, plateHeight);

            text.SetFontStyle(FontStyles.Normal);
            text.TextAlignment = TextAlignment.Center;

            // Both plate and text are centered on the snapshot rectangle.
            var center = new Point(
                snapshotRect.Left + snapshotRect.Width / 2,
                snapshotRect.Top + snapshotRect.Height / 2);

            var plateRect = new Rect(new Point(center.X - plateWidth / 2, center.Y - plateHeight / 2), plateSize);
            dc.DrawRoundedRectangle(PlateBrush, null, plateRect, 3, 3);

            // With TextAlignment.Center, DrawText centers the text horizontally on the origin's X,
            // so center.X is used directly and only Y is shifted up by half the text height.
            var textPoint = new Point(center.X,
                center.Y - text.Height / 2);
            dc.DrawText(text, textPoint);

            // Fades the plate to zero over 0.3 s after a 0.5 s delay; since To is set, By has no
            // effect. FillBehavior.Stop returns opacity to its base value afterwards, and
            // Completed clears Flash.
            var animationPlate = new DoubleAnimation(0.0, new Duration(TimeSpan.FromSeconds(0.3)));
            animationPlate.To = 0.0;
            animationPlate.By = 0.20000000298023224;
            animationPlate.BeginTime = new TimeSpan?(TimeSpan.FromSeconds(0.5));
            animationPlate.FillBehavior = FillBehavior.Stop;
            animationPlate.Completed += AnimationPlate_Completed;
            PlateBrush.BeginAnimation(Brush.OpacityProperty, animationPlate);
            PlateTextBrush.BeginAnimation(Brush.OpacityProperty, animationPlate);
        }



        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A transparent fill over the whole area makes the element hit-testable everywhere, so
            // it receives mouse events on empty parts too.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (Dragging || Flash)
            {
                // The frame has a border only while dragging and a white fill only while flashing;
                // inflating by 2 matches the 2-unit pen.
                Pen framePen = new Pen(FrameBorderBrush, 2);
                Brush frameFillBrush = null;
                if (Flash)
                {
                    frameFillBrush = FrameFillBrush;
                }
                var frameRect = SnapshotRect;
                frameRect.Inflate(2, 2);
                drawingContext.DrawRectangle(frameFillBrush, framePen, frameRect);
                if (Flash)
                {

                    // Fades the frame over 0.5 s with the default HoldEnd behavior, so it stays
                    // invisible until AnimationPlate_Completed removes the animation.
                    var animationSnapshot = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.5)));
                    animationSnapshot.To = 0.0;
                    animationSnapshot.By = 0.10000000149011612;
                    FrameFillBrush.BeginAnimation(Brush.OpacityProperty, animationSnapshot);
                    FrameBorderBrush.BeginAnimation(Brush.OpacityProperty, animationSnapshot);

                    DrawCopiedToClipboardPlate(drawingContext);
                }
            }
        }


        private void AnimationPlate_Completed(Object sender, EventArgs e)
        {
            // Passing null removes the animations, so the shared brushes are fully opaque for the
            // next drag.
            FrameBorderBrush.BeginAnimation(Brush.OpacityProperty, null);
            FrameFillBrush.BeginAnimation(Brush.OpacityProperty, null);
            PlateBrush.BeginAnimation(Brush.OpacityProperty, null);
            Flash = false;

            InvalidateVisual();
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming to this element even when the
        /// pointer leaves it.
        /// </summary>
        private void StartDragging(Point pt)
        {
            Flash = false;
            Dragging = true;
            StartPoint = EndPoint = pt;
            InvalidateVisual();
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            StartDragging(e.GetPosition(this));
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {

            if (Dragging)
            {
                e.Handled = true;
                EndPoint = e.GetPosition(this);
                InvalidateVisual();
            }
            else
                base.OnMouseMove(e);
        }

        Brush GetBackground()
        {

            // Starts at the visual parent, then follows logical Parent links, returning the first
            // Control background that is not null.
            for (var parent = VisualParent as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
            {
                var control = parent as Control;
                if (control != null && control.Background != null)
                {
                    return control.Background;
                }
            }
            return null;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (Dragging)
            {
                Dragging = false;

                InvalidateVisual();

                var rect = SnapshotRect;
                // Only a rectangle with positive area is copied; a click without movement or a
                // selection outside the element copies nothing.
                if (rect.Width > 0 && rect.Height > 0)
                {
                    System.Windows.Clipboard.SetImage(ExtractBitmap(SnapshotRect));
                    Flash = true;
                }
                e.Handled = true;
                ReleaseMouseCapture();
            }
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Renders the whole DocumentView at display DPI into a bitmap sized from this element's
        /// RenderSize: 400 DIPs at 144 DPI become 600 pixels.
        /// </summary>
        private BitmapSource ExtractBitmap()
        {
            var rect = new Rect(RenderSize);
            Int32 dpi = PageFragment.DisplayDpi;
            var pixelWidth = (Int32)(rect.Width * dpi / 96.0);
            var pixelHeight = (Int32)(rect.Height * dpi / 96.0);
            var result = new RenderTargetBitmap(pixelWidth, pixelHeight, dpi, dpi, PixelFormats.Pbgra32);
            result.Render(DocumentView);
            return result;
        }

        /// <summary>
        /// Converts the DIP rectangle to pixels at the same DPI and copies that region from the
        /// full render. At 144 DPI, (10,40,40,60) becomes x 15, y 60, width 60, height 90.
        /// </summary>
        private BitmapSource ExtractBitmap(Rect rect)
        {
            var dpi = PageFragment.DisplayDpi;
            var pixelWidth = (Int32)(rect.Width * dpi / 96.0);
            var pixelHeight = (Int32)(rect.Height * dpi / 96.0);
            var pixelX = (Int32)(rect.X * dpi / 96.0);
            var pixelY = (Int32)(rect.Y * dpi / 96.0);

            var wbmp = new WriteableBitmap(pixelWidth, pixelHeight, dpi, dpi, PixelFormats.Bgra32, null);
            wbmp.Lock();
            var srcbmp = ExtractBitmap();
            // The buffer size is width times height times 4 because Bgra32 uses 4 bytes per pixel;
            // the copy goes straight into the locked back buffer.
            srcbmp.CopyPixels(new Int32Rect(pixelX, pixelY, pixelWidth, pixelHeight),
                wbmp.BackBuffer, pixelWidth * pixelHeight * 4, wbmp.BackBufferStride);
            wbmp.Unlock();

            return wbmp;
        }
    }
}
