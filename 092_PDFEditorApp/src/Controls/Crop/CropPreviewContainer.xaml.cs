/*
 * Shows a rendered preview of one PDF page with a crop tool laid over it, and keeps the tool's
 * rectangle in step with the two-way CurrentPdfCropRect property. Setting CurrentPage cancels any
 * pending render, then sizes and centres the paper in inches. It then renders a bitmap whose
 * longer side is 1024 pixels in the background and shows it on the UI thread. Starting a render
 * also rebuilds the two conversion delegates between PDF crop-box coordinates and crop-tool
 * coordinates, so crop changes in both directions depend on a page having begun loading.
 * Mouse-wheel and navigation commands are routed to the dialog's view model.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PDF;
using PDF.Controls;
using PDFEditorApp.ViewModels;
using MiraLor.Utils;
using QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools;
using Page = PDF.Page;
using Rect = PDF.Rect;
using Point = PDF.Point;
using Matrix = PDF.Matrix;
using Size = System.Windows.Size;

namespace PDFEditorApp.Controls.Crop
{
    public partial class CropPreviewContainer : UserControl, ICroppable
    {
        /// <summary>
        /// A new page starts a fresh render through ReloadPreview; a dependency property callback
        /// fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register(nameof(CurrentPage), typeof(Page), typeof(CropPreviewContainer),
                new PropertyMetadata(PageChangedCallback));

        /// <summary>
        /// Crop box in PDF page coordinates. It binds two-way by default, so crop-tool edits
        /// written here flow back to the binding source, and the change callback pushes outside
        /// edits into the tool.
        /// </summary>
        public static readonly DependencyProperty CurrentPdfCropRectProperty = DependencyProperty.Register(
            nameof(CurrentPdfCropRect), typeof(Rect), typeof(CropPreviewContainer),
            new FrameworkPropertyMetadata(default(Rect),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                CurrentPdfCropRectChangedCallback));

        /// <summary>
        /// The render now awaited; the continuation in ReloadPreview compares against it to drop
        /// the results of superseded renders.
        /// </summary>
        private Task<BitmapSource> previewTask;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Page size in inches (points divided by 72), which Arange fits into the canvas.
        /// </summary>
        private Size pageSize;

        // Crop preview size:
        private const float MaxPreviewSize = 1024;

        /// <summary>
        /// Set by LoadFragmentAsync for the page being rendered and maps a PDF crop box onto the
        /// crop tool; while it is still null, property changes are not passed to the tool.
        /// </summary>
        private Action<Rect> updateCropToolCropRect;
        /// <summary>
        /// Assigned in PageCropBoxToCropToolCropRect; it maps a crop-tool rectangle back to a PDF
        /// crop box using the scales and inverted matrix of the latest render.
        /// </summary>
        private Func<System.Windows.Rect, Rect> cropToolRectToPageCropBox;

        private LimitedCropTool CropTool { get; } = new LimitedCropTool(new PdfExtraCropAdorner());

        public CropPreviewContainer()
        {
            InitializeComponent();
            CropTool.AttachUI(CropPreviewPanel, this);

            // Each crop-tool change is converted back to PDF coordinates and stored in
            // CurrentPdfCropRect, which reaches the bound source; the converter is only assigned
            // once a render has started.
            CropTool.CropRectangleChanged += (_, _) => { CurrentPdfCropRect = cropToolRectToPageCropBox(CropTool.CropRect); };
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            RoutedUICommand command;
            // Scrolling down pages forward and scrolling up pages back.
            if (e.Delta < 0)
            {
                command = NavigationCommands.NextPage;
            }
            else
            {
                command = NavigationCommands.PreviousPage;
            }

            // CanExecute finds the command bindings that OnDataContextChanged added to this
            // control; when the command cannot run, the event falls through to the base handler
            // unhandled.
            if (command.CanExecute(null, this))
            {
                command.Execute(null, this);
                e.Handled = true;
                return;
            }

            base.OnMouseWheel(e);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            switch (e.NewValue)
            {
                // Only a CropDialogViewModel data context wires navigation, and any other value,
                // including null, adds no bindings. Each binding runs a view-model action and asks
                // the view model whether it is enabled.
                case CropDialogViewModel viewModel:
                    this.AddHandledCommandBinding(NavigationCommands.NextPage, _ => { viewModel.NavigatePageNext(); },
                        () => viewModel.CanNavigatePageNext);
                    this.AddHandledCommandBinding(NavigationCommands.PreviousPage, _ => { viewModel.NavigatePagePrev(); },
                        () => viewModel.CanNavigatePagePrev);
                    this.AddHandledCommandBinding(NavigationCommands.FirstPage, _ => { viewModel.NavigatePageFirst(); },
                        () => viewModel.CanNavigatePageFirst);
                    this.AddHandledCommandBinding(NavigationCommands.LastPage, _ => { viewModel.NavigatePageLast(); },
                        () => viewModel.CanNavigatePageLast);
                    this.AddHandledCommandBinding(NavigationCommands.GoToPage, viewModel.NavigateTo,
                        () => viewModel.CanNavigateTo);
                    break;
            }
        }

        /// <summary>
        /// The crop tool's working area is the panel's size, which reads as 0 while it is unset.
        /// </summary>
        double ICroppable.Width => CropPreviewPanel.Width.GetValueOrDefault();

        double ICroppable.Height => CropPreviewPanel.Height.GetValueOrDefault();

        public double ActualScaleFactor => 1;

        public Page CurrentPage
        {
            get => (Page) GetValue(CurrentPageProperty);
            set => SetValue(CurrentPageProperty, value);
        }

        private static void PageChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((CropPreviewContainer) sender).ReloadPreview();
        }

        public Rect CurrentPdfCropRect
        {
            get => (Rect) GetValue(CurrentPdfCropRectProperty);
            set => SetValue(CurrentPdfCropRectProperty, value);
        }

        private static void CurrentPdfCropRectChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = (CropPreviewContainer) sender;

            view.updateCropToolCropRect?.Invoke(view.CurrentPdfCropRect);
        }

        private void ReloadPreview()
        {
            // Cancelling first clears previewTask, so the continuation of any older render returns
            // early instead of overwriting this page's image.
            CancelPreview();

            if (CurrentPage == null)
            {
                return;
            }

            // Points to inches: 612 x 792 points become 8.5 x 11 inches.
            pageSize.Width = CurrentPage.MediaWidth / 72.0;
            pageSize.Height = CurrentPage.MediaHeight / 72.0;
            PagePreviewImage.Source = null;

            // Lays out the empty paper now, so its size and position are right before the bitmap
            // arrives.
            Arange();

            //Scale to the image to fit our 1024x1024 max preview size
            var scale = MaxPreviewSize / CurrentPage.MediaWidth;
            // Fit the longer side to 1024 pixels. For 612 x 792 points, 1024/612 = 1.673 makes the
            // height 1325, which is too tall, so the scale becomes 1024/792 = 1.293, giving a 791
            // x 1024 bitmap after truncation.
            if (CurrentPage.MediaHeight * scale > MaxPreviewSize)
            {
                scale = MaxPreviewSize / CurrentPage.MediaHeight;
            }

            var pageWidth = (int) (scale * CurrentPage.MediaWidth);
            var pageHeight = (int) (scale * CurrentPage.MediaHeight);

            cancellationTokenSource = new CancellationTokenSource();
            previewTask = LoadFragmentAsync(CurrentPage, pageWidth, pageHeight, cancellationTokenSource.Token);
            // The continuation runs on the UI thread's synchronization context, so it may touch
            // the image and layout. A task that no longer equals previewTask, because it was
            // cancelled or replaced, is ignored.
            previewTask.ContinueWith(task =>
            {
                if (previewTask != task)
                {
                    return;
                }

                previewTask = null;
                cancellationTokenSource = null;

                PagePreviewImage.Source = task.Result;

                // Lays out again with the loaded image in place.
                Arange();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task<BitmapSource> LoadFragmentAsync(Page page, int pageWidth, int pageHeight,
            CancellationToken cancellationToken)
        {
            var bitmap = new Bitmap(pageWidth, pageHeight);
            // Maps the page's media box onto the whole pageWidth x pageHeight bitmap; the crop
            // conversions reuse this same matrix.
            var transformMatrix = page.MakeTransformMappingMediaToRect(0, 0, pageWidth, pageHeight);

            // This runs before the await, on the calling thread. It replaces the crop delegate for
            // this page and applies the current crop box to the tool at once, before rendering
            // finishes.
            updateCropToolCropRect = cropBox =>
            {
                CropTool.CropRect = PageCropBoxToCropToolCropRect(cropBox, transformMatrix, pageWidth, pageHeight);
            };
            updateCropToolCropRect(CurrentPdfCropRect);

            // Rendering receives the token, which CancelPreview cancels.
            await page.LoadBitmapAsync(transformMatrix, bitmap,
                LoadContentFlags.Full, cancellationToken);
            // Bgra32 uses four bytes per pixel, so the stride is width * 4 and the buffer is width
            // * height * 4 bytes. The pixels stay locked until Create has read them.
            var bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height,
                DisplayUtils.Dpi, DisplayUtils.Dpi, System.Windows.Media.PixelFormats.Bgra32, null,
                bitmap.LockPixels(), bitmap.Width * bitmap.Height * 4, bitmap.Width * 4);
            bitmap.ReleasePixels();
            return bitmapSource;
        }

        /// <summary>
        /// Converts in two steps: through the render matrix into bitmap pixels, then by panel size
        /// over bitmap size into panel units. For a 791-pixel-wide bitmap shown in a 309-unit
        /// panel, x scales by 309/791 = 0.39. It also stores the reverse conversion built from the
        /// same scales and the inverted matrix.
        /// </summary>
        private System.Windows.Rect PageCropBoxToCropToolCropRect(Rect cropBox, Matrix transformMatrix, int pageWidth, int pageHeight)
        {
            var lowerLeft = cropBox.LowerLeft * transformMatrix;
            var upperRight = cropBox.UpperRight * transformMatrix;
            // The panel size was set by the Arange call made before this render began.
            var cropToolScaleWidth = CropPreviewPanel.Width / pageWidth;
            var cropToolScaleHeight = CropPreviewPanel.Height / pageHeight;

            var inverseTransformMatrix = transformMatrix;
            inverseTransformMatrix.Invert();
            cropToolRectToPageCropBox = cropToolRect =>
            {
                return CropToolRectToPageCropBox(cropToolRect.X, cropToolRect.Y, cropToolRect.Width, cropToolRect.Height,
                    cropToolScaleWidth, cropToolScaleHeight, inverseTransformMatrix);
            };

            return new System.Windows.Rect(
                new System.Windows.Point(lowerLeft.x * cropToolScaleWidth, lowerLeft.y * cropToolScaleHeight),
                new System.Windows.Point(upperRight.x * cropToolScaleWidth, upperRight.y * cropToolScaleHeight));
        }

        /// <summary>
        /// Undoes PageCropBoxToCropToolCropRect in reverse order. It divides panel coordinates by
        /// the scales to get bitmap pixels, then maps (x, y) and (x + width, y + height) back
        /// through the inverted matrix as the two corners of the crop box.
        /// </summary>
        private Rect CropToolRectToPageCropBox(double x, double y, double width, double height, double cropToolScaleWidth,
            double cropToolScaleHeight, Matrix inverseTransformMatrix)
        {
            var lowerLeftCropToolPoint = new Point(x / cropToolScaleWidth, y / cropToolScaleHeight) * inverseTransformMatrix;
            var upperRightCropToolPoint = new Point((x + width) / cropToolScaleWidth, (y + height) / cropToolScaleHeight) * inverseTransformMatrix;
            return new Rect(lowerLeftCropToolPoint, upperRightCropToolPoint);
        }

        /// <summary>
        /// With nothing pending, this only clears previewTask.
        /// </summary>
        private void CancelPreview()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource = null;
            }

            previewTask = null;
        }

        private void Arange()
        {
            // Fits the page into the canvas at the largest scale, in pixels per inch, that keeps
            // both sides inside. For an 8.5 x 11 inch page on a 400 x 400 canvas, 400/8.5 = 47.06
            // makes the height 518, which is too tall, so the scale is 400/11 = 36.36, giving 309
            // x 400.
            var scale = PagePreviewCanvas.ActualWidth / pageSize.Width;
            if (pageSize.Height * scale > PagePreviewCanvas.ActualHeight)
            {
                scale = PagePreviewCanvas.ActualHeight / pageSize.Height;
            }

            // The two later checks clamp each side once more against the canvas.
            if (scale * pageSize.Width > PagePreviewCanvas.ActualWidth)
            {
                scale = PagePreviewCanvas.ActualWidth / pageSize.Width;
            }

            if (scale * pageSize.Height > PagePreviewCanvas.ActualHeight)
            {
                scale = PagePreviewCanvas.ActualHeight / pageSize.Height;
            }

            // The paper, crop panel and image share one size, so crop-tool units line up with the
            // displayed image.
            Paper.Width = CropPreviewPanel.Width = PagePreviewImage.Width = scale * pageSize.Width;
            Paper.Height = CropPreviewPanel.Height = PagePreviewImage.Height = scale * pageSize.Height;

            // Centres the page: with the 309 x 400 page above on a 400 x 400 canvas, left is (400
            // - 309) / 2 = 45.5 and top is 0.
            var pageRect = new System.Windows.Rect((PagePreviewCanvas.ActualWidth - PagePreviewImage.Width) / 2.0,
                (PagePreviewCanvas.ActualHeight - PagePreviewImage.Height) / 2.0,
                PagePreviewImage.Width, PagePreviewImage.Height);

            Canvas.SetLeft(Paper, pageRect.Left);
            Canvas.SetTop(Paper, pageRect.Top);
            Canvas.SetLeft(PagePreviewImage, pageRect.Left);
            Canvas.SetTop(PagePreviewImage, pageRect.Top);
        }
    }
}
