/*
 * Shows a print preview of one page: the paper as a scaled rectangle, its hard margins, and the
 * page image scaled, centred and framed where it spills past the paper. Changing Pages or
 * CurrentPage calls Reload, which cancels any pending render and starts an asynchronous bitmap
 * render of the page. The render result is applied on the UI thread only if it is still the latest
 * request. Changing paper size, orientation, scaling or margins, and every arrange pass, calls
 * Arange, which recomputes all geometry from the canvas size and the page size held in mPageSize.
 * Activation of a PdfPrintViewModel data context also triggers Reload.
 */
using System;
using System.CodeDom.Compiler;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using PDF;
using PDF.Controls;
using PDF.Controls.Collections;

namespace PDFApp.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : UserControl
    {
        /// <summary>
        /// PaperSize is in the same units as mPageSize, which is page size divided by 72, so the
        /// default is 8.5 by 11 in those units.
        /// </summary>
        public static readonly DependencyProperty PaperSizeProperty =
            DependencyProperty.Register("PaperSize", typeof(Size), typeof(PrintPreview), new PropertyMetadata(new Size(8.5, 11), OnPrintSettingsChanged));

        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(PrintPreview), new PropertyMetadata(0, OnPageChanged));

        public static readonly DependencyProperty PagesProperty =
            DependencyProperty.Register("Pages", typeof(PagesCollection), typeof(PrintPreview), new PropertyMetadata(null, OnPageChanged));

        public static readonly DependencyProperty PaperOrientationProperty =
            DependencyProperty.Register("PaperOrientation", typeof(XpsPageOrientation), typeof(PrintPreview), new PropertyMetadata(XpsPageOrientation.Auto, OnPrintSettingsChanged));

        public static readonly DependencyProperty PageScalingModeProperty =
            DependencyProperty.Register("PageScalingMode", typeof(XpsPageScalingMode), typeof(PrintPreview), new PropertyMetadata(XpsPageScalingMode.UserSpecifiedScale, OnPrintSettingsChanged));

        public static readonly DependencyProperty PageScalingFactorProperty =
            DependencyProperty.Register("PageScalingFactor", typeof(Double), typeof(PrintPreview), new PropertyMetadata(1.0, OnPrintSettingsChanged));

        public static readonly DependencyProperty PaperHardMarginsProperty =
            DependencyProperty.Register("PaperHardMargins", typeof(Thickness), typeof(PrintPreview), new PropertyMetadata(new Thickness(0.0), OnPrintSettingsChanged));
 
        /// <summary>
        /// Caps the longer side of the rendered page bitmap and the size this control asks for in
        /// measure.
        /// </summary>
        private readonly float MaxPreviewSize = 1024.0f;

        /// <summary>
        /// Fragment of the render in flight. The completion handler compares against it to drop
        /// stale results, and Cancel clears it.
        /// </summary>
        private PageFragment mFragment;
        private CancellationTokenSource mCancelationTokenScource;
        /// <summary>
        /// Page size of the current page after dividing by 72, in the units of PaperSize. It stays
        /// zero until the first successful Reload.
        /// </summary>
        private Size mPageSize;

        public PrintPreview()
        {
            InitializeComponent();
            // Routes data-context changes so the Activated subscription always follows the current
            // view model.
            this.DataContextChanged += (s, e) => {
                this.OnDataContextChanged(s, e);
            };
            
        }

        private void OnDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.OldValue as ViewModels.PdfPrintViewModel;
            if (model != null)
            {
                // Unsubscribing from the previous model keeps an old model from reloading this
                // preview.
                model.Activated -= this.OnModelActivated;
            }
           
            model = e.NewValue as ViewModels.PdfPrintViewModel;
            if (model != null)
            {
                model.Activated += this.OnModelActivated;
            }
        }

        void OnModelActivated(object sender, EventArgs e)
        {
            this.Reload();
        }

        public Size PaperSize 
        { 
            get { return (Size)GetValue(PaperSizeProperty); } 
            set { SetValue(PaperSizeProperty, value); }
        }

        /// <summary>
        /// Settings changes only affect layout, so the existing page image is kept and only resized
        /// and repositioned.
        /// </summary>
        static void OnPrintSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PrintPreview).Arange();
        }

        public Int32 CurrentPage
        {
            get { return (Int32)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// Both the page index and the page collection change which page is shown, so they need a
        /// fresh render.
        /// </summary>
        static void OnPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PrintPreview).Reload();
        }

        public PagesCollection Pages
        {
            get { return (PagesCollection)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        public XpsPageOrientation PaperOrientation
        {
            get { return (XpsPageOrientation)GetValue(PaperOrientationProperty); }
            set { SetValue(PaperOrientationProperty, value); }
        }

        public XpsPageScalingMode PageScalingMode
        {
            get { return (XpsPageScalingMode)GetValue(PageScalingModeProperty); }
            set { SetValue(PageScalingModeProperty, value); }
        }

        public Double PageScalingFactor
        {
            get { return (Double)GetValue(PageScalingFactorProperty); }
            set { SetValue(PageScalingFactorProperty, value); }
        }

        public Thickness PaperHardMargins
        {
            get { return (Thickness)GetValue(PaperHardMarginsProperty); }
            set { SetValue(PaperHardMarginsProperty, value); }
        }

        /// <summary>
        /// Cancel comes first, so every early return also abandons any earlier render. Out-of-range
        /// indices, a null collection or a null page leave the previous image and geometry
        /// untouched.
        /// </summary>
        private void Reload()
        {
            this.Cancel();
            if (this.Pages == null)
            {
                return;
            }

            if (this.CurrentPage < 0 ||
                this.CurrentPage >= this.Pages.Count)
            {
                return;
            }

            var page = this.Pages[this.CurrentPage];
            if (page == null)
            {
                return;
            }
            this.mPageSize.Width = page.Width / 72.0f;
            this.mPageSize.Height = page.Height / 72.0f;
            // Clearing the old image and calling Arange now sizes the paper for the new page
            // before its bitmap arrives.
            this.xPagePreview.Source = null;
            this.Arange();

            // The bitmap is fitted into a MaxPreviewSize square with aspect kept. For a 612 by 792
            // page, 1024/612 gives a height of about 1325, which is too tall, so the factor
            // becomes 1024/792, about 1.293, giving 791 by 1024.
            var scaleFactor = MaxPreviewSize / page.Width;
            if (page.Height * scaleFactor > MaxPreviewSize)
            {
                scaleFactor = MaxPreviewSize / page.Height;
            }
            var imageWidth = (int)(scaleFactor * page.Width);
            var imageHeight = (int)(scaleFactor * page.Height);
            this.mFragment = new PageFragment(imageWidth, imageHeight, 0, 0,
                                              imageWidth, imageHeight);

            // A new token source for each render lets the next Reload or Cancel stop this one.
            this.mCancelationTokenScource = new CancellationTokenSource();
            this.mFragment.LoadAsync(page,
                                     LoadContentFlags.DisableAnnotations |
                                     LoadContentFlags.GeneratePath,
                                     this.mCancelationTokenScource.Token)
                          .ContinueWith((Task<PageFragment> task) =>
                          {
                              // Faults are logged with their inner exception, and cancellations
                              // are ignored silently. In both cases the current image stays empty.
                              if (task.Exception != null || task.IsCanceled)
                              {
                                  if (task.Exception != null)
                                  {
                                      QuareFen.Logging.Log.WriteError("PRINT_PREVIEW", "{0}", task.Exception.InnerException);
                                  }
                                  return;
                              }
                              // A later Reload or Cancel has replaced or cleared mFragment, so
                              // this result is outdated and is discarded.
                              if (this.mFragment != task.Result)
                              {
                                  return;
                              }
                              // Clearing the fields before showing the image means a later Cancel
                              // has no finished render to cancel.
                              this.mFragment = null;
                              this.mCancelationTokenScource = null;
                              this.xPagePreview.Source = task.Result.ImageSource;
                              this.Arange();
                          }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void Cancel()
        {
            if (this.mCancelationTokenScource != null)
            {
                this.mCancelationTokenScource.Cancel();
            }
            this.mFragment = null;
            this.mCancelationTokenScource = null;
        }

        /// <summary>
        /// Re-running Arange on every arrange pass keeps the layout in step with the canvas's new
        /// actual size.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            this.Arange();
            return size;
        }

        /// <summary>
        /// An infinite constraint is clamped too, so the control never asks for more than 1024 in
        /// either dimension.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            if (constraint.Width > this.MaxPreviewSize)
            {
                constraint.Width = this.MaxPreviewSize;
            }
            if (constraint.Height > this.MaxPreviewSize)
            {
                constraint.Height = this.MaxPreviewSize;
            }
            return constraint;
        }

        /// <summary>
        /// Works in three steps: orient the paper, pick a paper-to-canvas scale and a page-on-paper
        /// scale, then size and centre the paper, margins, page image and overflow frame on the
        /// canvas. Before layout, ActualWidth is 0, so scale is 0 and everything collapses to zero
        /// size.
        /// </summary>
        private void Arange()
        {
            var paperWidth = this.PaperSize.Width;
            var paperHeight = this.PaperSize.Height;

            switch (this.PaperOrientation)
            {
                // Auto matches the paper to the page's shape. For an 8.5 by 11 paper and an 11 by
                // 8.5 page, the paper becomes 11 wide and 8.5 high.
                case XpsPageOrientation.Auto:
                    if (this.mPageSize.Width > this.mPageSize.Height)
                    {
                        paperWidth = Math.Max(this.PaperSize.Width, this.PaperSize.Height);
                        paperHeight = Math.Min(this.PaperSize.Width, this.PaperSize.Height);
                    }
                    else
                    {
                        paperWidth = Math.Min(this.PaperSize.Width, this.PaperSize.Height);
                        paperHeight = Math.Max(this.PaperSize.Width, this.PaperSize.Height);
                    }
                    break;
                case XpsPageOrientation.Portrait:
                    paperWidth = Math.Min(this.PaperSize.Width, this.PaperSize.Height);
                    paperHeight = Math.Max(this.PaperSize.Width, this.PaperSize.Height);
                    break;
                case XpsPageOrientation.Landscape:
                    paperWidth = Math.Max(this.PaperSize.Width, this.PaperSize.Height);
                    paperHeight = Math.Min(this.PaperSize.Width, this.PaperSize.Height);
                    break;
            }

            // Fits the paper into the canvas with aspect kept. On a 550 by 500 canvas with an 11
            // by 8.5 paper, scale is 50, and 8.5 times 50 is 425, which fits.
            var scale = this.xCanvas.ActualWidth / paperWidth;
            if (paperHeight * scale > this.xCanvas.ActualHeight)
            {
                scale = this.xCanvas.ActualHeight / paperHeight;
            }

            // Any scaling mode other than the three handled below leaves the page at its natural
            // size relative to the paper.
            var pageScale = 1.0;

            switch (this.PageScalingMode)
            {
                case XpsPageScalingMode.UserSpecifiedScale:
                    pageScale = this.PageScalingFactor;
                    break;
                // Scale fits the page to the paper in either direction, so a 17 by 11 page on 8.5
                // by 11 paper gets 0.5, and a small page is enlarged.
                case XpsPageScalingMode.Scale:
                    pageScale = paperWidth / this.mPageSize.Width;
                    if (pageScale * this.mPageSize.Height > paperHeight)
                    {
                        pageScale = paperHeight / this.mPageSize.Height;
                    }
                    break;
                // ScaleDown only shrinks. A page already smaller than the paper keeps 1.0.
                case XpsPageScalingMode.ScaleDown:
                    if (this.mPageSize.Width > paperWidth)
                    {
                        pageScale = paperWidth / this.mPageSize.Width;
                    }
                    if (pageScale * this.mPageSize.Height > paperHeight)
                    {
                        pageScale = paperHeight / this.mPageSize.Height;
                    }
                    break;
            }

            // Lowers the canvas scale when the scaled page would be wider or taller than the
            // canvas, so the page image always stays visible even when it overflows the paper.
            if (scale * pageScale * this.mPageSize.Width > this.xCanvas.ActualWidth)
            {
                scale = this.xCanvas.ActualWidth / (this.mPageSize.Width * pageScale);
            }

            if (scale * pageScale * this.mPageSize.Height > this.xCanvas.ActualHeight)
            {
                scale = this.xCanvas.ActualHeight / (this.mPageSize.Height * pageScale);
            }

            this.xPaper.Width = scale * paperWidth;
            this.xPaper.Height = scale * paperHeight;

            this.xWatermarkView.Width = this.xPaper.Width;
            this.xWatermarkView.Height = this.xPaper.Height;
            this.xWatermarkView.InvalidateVisual();

            this.xPaperMargins.Width = this.xPaper.Width;
            this.xPaperMargins.Height = this.xPaper.Height;

            this.xPagePreview.Width = scale * this.mPageSize.Width * pageScale;
            this.xPagePreview.Height = scale * this.mPageSize.Height * pageScale;

            // When the paper keeps its configured height, it is not rotated and the margins apply
            // as given. Otherwise each margin shifts one side, so left takes Top, top takes Right,
            // right takes Bottom and bottom takes Left. Margins are divided by 1440, multiplied by
            // the canvas scale, and clamped at zero.
            if (paperHeight == this.PaperSize.Height)
            {
                this.xPaperMargins.BorderThickness = new Thickness(Math.Max(0, this.PaperHardMargins.Left / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Top / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Right / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Bottom / 1440.0 * scale));

            }
            else
            {
                this.xPaperMargins.BorderThickness = new Thickness(Math.Max(0, this.PaperHardMargins.Top / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Right / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Bottom / 1440.0 * scale),
                                                                   Math.Max(0, this.PaperHardMargins.Left / 1440.0 * scale));

            }


            // The paper and page image are each centred independently on the canvas, so a page
            // larger than the paper overhangs it equally on both sides.
            var paperRect = new Rect((this.xCanvas.ActualWidth - this.xPaper.Width) / 2.0,
                                     (this.xCanvas.ActualHeight - this.xPaper.Height) / 2.0,
                                     this.xPaper.Width, this.xPaper.Height);

            var previewRect = new Rect((this.xCanvas.ActualWidth - this.xPagePreview.Width) / 2.0,
                                       (this.xCanvas.ActualHeight - this.xPagePreview.Height) / 2.0,
                                       this.xPagePreview.Width, this.xPagePreview.Height);

            Canvas.SetLeft(this.xPaper, paperRect.Left);
            Canvas.SetTop(this.xPaper, paperRect.Top);

            Canvas.SetLeft(this.xWatermarkView, paperRect.Left);
            Canvas.SetTop(this.xWatermarkView, paperRect.Top);

            Canvas.SetLeft(this.xPaperMargins, paperRect.Left);
            Canvas.SetTop(this.xPaperMargins, paperRect.Top);

            Canvas.SetLeft(this.xPagePreview, previewRect.Left);
            Canvas.SetTop(this.xPagePreview, previewRect.Top);

            // After this call, paperRect holds only the part of the page inside the paper, which
            // the frame borders below are measured against.
            paperRect.Intersect(previewRect);
            this.xVisibleFrame.Width = previewRect.Width;
            this.xVisibleFrame.Height = previewRect.Height;
            Canvas.SetLeft(this.xVisibleFrame, previewRect.Left);
            Canvas.SetTop(this.xVisibleFrame, previewRect.Top);
            // The frame covers the whole page image. Each border is as thick as the page's
            // overhang beyond the paper on that side, and is zero where the page stays inside.
            this.xVisibleFrame.BorderThickness = new Thickness(
                Math.Max(0, paperRect.Left - previewRect.Left),
                Math.Max(0, paperRect.Top - previewRect.Top),
                Math.Max(0, previewRect.Right - paperRect.Right),
                Math.Max(0, previewRect.Bottom - paperRect.Bottom));

            this.xVisibleFrame.Visibility = Visibility.Visible;
            this.xVisibleRect.Visibility = Visibility.Hidden;

            // The visible-area outline is shown only when the page overhangs the paper by more
            // than one unit on some side, which ignores rounding noise.
            if (paperRect.Top > previewRect.Top + 1.0 ||
                paperRect.Left > previewRect.Left + 1.0 ||
                paperRect.Bottom + 1.0 < previewRect.Bottom ||
                paperRect.Right + 1.0 < previewRect.Right)
            {
                this.xVisibleRect.Width = paperRect.Width;
                this.xVisibleRect.Height = paperRect.Height;
                Canvas.SetLeft(this.xVisibleRect, paperRect.Left);
                Canvas.SetTop(this.xVisibleRect, paperRect.Top);
                this.xVisibleRect.Visibility = Visibility.Visible;
            }
        }
    }
}
