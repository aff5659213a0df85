using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PDF;
using Page = PDF.Page;
using Matrix = PDF.Matrix;

namespace PDF.Controls
{
    /// <summary>
    /// Displays the content of a page
    /// </summary>
    public class PagePreview : Control
    {
        /// <summary>
        /// Gets or sets the maximum bitmap width.
        /// Default value is <c>1000</c>.
        /// </summary>
        public int MaxBitmapWidth { get; set; } = 1000;

        /// <summary>
        /// Gets or sets the maximum bitmap height.
        /// Default value is <c>1000</c>.
        /// </summary>
        public int MaxBitmapHeight { get; set; } = 1000;

        /// <summary>
        /// Identifies the Page dependency property.
        /// </summary>
        public static readonly DependencyProperty PageProperty =
            DependencyProperty.Register("Page", typeof(Page), typeof(PagePreview), new PropertyMetadata(null, new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Initializes a new instance of the <see cref="PagePreview"/> class.
        /// </summary>
        public PagePreview()
        {
            DefaultStyleKey = typeof(PagePreview);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Either template part may be absent; UpdateAsync checks each one for null before
            // using it.
            Content = GetTemplateChild("Content") as Image;
            Paper = GetTemplateChild("Paper") as Rectangle;
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Gets or sets the page to preview.
        /// </summary>
        public Page Page
        {
            get { return (Page)GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        /// <summary>
        /// Moves the event subscriptions from the old page to the new one, so a replaced page no
        /// longer triggers redraws of this control.
        /// </summary>
        private static void OnPagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PagePreview self = (PagePreview)d;

            if (e.OldValue is Page oldPage)
            {
                oldPage.ContentChanged -= self.PageContentChanged;
                oldPage.AnnotationChanged -= self.PageChanged;
                oldPage.AnnotationInserted -= self.PageChanged;
                oldPage.AnnotationRemoved -= self.PageChanged;
                oldPage.SizeChanged -= self.PageChanged;
                oldPage.OptionalContentVisibilityChanged -= self.PageChanged;
                // Rotation is raised by the document rather than the page, so the handler is
                // attached to the owning document.
                oldPage.Document.RotationChanged -= self.PageChanged;
            }

            if (self.Page != null)
            {
                self.Page.ContentChanged += self.PageContentChanged;
                self.Page.AnnotationChanged += self.PageChanged;
                self.Page.AnnotationInserted += self.PageChanged;
                self.Page.AnnotationRemoved += self.PageChanged;
                self.Page.SizeChanged += self.PageChanged;
                self.Page.OptionalContentVisibilityChanged += self.PageChanged;
                self.Page.Document.RotationChanged += self.PageChanged;
            }

            self.InvalidateMeasure();
            self.UpdateAsync();
        }

        private void PageChanged(object sender, object e)
        {
            InvalidateMeasure();
            UpdateAsync();
        }

        /// <summary>
        /// Only a background change alters the preview's pixels. The page size is unaffected, so no
        /// re-measure is needed here.
        /// </summary>
        private void PageContentChanged(object sender, PageContentChangedEventArgs e)
        {
            if (e.IsBackgroundChanged)
            {
                UpdateAsync();
            }
        }

        private Image Content { get; set; }

        private Rectangle Paper { get; set; }

        private bool Loading { get; set; }

        private bool Dirty { get; set; }

        private CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// Runs one render at a time. A call made while a render is in flight only sets Dirty and
        /// drops the current token source, and the running call starts a fresh pass when it
        /// finishes, so bursts of change events collapse into at most one extra render.
        /// </summary>
        private async Task UpdateAsync()
        {
            if (Loading)
            {
                Dirty = true;
                CancellationTokenSource?.Cancel();
                CancellationTokenSource = null;
                return;
            }

            Dirty = false;

            if (Page == null)
            {
                if (Paper != null)
                {
                    Paper.Visibility = Visibility.Collapsed;
                }

                if (Content != null)
                {
                    Content.Source = null;
                }

                return;
            }

            if (Paper != null)
            {
                Paper.Visibility = Visibility.Visible;

                // Fits the paper rectangle inside the render size while keeping the page's aspect
                // ratio, then centres it. This needs RenderSize, so before the first layout pass
                // the sizes come out as zero.
                double ratio = RenderSize.Width / Page.ContentWidth;

                if (ratio > RenderSize.Height / Page.ContentHeight)
                {
                    ratio = RenderSize.Height / Page.ContentHeight;
                }

                Paper.Width = ratio * Page.ContentWidth;
                Paper.Height = ratio * Page.ContentHeight;

                Canvas.SetLeft(Paper, (RenderSize.Width - Paper.Width) / 2.0);
                Canvas.SetTop(Paper, (RenderSize.Height - Paper.Height) / 2.0);
            }

            if (Content == null)
            {
                return;
            }

            Loading = true;

            try
            {
                // Page sizes are in points (72 per inch) and layout sizes are in 96-per-inch
                // units. With dpi 144 and a page 612 points wide, the full-size bitmap is 612 *
                // 144 / 72 = 1224 pixels, which the default cap of 1000 reduces to scale about
                // 0.817.
                double dpi = DisplayUtils.Dpi;
                double scale = 1.0;
                int maxWidth = Math.Min((int)(ActualWidth * dpi / 96), MaxBitmapWidth);
                int maxHeight = Math.Min((int)(ActualHeight * dpi / 96), MaxBitmapHeight);

                if (Page.ContentWidth * dpi / 72 > maxWidth)
                {
                    scale = maxWidth / (Page.ContentWidth * dpi / 72);
                }

                // The height test uses the width-derived scale, and when it fires it replaces that
                // scale with the height-limited one. The result is the smaller of the two ratios,
                // so both caps hold.
                if (Page.ContentHeight * dpi / 72 * scale > maxHeight)
                {
                    scale = maxHeight / (Page.ContentHeight * dpi / 72);
                }

                int width = (int)(Page.ContentWidth * scale * dpi / 72);
                int height = (int)(Page.ContentHeight * scale * dpi / 72);

                // Zero width or height (an unmeasured control or a tiny page) skips rendering and
                // clears the image, so a zero-sized bitmap is never created.
                if (width > 0 && height > 0)
                {
                    Bitmap bitmap = new Bitmap(width, height);
                    Matrix transform = Page.MakeTransformMappingContentToRect(0, 0, bitmap.Width, bitmap.Height);
                    LoadContentFlags flags = LoadContentFlags.Content | LoadContentFlags.Encryption | LoadContentFlags.OptionalContent;
                    // The bitmap's dpi is set so WPF displays it at the page's physical size in
                    // inches, whatever scale it was rendered at.
                    double dpiX = bitmap.Width / (Page.ContentWidth / 72);
                    double dpiY = bitmap.Height / (Page.ContentHeight / 72);

                    CancellationTokenSource = new CancellationTokenSource();

                    await Page.LoadBitmapAsync(transform, bitmap, flags);

                    Content.Source = BitmapSource.Create(
                        bitmap.Width,
                        bitmap.Height,
                        dpiX,
                        dpiY,
                        PixelFormats.Bgra32,
                        null,
                        bitmap.Pixels,
                        bitmap.Width * bitmap.Height * 4,
                        bitmap.Width * 4);
                }
                else
                {
                    Content.Source = null;
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
                Content.Source = null;
            }

            // The token source and Loading are reset after both success and any caught exception,
            // so a failed render never blocks later updates.
            CancellationTokenSource = null;

            Loading = false;

            // Re-run if any change arrived during the render, so the shown bitmap always reflects
            // the latest page state once the chain settles.
            if (Dirty)
            {
                UpdateAsync();
            }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement" />-derived class.
        /// </summary>
        /// <param name="constraint">The available size that parent elements can give to child elements.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Page == null)
            {
                return new Size(0.0, 0.0);
            }
            else
            {
                // Desired size is the page's natural size in layout units (points * 96 / 72),
                // reduced to fit first the width and then the height constraint. An infinite
                // constraint leaves the natural size unchanged.
                double width = Page.ContentWidth / 72 * 96;
                double height = Page.ContentHeight / 72 * 96;

                // Scale down to fit constraints

                if (width > constraint.Width)
                {
                    double scale = constraint.Width / width;
                    width *= scale;
                    height *= scale;
                }

                if (height > constraint.Height)
                {
                    double scale = constraint.Height / height;
                    width *= scale;
                    height *= scale;
                }

                return new Size(width, height);
            }
        }

        /// <summary>
        /// Called when the <see cref="M:System.Windows.UIElement.RenderSize" /> property changes.
        /// </summary>
        /// <param name="sizeInfo">Details of the old and new size involved in the change.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // A new size changes both the paper layout and the bitmap pixel budget, so the preview
            // is redrawn.
            UpdateAsync();
        }
    }
}
