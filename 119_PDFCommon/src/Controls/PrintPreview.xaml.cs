/*
 * Shows a scaled preview of one PDF page laid on a sheet of paper for printing. Changes to Pages
 * or CurrentPage, or an Activated event from a PdfPrintViewModel data context, go through Reload.
 * Reload cancels any render in flight, records the page size in inches and starts an asynchronous
 * bitmap render capped at MaxPreviewSize pixels, whose continuation installs the image on the UI
 * thread. Changes to paper size, orientation, scaling or hard margins, and every arrange pass, go
 * only through Arange, which sizes and centres the paper, margin, watermark, page image and
 * clipping frames on xCanvas from mPageSize and the current settings. mTask and
 * mCancelationTokenScource are the shared state that lets a newer render or Cancel discard an
 * older result.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows;
using MiraLor;
using System.Windows.Media.Imaging;
using PDF;
using PDFCommon.ViewModels;
using Rect = System.Windows.Rect;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : UserControl
    {
        /// <summary>
        /// Render currently awaited; the continuation compares itself against this field to drop
        /// results from a superseded Reload.
        /// </summary>
        private Task<BitmapSource> mTask;
        /// <summary>
        /// Token source for the render in mTask; Cancel signals it, and both fields are always
        /// cleared together.
        /// </summary>
        private CancellationTokenSource mCancelationTokenScource;
        /// <summary>
        /// Upper bound in pixels on the longer side of the rendered page bitmap, and on each side
        /// of the size this control asks for in MeasureOverride.
        /// </summary>
        private readonly float MaxPreviewSize = 1024.0f;

        public PrintPreview()
        {
            InitializeComponent();
            // Re-hooks the model's Activated event whenever the data context is swapped.
            DataContextChanged += (s, e) => OnDataContextChanged(s, e);
        }

        /// <summary>
        /// Unsubscribes from the old PdfPrintViewModel before subscribing to the new one, so the
        /// control reloads only for the current model; other data context types are ignored.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is PdfPrintViewModel)
            {
                (e.OldValue as PdfPrintViewModel).Activated -= OnModelActivated;
            }
            if (e.NewValue is PdfPrintViewModel)
            {
                (e.NewValue as PdfPrintViewModel).Activated += OnModelActivated;
            }
        }
        /// <summary>
        /// Activation of the model forces a fresh render of the current page, even when Pages and
        /// CurrentPage are unchanged.
        /// </summary>
        void OnModelActivated(object sender, EventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// Paper size in inches (Arange multiplies it by 96 for the watermark), default 8.5 by 11;
        /// orientation decides which side becomes the width, so either order works.
        /// </summary>
        public static readonly DependencyProperty PaperSizeProperty = DependencyProperty.Register("PaperSize", typeof(Size), typeof(PrintPreview), new PropertyMetadata(new Size(8.5, 11), OnPrintSettingsChanged));

        public Size PaperSize
        {
            get { return (Size)GetValue(PaperSizeProperty); }
            set { SetValue(PaperSizeProperty, value); }
        }

        /// <summary>
        /// Shared callback for the paper and scaling properties: these change only the layout, so
        /// the existing page bitmap is kept and Arange just recomputes the frames.
        /// </summary>
        static void OnPrintSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PrintPreview).Arange();
        }

        /// <summary>
        /// Zero-based index into Pages; values outside 0..Count-1 make Reload return without
        /// replacing the current image.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(int), typeof(PrintPreview), new PropertyMetadata(0, OnPageChanged));

        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// Both CurrentPage and Pages use this callback, since either one changes which page must
        /// be rendered.
        /// </summary>
        static void OnPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PrintPreview).Reload();
        }

        public static readonly DependencyProperty PagesProperty = DependencyProperty.Register("Pages", typeof(PDF.Controls.Collections.PagesCollection), typeof(PrintPreview), new PropertyMetadata(null, OnPageChanged));

        public PDF.Controls.Collections.PagesCollection Pages
        {
            get { return (PDF.Controls.Collections.PagesCollection)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        public static readonly DependencyProperty PaperOrientationProperty = DependencyProperty.Register("PaperOrientation", typeof(XpsPageOrientation), typeof(PrintPreview), new PropertyMetadata(XpsPageOrientation.Auto, OnPrintSettingsChanged));

        public XpsPageOrientation PaperOrientation
        {
            get { return (XpsPageOrientation)GetValue(PaperOrientationProperty); }
            set { SetValue(PaperOrientationProperty, value); }
        }

        public static readonly DependencyProperty PageScalingModeProperty = DependencyProperty.Register("PageScalingMode", typeof(XpsPageScalingMode), typeof(PrintPreview), new PropertyMetadata(XpsPageScalingMode.Custom, OnPrintSettingsChanged));
        public XpsPageScalingMode PageScalingMode
        {
            get { return (XpsPageScalingMode)GetValue(PageScalingModeProperty); }
            set { SetValue(PageScalingModeProperty, value); }
        }

        /// <summary>
        /// Read only when PageScalingMode is Custom; 1 shows the page at its natural size relative
        /// to the paper.
        /// </summary>
        public static readonly DependencyProperty PageScalingFactorProperty = DependencyProperty.Register("PageScalingFactor", typeof(double), typeof(PrintPreview), new PropertyMetadata((double)1, OnPrintSettingsChanged));
        public double PageScalingFactor
        {
            get { return (double)GetValue(PageScalingFactorProperty); }
            set { SetValue(PageScalingFactorProperty, value); }
        }

        /// <summary>
        /// Unprintable margins of the sheet, in 1/1440 inch units as the conversion in Arange
        /// shows.
        /// </summary>
        public static readonly DependencyProperty PaperHardMarginsProperty = DependencyProperty.Register("PaperHardMargins", typeof(Thickness), typeof(PrintPreview), new PropertyMetadata(new Thickness(0), OnPrintSettingsChanged));
        public Thickness PaperHardMargins
        {
            get { return (Thickness)GetValue(PaperHardMarginsProperty); }
            set { SetValue(PaperHardMarginsProperty, value); }
        }



        /// <summary>
        /// Any render in flight is cancelled first, even when the checks below then return early;
        /// in that case the previous image stays shown.
        /// </summary>
        private void Reload()
        {
            Cancel();
            if (Pages == null)
            {
                return;
            }
            if (CurrentPage < 0 || CurrentPage >= Pages.Count)
            {
                return;
            }

            PDF.Page page = Pages[CurrentPage];
            if (page == null)
            {
                return;
            }

            // Page content sizes are in points, 72 per inch, so 612 by 792 becomes 8.5 by 11
            // inches, the unit Arange shares with PaperSize.
            mPageSize.Width = page.ContentWidth / 72.0;
            mPageSize.Height = page.ContentHeight / 72.0;

            // The stale image is cleared and the frames are laid out for the new page size while
            // the new bitmap loads.
            xPagePreview.Source = null;

            Arange();

            // Fits the bitmap so its longer side is MaxPreviewSize. For 612 by 792, 1024/612 gives
            // a height of about 1325, too tall, so the scale becomes 1024/792 and the bitmap is
            // 791 by 1024.
            double scale = MaxPreviewSize / page.ContentWidth;
            if (page.ContentHeight * scale > MaxPreviewSize)
            {
                scale = MaxPreviewSize / page.ContentHeight;
            }

            int xSize = (int)(scale * page.ContentWidth);
            int ySize = (int)(scale * page.ContentHeight);
            LoadContentFlags flags = LoadContentFlags.Render | LoadContentFlags.Edits | LoadContentFlags.RotatedImages | LoadContentFlags.Fields;

            mCancelationTokenScource = new CancellationTokenSource();
            // Renders the whole page into an xSize by ySize bitmap, including page content, edits,
            // rotated images and form fields.
            mTask = PDF.Controls.PageViewportV2.LoadFragmentAsync(page, 0, 0, xSize, ySize, xSize, ySize, flags, mCancelationTokenScource.Token);
            // FromCurrentSynchronizationContext runs the continuation on the UI thread, which the
            // Source and layout updates require; it also guarantees mTask is already assigned when
            // the check below runs.
            mTask.ContinueWith(task =>
            {
                // A newer Reload or Cancel has replaced mTask, so this result belongs to a page
                // that is no longer wanted.
                if (mTask != task)
                {
                    return;
                }
                // Failures are logged with the inner exception and cancellations are dropped
                // silently; the image then stays empty until the next Reload.
                if (task.Exception != null || task.IsCanceled)
                {
                    if (task.Exception != null)
                    {
                        QuareFen.Logging.Log.WriteError("PRINT_PREVIEW", "{0}", task.Exception.InnerException);
                    }
                    return;
                }

                // Clearing the fields marks no render as pending, so a later Cancel has nothing to
                // signal.
                mTask = null;
                mCancelationTokenScource = null;

                this.xPagePreview.Source = task.Result;

                Arange();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Signals the running render, if any, and forgets it; a continuation that still arrives
        /// fails the mTask check in Reload and is discarded.
        /// </summary>
        private void Cancel()
        {
            if (mCancelationTokenScource != null)
            {
                mCancelationTokenScource.Cancel();
            }
            mTask = null;
            mCancelationTokenScource = null;

        }

        /// <summary>
        /// Size of the current page's content in inches, set by Reload; 0 by 0 until a page has
        /// been loaded.
        /// </summary>
        Size mPageSize;

        /// <summary>
        /// Recomputes the preview layout on every arrange pass so the paper and page follow changes
        /// in the control's size.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);

            Arange();
            return size;
        }

        /// <summary>
        /// The base measure runs for the children but its result is not used; the control asks for
        /// the offered size clamped to MaxPreviewSize on each side, so an unbounded constraint
        /// yields 1024.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);

            if (constraint.Width > MaxPreviewSize)
            {
                constraint.Width = MaxPreviewSize;
            }
            if (constraint.Height > MaxPreviewSize)
            {
                constraint.Height = MaxPreviewSize;
            }
            return constraint;
        }

        /// <summary>
        /// Sheet width and height as displayed, in inches; the orientation switch below may swap
        /// them.
        /// </summary>
        private void Arange()
        {
            double paperWidth = this.PaperSize.Width;
            double paperHeight = this.PaperSize.Height;

            // Auto orients the sheet like the page content, so a wider-than-tall page gets the
            // longer paper side as width; Portrait and Landscape force the shorter or the longer
            // side as width.
            switch (PaperOrientation)
            {
                case XpsPageOrientation.Auto:
                    {
                        // flip paper size depending on page content orientation
                        if (mPageSize.Width > mPageSize.Height) // landscape
                        {
                            paperWidth = Math.Max(PaperSize.Width, PaperSize.Height);
                            paperHeight = Math.Min(PaperSize.Width, PaperSize.Height);
                        }
                        else // portrait
                        {
                            paperWidth = Math.Min(PaperSize.Width, PaperSize.Height);
                            paperHeight = Math.Max(PaperSize.Width, PaperSize.Height);
                        }
                        break;
                    }
                case XpsPageOrientation.Portrait:
                    {
                        paperWidth = Math.Min(PaperSize.Width, PaperSize.Height);
                        paperHeight = Math.Max(PaperSize.Width, PaperSize.Height);
                        break;
                    }
                case XpsPageOrientation.Landscape:
                    {
                        paperWidth = Math.Max(PaperSize.Width, PaperSize.Height);
                        paperHeight = Math.Min(PaperSize.Width, PaperSize.Height);
                        break;
                    }
            }


            // Display units per inch for the sheet, fitted to the canvas. With a 400 by 400 canvas
            // and 8.5 by 11 paper, 400/8.5 is about 47 and gives a height near 518, so the scale
            // drops to 400/11, about 36.4, and the sheet is drawn about 309 by 400.
            double scale = this.xCanvas.ActualWidth / paperWidth;

            if (paperHeight * scale > this.xCanvas.ActualHeight)
            {
                scale = this.xCanvas.ActualHeight / paperHeight;
            }


            // Page size relative to its natural size on the paper. MaxSize enlarges or shrinks the
            // page to fill the sheet while keeping its aspect; MinSize only shrinks a page larger
            // than the sheet and otherwise keeps 1.
            double scalingFactor = 1f;
            switch (PageScalingMode)
            {
                case XpsPageScalingMode.Custom:
                    {
                        scalingFactor = PageScalingFactor;
                        break;
                    }
                case XpsPageScalingMode.MaxSize:
                    {
                        scalingFactor = (paperWidth / mPageSize.Width);
                        if (scalingFactor * mPageSize.Height > paperHeight)
                        {
                            scalingFactor = paperHeight / mPageSize.Height;
                        }
                        break;
                    }
                case XpsPageScalingMode.MinSize:
                    {
                        if (mPageSize.Width > paperWidth)
                        {
                            scalingFactor = paperWidth / mPageSize.Width;
                        }
                        if (scalingFactor * mPageSize.Height > paperHeight)
                        {
                            scalingFactor = paperHeight / mPageSize.Height;
                        }
                        break;
                    }
            }

            // If the scaled page would overflow the canvas, the scale shrinks until it fits, and
            // the sheet shrinks with it. On the 400 by 400 canvas, an 8.5 by 11 page at Custom
            // factor 2 goes through 400/17 and then 400/22, about 18.2, so the page is 309 by 400
            // and the sheet about 155 by 200.
            if (scale * scalingFactor * mPageSize.Width > xCanvas.ActualWidth)
            {
                scale = xCanvas.ActualWidth / (mPageSize.Width * scalingFactor);
            }
            if (scale * scalingFactor * mPageSize.Height > xCanvas.ActualHeight)
            {
                scale = xCanvas.ActualHeight / (mPageSize.Height * scalingFactor);
            }

            xPaper.Width = scale * paperWidth;
            xPaper.Height = scale * paperHeight;

            // The watermark view gets the displayed size plus the sheet size in 96-per-inch units,
            // 816 by 1056 for 8.5 by 11, and is redrawn.
            xWatermarkView.Width = xPaper.Width;
            xWatermarkView.Height = xPaper.Height;
            xWatermarkView.PaperWidth = paperWidth * 96;
            xWatermarkView.PaperHeight = paperHeight * 96;
            xWatermarkView.InvalidateVisual();


            xPaperMargins.Width = xPaper.Width;
            xPaperMargins.Height = xPaper.Height;
            // The page image size includes the scaling factor and the sheet size does not, so the
            // page may extend past the sheet.
            xPagePreview.Width = scale * mPageSize.Width * scalingFactor;
            xPagePreview.Height = scale * mPageSize.Height * scalingFactor;

            // Hard margins are in 1/1440 inch. For example, 360 = 0.25 in = 24 units at 96 per
            // inch. When the displayed paper is turned relative to PaperSize, the margins rotate
            // with it: top becomes left, right becomes top, bottom becomes right, and left becomes
            // bottom. Negative margins are clamped to 0.
            if (paperHeight == PaperSize.Height)
            {
                // This branch also covers a square sheet. Display borders use the on-screen scale,
                // while watermark margins use 96 units per inch.
                xPaperMargins.BorderThickness = new Thickness(  Math.Max(0, PaperHardMargins.Left  /1440*scale), // left
                                                                Math.Max(0, PaperHardMargins.Top   /1440*scale), // top
                                                                Math.Max(0, PaperHardMargins.Right /1440*scale), // right
                                                                Math.Max(0, PaperHardMargins.Bottom/1440*scale));// bottom
                xWatermarkView.PaperHardMargins = new Thickness(Math.Max(0, PaperHardMargins.Left   /1440*96), // left
                                                                Math.Max(0, PaperHardMargins.Top    /1440*96), // top
                                                                Math.Max(0, PaperHardMargins.Right  /1440*96), // right
                                                                Math.Max(0, PaperHardMargins.Bottom /1440*96));// bottom
            }
            else
            {
                xPaperMargins.BorderThickness = new Thickness(  Math.Max(0, PaperHardMargins.Top   /1440*scale), // left
                                                                Math.Max(0, PaperHardMargins.Right /1440*scale), // top
                                                                Math.Max(0, PaperHardMargins.Bottom/1440*scale), // right
                                                                Math.Max(0, PaperHardMargins.Left  /1440*scale));// bottom
                xWatermarkView.PaperHardMargins = new Thickness(Math.Max(0, PaperHardMargins.Top    /1440*96), // left
                                                                Math.Max(0, PaperHardMargins.Right  /1440*96), // top
                                                                Math.Max(0, PaperHardMargins.Bottom /1440*96), // right
                                                                Math.Max(0, PaperHardMargins.Left   /1440*96));// bottom
            }

            // Sheet and page image are each centred on the canvas, independently of each other.
            Rect paperFrame = new Rect((xCanvas.ActualWidth - xPaper.Width) / 2,
                                     (xCanvas.ActualHeight - xPaper.Height) / 2,
                                     xPaper.Width,
                                     xPaper.Height);

            Rect pagePreviewFrame = new Rect((xCanvas.ActualWidth - xPagePreview.Width) / 2,
                                     (xCanvas.ActualHeight - xPagePreview.Height) / 2,
                                     xPagePreview.Width,
                                     xPagePreview.Height);

            Canvas.SetLeft(xPaper, paperFrame.Left);
            Canvas.SetTop(xPaper, paperFrame.Top);
            Canvas.SetLeft(xWatermarkView, paperFrame.Left);
            Canvas.SetTop(xWatermarkView, paperFrame.Top);
            Canvas.SetLeft(xPaperMargins, paperFrame.Left);
            Canvas.SetTop(xPaperMargins, paperFrame.Top);

            Canvas.SetLeft(xPagePreview, pagePreviewFrame.Left);
            Canvas.SetTop(xPagePreview, pagePreviewFrame.Top);


            // After this, paperFrame holds only the part of the page image that lies on the sheet.
            paperFrame.Intersect(pagePreviewFrame);

            this.xVisibleFrame.Width = pagePreviewFrame.Width;
            this.xVisibleFrame.Height = pagePreviewFrame.Height;

            Canvas.SetLeft(xVisibleFrame, pagePreviewFrame.Left);
            Canvas.SetTop(xVisibleFrame, pagePreviewFrame.Top);

            // xVisibleFrame covers the page image, and each border is as thick as the strip of
            // page that falls outside the sheet on that side. In the factor-2 example the sheet
            // starts about 77 units right of and 100 below the page image's corner, giving borders
            // of about 77, 100, 77 and 100.
            this.xVisibleFrame.BorderThickness = new Thickness(
                Math.Max(0, paperFrame.Left - pagePreviewFrame.Left),
                Math.Max(0, paperFrame.Top - pagePreviewFrame.Top),
                Math.Max(0, pagePreviewFrame.Right - paperFrame.Right),
                Math.Max(0, pagePreviewFrame.Bottom - paperFrame.Bottom)
                );

            this.xVisibleFrame.Visibility = Visibility.Visible;

            this.xVisibleRect.Visibility = Visibility.Collapsed;
            // xVisibleRect outlines the printable part only when the page is clipped by more than
            // one unit on some side, so rounding differences do not make it appear.
            if (paperFrame.Top > pagePreviewFrame.Top + 1 ||
                paperFrame.Left > pagePreviewFrame.Left + 1 ||
                paperFrame.Bottom + 1 < pagePreviewFrame.Bottom ||
                paperFrame.Right + 1 < pagePreviewFrame.Right)
            {
                this.xVisibleRect.Width = paperFrame.Width;
                this.xVisibleRect.Height = paperFrame.Height;

                Canvas.SetLeft(xVisibleRect, paperFrame.Left);
                Canvas.SetTop(xVisibleRect, paperFrame.Top);

                this.xVisibleRect.Visibility = Visibility.Visible;
            }




        }


    }
}
