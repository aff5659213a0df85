/*
 * Shows a rendered preview of one PDF page as it would look with a new media box, together with an
 * outline of the page's current media box. A change to either CurrentPage or CurrentMediaBoxRect
 * cancels any pending render and lays out the paper in inches. It then renders a bitmap whose
 * longer side is 1024 pixels in the background and shows it on the UI thread. Whether content is
 * resized is read from a SetPageSizeDialogViewModel data context. That flag decides both the
 * rendered region and whether the old outline is shown. Mouse-wheel and navigation commands go to
 * that view model.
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
using Page = PDF.Page;
using Rect = PDF.Rect;
using Size = System.Windows.Size;

namespace PDFEditorApp.Controls.SetPageSize
{
    public partial class SetPageSizePreviewContainer : UserControl
    {
        /// <summary>
        /// Both properties share one callback, so changing either the page or the proposed media
        /// box re-renders the preview.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register(nameof(CurrentPage), typeof(Page), typeof(SetPageSizePreviewContainer),
                new FrameworkPropertyMetadata(CurrentPageOrMediaBoxRectChangedCallback));

        /// <summary>
        /// New media box in PDF units. While it still holds the default Rect, ReloadPreview renders
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentMediaBoxRectProperty =
            DependencyProperty.Register(nameof(CurrentMediaBoxRect), typeof(Rect), typeof(SetPageSizePreviewContainer),
                new FrameworkPropertyMetadata(CurrentPageOrMediaBoxRectChangedCallback));

        /// <summary>
        /// The render now awaited; the continuation discards results from any other task.
        /// </summary>
        private Task<BitmapSource> previewTask;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Size of the new media box in inches, which Arange fits into the canvas.
        /// </summary>
        private Size pageSize;

        // Preview size:
        private const float MaxPreviewSize = 1024;

        public SetPageSizePreviewContainer()
        {
            InitializeComponent();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            RoutedUICommand command;
            // Any negative delta (scrolling down) moves to the next page. A delta of zero or more
            // goes to the previous page.
            if (e.Delta < 0)
            {
                command = NavigationCommands.NextPage;
            }
            else
            {
                command = NavigationCommands.PreviousPage;
            }

            // When the view model reports no page to move to, the wheel event is left to the base
            // class.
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
                // Commands are wired only for this view model type; any other data context,
                // including null, adds nothing.
                case SetPageSizeDialogViewModel viewModel:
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

        public Page CurrentPage
        {
            get => (Page) GetValue(CurrentPageProperty);
            set => SetValue(CurrentPageProperty, value);
        }

        public Rect CurrentMediaBoxRect
        {
            get => (Rect) GetValue(CurrentMediaBoxRectProperty);
            set => SetValue(CurrentMediaBoxRectProperty, value);
        }

        private static void CurrentPageOrMediaBoxRectChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            ((SetPageSizePreviewContainer) sender).ReloadPreview();
        }

        private void ReloadPreview()
        {
            // Clearing previewTask here makes the continuation of any earlier render return
            // without touching the image.
            CancelPreview();

            // Nothing new is drawn until both a page and a non-default media box are present; the
            // image is not cleared on this early return.
            if (CurrentPage == null || CurrentMediaBoxRect.Equals(default(Rect)))
            {
                return;
            }

            // Width and height come from GetWidthAndHeight for the page's Rotation, and are then
            // converted from points to inches by dividing by 72.
            var (width, height) = CurrentMediaBoxRect.GetWidthAndHeight(CurrentPage.Rotation);
            pageSize.Width = width / 72.0;
            pageSize.Height = height / 72.0;
            PagePreviewImage.Source = null;

            Arange();

            //Scale to the image to fit our 1024x1024 max preview size
            var scale = MaxPreviewSize / width;
            // The longer side becomes 1024 pixels. A 512 x 256 point box scales by 1024/512 = 2 to
            // 1024 x 512. A 256 x 512 box would first make the height 4096, so the scale drops to
            // 1024/512 = 2, giving 512 x 1024.
            if (height * scale > MaxPreviewSize)
            {
                scale = MaxPreviewSize / height;
            }

            var scaledWidth = (int) (scale * width);
            var scaledHeight = (int) (scale * height);

            cancellationTokenSource = new CancellationTokenSource();
            previewTask = LoadFragmentAsync(CurrentPage, scaledWidth, scaledHeight, cancellationTokenSource.Token);
            // The continuation runs on the UI thread. A task that was replaced or cancelled no
            // longer equals previewTask and is ignored.
            previewTask.ContinueWith(task =>
            {
                if (previewTask != task)
                {
                    return;
                }

                previewTask = null;
                cancellationTokenSource = null;

                PagePreviewImage.Source = task.Result;

                Arange();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task<BitmapSource> LoadFragmentAsync(Page page, int pageWidth, int pageHeight,
            CancellationToken cancellationToken)
        {
            var bitmap = new Bitmap(pageWidth, pageHeight);
            // Maps the region from GetNewMediaBoxForPreview onto the whole bitmap, so the preview
            // shows that region scaled to fit.
            var m = page.MakeTransformMappingContentToRect(GetNewMediaBoxForPreview(page), 0, 0,
                pageWidth, pageHeight);
            // Rendering receives the token, which CancelPreview cancels.
            await page.LoadBitmapAsync(m, bitmap, LoadContentFlags.Full, cancellationToken);
            // Bgra32 uses four bytes per pixel, so the stride is width * 4 and the buffer is width
            // * height * 4 bytes. The pixels stay locked until Create has read them.
            var bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height,
                DisplayUtils.Dpi, DisplayUtils.Dpi, System.Windows.Media.PixelFormats.Bgra32, null,
                bitmap.LockPixels(), bitmap.Width * bitmap.Height * 4, bitmap.Width * 4);
            bitmap.ReleasePixels();
            return bitmapSource;
        }

        private Rect GetNewMediaBoxForPreview(Page page)
        {
            // With content resizing on, the new box's corners are mapped through the inverse of
            // the transform that GetOldToNewMediaBoxTransformMatrix builds from the page's
            // MediaBox. The rendered region is that mapped box; otherwise the new box itself is
            // rendered.
            if (DataContext is SetPageSizeDialogViewModel vm && vm.ResizeContentChecked)
            {
                var matrix = CurrentMediaBoxRect.GetOldToNewMediaBoxTransformMatrix(page.MediaBox);
                matrix.Invert();

                var upperRight = CurrentMediaBoxRect.UpperRight * matrix;
                var lowerLeft = CurrentMediaBoxRect.LowerLeft * matrix;

                return new Rect(upperRight, lowerLeft);
            }

            return CurrentMediaBoxRect;
        }

        private void CancelPreview()
        {
            // With nothing pending, this only clears previewTask.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource = null;
            }

            previewTask = null;
        }

        private void Arange()
        {
            // Fits the new media box into the canvas in pixels per inch, clamping each side
            // against the canvas. For an 8.5 x 11 inch box on a 400 x 400 canvas the scale is
            // 400/11 = 36.36.
            var scale = PagePreviewCanvas.ActualWidth / pageSize.Width;
            if (pageSize.Height * scale > PagePreviewCanvas.ActualHeight)
            {
                scale = PagePreviewCanvas.ActualHeight / pageSize.Height;
            }

            if (scale * pageSize.Width > PagePreviewCanvas.ActualWidth)
            {
                scale = PagePreviewCanvas.ActualWidth / pageSize.Width;
            }

            if (scale * pageSize.Height > PagePreviewCanvas.ActualHeight)
            {
                scale = PagePreviewCanvas.ActualHeight / pageSize.Height;
            }

            // The paper, the new media box outline and the image share one size and are then
            // centred at the same spot.
            Paper.Width = CurrentMediaBox.Width = PagePreviewImage.Width = scale * pageSize.Width;
            Paper.Height = CurrentMediaBox.Height = PagePreviewImage.Height = scale * pageSize.Height;

            var pageRect = new System.Windows.Rect((PagePreviewCanvas.ActualWidth - PagePreviewImage.Width) / 2.0,
                (PagePreviewCanvas.ActualHeight - PagePreviewImage.Height) / 2.0,
                PagePreviewImage.Width, PagePreviewImage.Height);

            Canvas.SetLeft(Paper, pageRect.Left);
            Canvas.SetTop(Paper, pageRect.Top);
            Canvas.SetLeft(PagePreviewImage, pageRect.Left);
            Canvas.SetTop(PagePreviewImage, pageRect.Top);
            Canvas.SetLeft(CurrentMediaBox, pageRect.Left);
            Canvas.SetTop(CurrentMediaBox, pageRect.Top);

            // The old box outline uses the same scale and is placed relative to the centred page.
            ArrangeOldMediaBox(scale, pageRect.Left, pageRect.Top);
        }

        private void ArrangeOldMediaBox(double scale, double pageRectLeft, double pageRectTop)
        {
            // With content resizing on, the old outline is hidden by giving it zero size.
            if (DataContext is SetPageSizeDialogViewModel { ResizeContentChecked: true })
            {
                OldMediaBox.Width = 0;
                OldMediaBox.Height = 0;
                return;
            }

            // Old media size in inches at the same scale. CurrentPage is non-null here, because
            // Arange runs only after the null check in ReloadPreview, or from a continuation whose
            // task is still current.
            OldMediaBox.Width = scale * CurrentPage.MediaWidth / 72.0;
            OldMediaBox.Height = scale * CurrentPage.MediaHeight / 72.0;
            // Offsets in inches from the view model shift the outline from the page's top-left
            // corner; at 36.36 pixels per inch, a 0.5-inch x offset moves it 18.2 pixels right.
            // Without that view model both offsets are 0.
            var (xOffset, yOffset) = (DataContext as SetPageSizeDialogViewModel)?.GetOffsetsInInches() ?? (0, 0);
            Canvas.SetLeft(OldMediaBox, pageRectLeft + scale * xOffset);
            Canvas.SetTop(OldMediaBox, pageRectTop + scale * yOffset);
        }
    }
}
