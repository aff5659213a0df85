/*
 * Provides a transparent overlay on a DocumentView where the user drags a rectangle with the left
 * mouse button to copy that area of the view to the clipboard as an image. Pressing starts a drag
 * and captures the mouse, moving updates EndPoint, and releasing renders the host DocumentView,
 * cuts out the selected pixels, puts them on the clipboard and sets Flash. The next render fades
 * the red frame and its white fill and shows a localized plate centred on the selection; when the
 * plate fade finishes, the brushes are reset and SnapshotCompleted is raised. isCopiedToClipboard
 * stays true while the plate is shown, and during that time it blocks frame drawing and drag
 * tracking. Attaching or detaching the element also toggles IsSnapshotModeActivated on a
 * PdfDocumentViewModel data context.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PDF;
using PDF.Controls;
using MiraLor;
using System.Windows.Media.Animation;
using System.Windows.Input;
using OfficeSuite;
using OfficeSuite.Localization;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace PDFCommon.Controls
{
    internal class SnapshotTouchHandler : FrameworkElement
    {

        /// <summary>
        /// Plate text style: 13-unit Segoe UI, white on near-black.
        /// </summary>
        private readonly Typeface PlateTextFont = new Typeface("Segoe UI regular");
        private readonly Color PlateBackgroundColor = Color.FromRgb(29, 29, 29);
        private readonly Color PlateForegroundColor = Colors.White;
        private const double PlateTextMarginLeft = 28d;
        private const double PlateTextMarginTop = 16d;
        private const double PlateTextFontSize = 13d;

        /// <summary>
        /// Each brush is created once and reused, so the opacity animations started on it during
        /// rendering keep acting on the instance that later renders draw with, and
        /// AnimationPlate_Completed can clear them.
        /// </summary>
        private Brush plateBrush;
        private Brush PlateBrush
        {
            get
            {
                if (plateBrush == null)
                {
                    plateBrush = new SolidColorBrush(PlateBackgroundColor);
                }

                return plateBrush;
            }
        }
        private Brush plateTextBrush;
        private Brush PlateTextBrush
        {
            get
            {
                if (plateTextBrush == null)
                {
                    plateTextBrush = new SolidColorBrush(PlateForegroundColor);
                }

                return plateTextBrush;
            }
        }

        private Brush frameBorderBrush;
        private Brush FrameBorderBrush
        {
            get
            {
                if (frameBorderBrush == null)
                {
                    frameBorderBrush = new SolidColorBrush(Colors.Red);
                }

                return frameBorderBrush;
            }
        }

        /// <summary>
        /// Selection fill while flashing: white at alpha 176 of 255, so it is partly see-through.
        /// </summary>
        private readonly Color FrameFillColor = Color.FromArgb(176, 255, 255, 255);
        private Brush frameFillBrush;
        private Brush FrameFillBrush
        {
            get
            {
                if (frameFillBrush == null)
                {
                    frameFillBrush = new SolidColorBrush(FrameFillColor);
                }

                return frameFillBrush;
            }
        }

        /// <summary>
        /// Drag anchor and current pointer position, in this element's coordinates.
        /// </summary>
        internal Point StartPoint { get; set; }
        internal Point EndPoint { get; set; }

        protected bool Dragging { get; set; }
        /// <summary>
        /// True from a successful copy until the plate animation completes; it switches the frame
        /// to the filled, fading style and triggers the plate.
        /// </summary>
        protected bool Flash { get; set; }

        public event EventHandler SnapshotCompleted;
        /// <summary>
        /// Set when the plate is first drawn and cleared after SnapshotCompleted is raised; while
        /// it is set, OnRender draws no frame and OnMouseMove ignores drags.
        /// </summary>
        private bool isCopiedToClipboard = false;

        /// <summary>
        /// Rect(StartPoint, EndPoint) normalizes any drag direction: start (50,80) and end (10,20)
        /// give X 10, Y 20, width 40 and height 60. Intersecting with the element's bounds trims
        /// any part dragged outside it.
        /// </summary>
        private Rect SnapshotRect
        {
            get
            {
                var rect = new Rect(StartPoint, EndPoint);
                rect.Intersect(new Rect(RenderSize));
                return rect;
            }
        }

        public SnapshotTouchHandler()
        {
            var emptyPoint = new Point(0, 0);
            StartPoint = emptyPoint;
            EndPoint = emptyPoint;

            Cursor = System.Windows.Input.Cursors.Cross;
        }

        /// <summary>
        /// Fires SnapshotCompleted event
        /// </summary>
        protected virtual void OnSnapshoComplated()
        {
            SnapshotCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks snapshot mode active while the handler sits in a visual tree and inactive once it
        /// is removed, provided its DataContext is a PdfDocumentViewModel.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            PdfDocumentViewModel vm = DataContext as PdfDocumentViewModel;

            if (vm == null)
                return;

            vm.IsSnapshotModeActivated = VisualParent != null;
        }

        /// <summary>
        /// Gets its parent <see cref="PDF.Controls.DocumentView"/> that hosts this handler
        /// </summary>
        internal DocumentView DocumentView
        {
            // Walks up the visual tree from the parent and returns the nearest DocumentView, or
            // null if there is none; ExtractBitmap renders the element found here.
            get
            {
                DependencyObject parent = VisualParent;

                while (parent != null)
                {
                    if (parent is DocumentView)
                    {
                        return (DocumentView)parent;
                    }

                    parent = VisualTreeHelper.GetParent(parent);
                }

                return null;
            }
        }

        /// <summary>
        /// Draws only during a flash. Setting isCopiedToClipboard here makes later renders skip the
        /// frame, so the plate is drawn once per copy.
        /// </summary>
        private void DrawCopiedToClipboardPlate(DrawingContext dc)
        {
            if (!Flash)
            {
                return;
            }

            isCopiedToClipboard = true;

            Rect boundaryRect = SnapshotRect;

            FormattedText plateText = new FormattedText(LocalizersRegistry.Localize("PdfSnapshot_PlateText"),
                System.Globalization.CultureInfo.InstalledUICulture,
                FlowDirection.LeftToRight,
                PlateTextFont,
                PlateTextFontSize,
                PlateTextBrush);

            
            // The plate is the text plus 28 units on the left and right and 16 above and below,
            // centred on the selection.
            double plateWidth = plateText.Width + PlateTextMarginLeft * 2;
            double plateHeight = plateText.Height + PlateTextMarginTop * 2;
            Size plateSize = new Size(plateWidth, plateHeight);


            plateText.SetFontStyle(FontStyles.Normal);
            plateText.TextAlignment = TextAlignment.Center;

            Point boundaryCenter = new Point(boundaryRect.Left + boundaryRect.Width / 2,
                boundaryRect.Top + boundaryRect.Height / 2);
            Rect plateRect = new Rect(new Point(
                boundaryCenter.X - plateWidth / 2,
                boundaryCenter.Y - plateHeight / 2),
                plateSize);

            dc.DrawRoundedRectangle(PlateBrush, null, plateRect, 3d, 3d);
            
            // With centred alignment the drawing point's X is the centre of the text, so the text
            // sits at the selection centre, shifted up by half its height.
            Point drawingPoint = new Point(boundaryCenter.X,
                boundaryCenter.Y - plateText.Height / 2);
            dc.DrawText(plateText, drawingPoint);

            // Plate and text fade to 0 over 0.3 s after a 0.5 s hold, and FillBehavior.Stop
            // returns the brushes to their base opacity afterwards. Only the plate animation's
            // completion is handled, and it ends the snapshot cycle.
            var anim = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)))
            {
                To = 0.0,
                By = 0.2f,
                BeginTime = TimeSpan.FromSeconds(0.5),
                FillBehavior = FillBehavior.Stop
            };
            var textAnim = anim.Clone();
            anim.Completed += AnimationPlate_Completed;

            PlateBrush.BeginAnimation(Brush.OpacityProperty, anim);
            PlateTextBrush.BeginAnimation(Brush.OpacityProperty, textAnim);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // A transparent fill over the whole element makes it hit-testable everywhere, so it
            // receives mouse input over empty areas too.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (!isCopiedToClipboard)
            {
                const double frameBorderThickness = 2d;
                if (Dragging || Flash)
                {
                    var borderPen = new Pen(FrameBorderBrush, frameBorderThickness);
                    Brush fillBrush = null;
                    if (Flash)
                    {
                        fillBrush = FrameFillBrush;
                    }

                    Rect snapshotRect = SnapshotRect;
                    // Inflating by the pen width keeps the stroke outside the selected area.
                    snapshotRect.Inflate(frameBorderThickness, frameBorderThickness);
                    drawingContext.DrawRectangle(fillBrush, borderPen, snapshotRect);

                    if (Flash)
                    {
                        // While flashing, the fill and border fade to 0 over 0.5 s, with one
                        // animation instance driving both brushes.
                        var anim = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.5)))
                        {
                            To = 0.0,
                            By = 0.1f
                        };

                        FrameFillBrush.BeginAnimation(Brush.OpacityProperty, anim);
                        FrameBorderBrush.BeginAnimation(Brush.OpacityProperty, anim);

                        DrawCopiedToClipboardPlate(drawingContext);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the cycle: clearing the animations restores the frame and plate brushes for the
        /// next snapshot, a redraw is requested, and SnapshotCompleted is raised before
        /// isCopiedToClipboard is released.
        /// </summary>
        private void AnimationPlate_Completed(object sender, EventArgs e)
        {
            FrameBorderBrush.BeginAnimation(Brush.OpacityProperty, null);
            FrameFillBrush.BeginAnimation(Brush.OpacityProperty, null);
            PlateBrush.BeginAnimation(Brush.OpacityProperty, null);
            Flash = false;
            this.InvalidateVisual();
            OnSnapshoComplated();
            isCopiedToClipboard = false;
        }

        /// <summary>
        /// Collapses both points to the press point so the selection starts empty, and captures the
        /// mouse so move and release events arrive even outside the element.
        /// </summary>
        private void StartDragging(Point pt)
        {
            Flash = false;
            Dragging = true;

            EndPoint = StartPoint = pt;

            this.InvalidateVisual();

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
            // While the plate is shown, moves fall through to the base handler and the selection
            // is left unchanged.
            if (!isCopiedToClipboard && Dragging)
            {
                e.Handled = true;

                EndPoint = e.GetPosition(this);
                InvalidateVisual();
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Walks the logical Parent chain from the visual parent and returns the first Control
        /// background that is set, or null if none is.
        /// </summary>
        private Brush GetBackground()
        {
            FrameworkElement current = VisualParent as FrameworkElement;
            while (current != null)
            {
                System.Windows.Controls.Control control = current as System.Windows.Controls.Control;

                if (control != null && control.Background != null)
                {
                    return control.Background;
                }
                current = current.Parent as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// An empty selection yields no bitmap, so nothing is copied and no flash follows.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (Dragging)
            {

                Dragging = false;
                InvalidateVisual();

                BitmapSource bitmap = ExtractBitmap(SnapshotRect);
                if (bitmap != null)
                {
                    System.Windows.Clipboard.SetImage(bitmap);
                    Flash = true;
                }

                e.Handled = true;
                ReleaseMouseCapture();
            }

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Renders the whole host DocumentView at the screen DPI into a bitmap the size of this
        /// element in device pixels; at 144 dpi, an 800 by 600 element gives 1200 by 900.
        /// </summary>
        BitmapSource ExtractBitmap()
        {
            Rect size = new Rect(0, 0, RenderSize.Width, RenderSize.Height);

            int dpi = DisplayUtils.Dpi;
            int xSize = (int)(size.Width * dpi / 96d);
            int ySize = (int)(size.Height * dpi / 96d);
            RenderTargetBitmap rtb = new RenderTargetBitmap(xSize, ySize, dpi, dpi, PixelFormats.Pbgra32);
            rtb.Render(DocumentView);
            return rtb;
        }
        /// <summary>
        /// Converts the selection from 96-per-inch units to device pixels, rounding the start up
        /// and the end down so only whole pixels inside it are kept. At 144 dpi, X 10.3 and width
        /// 40 give x1 = ceil(15.45) = 16 and x2 = floor(75.45) = 75, which is 59 pixels wide.
        /// </summary>
        private BitmapSource ExtractBitmap(Rect rect)
        {
            int dpi = DisplayUtils.Dpi;

            int x1 = (int)Math.Ceiling(rect.X * dpi / 96d);
            int y1 = (int)Math.Ceiling(rect.Y * dpi / 96d);
            int x2 = (int)Math.Floor((rect.X + rect.Width) * dpi / 96d);
            int y2 = (int)Math.Floor((rect.Y + rect.Height) * dpi / 96d);

            int cx = x2 - x1;
            int cy = y2 - y1;

            // Returns null when the selection covers no whole pixel.
            if (cx <= 0 || cy <= 0)
            {
                return null;
            }

            WriteableBitmap bitmap = new WriteableBitmap(cx, cy, dpi, dpi, PixelFormats.Bgra32, null);
            // Lock and Unlock bracket the direct write into the back buffer; the selected region
            // of the full render is copied in using the target's stride.
            bitmap.Lock();
            ExtractBitmap().CopyPixels(new Int32Rect(x1, y1, cx, cy), bitmap.BackBuffer, cx * cy * 4, bitmap.BackBufferStride);
            bitmap.Unlock();
            return bitmap;
        }
    }
}
