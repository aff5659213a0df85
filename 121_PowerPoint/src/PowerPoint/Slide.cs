using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor.Utils;

namespace PowerPoint
{
    /// <summary>
    /// The slide area's current slide, drawn by the engine at the control's size (the slide's proportions kept, fitted to
    /// its area and scaled by the zoom), with its selected shapes or the shape being inserted, its ink and the find's
    /// results over it. A drag inserts the pending shape or text box (ShapeInserted tells when it is in), draws or erases
    /// ink while the pen is on; a click selects the shape under it (with Ctrl or Shift, adds it to the selection),
    /// Ctrl+click follows a hyperlink; a drag on the selection moves it; a second click on a shape starts editing its
    /// text (the shape editor over the slide shows its text cursor, which the typing goes through); a click or a drag in
    /// the edited text places the cursor or selects the text; Delete deletes the selected shape and Escape ends what is
    /// being edited.
    /// </summary>
    public class Slide : FrameworkElement
    {
        private static readonly Brush SearchResultBrush = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xD7, 0x00));
        private static readonly Brush CurrentSearchResultBrush = new SolidColorBrush(Color.FromArgb(0x90, 0xFF, 0x8C, 0x00));

        private ImageSource slideImage;
        private ImageSource shapesImage;
        private ImageSource inkImage;
        private bool dragging;
        private bool selectingText;
        private Point? moveStart;

        public Slide()
        {
            Focusable = true;
            DataContextChanged += OnDataContextChanged;
            SizeChanged += (s, e) => Redraw();
        }

        /// <summary>A shape or text box inserted by a drag on the slide is in.</summary>
        public event EventHandler ShapeInserted;

        private PowerPointViewModel ViewModel => DataContext as PowerPointViewModel;

        private Rect Viewport => new Rect(ViewModel.SlideSize);

        private Size PixelSize
        {
            get
            {
                DpiScale dpi = VisualTreeHelper.GetDpi(this);
                return new Size(ActualWidth * dpi.DpiScaleX, ActualHeight * dpi.DpiScaleY);
            }
        }

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(Slide),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty AreaProperty = DependencyProperty.Register(nameof(Area), typeof(Size), typeof(Slide),
            new FrameworkPropertyMetadata(new Size(960, 540), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>The view model's zoom: the slide's size is its size fitted to Area, times the zoom.</summary>
        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        /// <summary>The room that the slide fits at a zoom of 1 (SlideRulerWrapper gives its scroll viewer's).</summary>
        public Size Area
        {
            get => (Size)GetValue(AreaProperty);
            set => SetValue(AreaProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (ViewModel?.Loaded != true)
                return new Size();
            Size fit = ViewModel.FitViewportForSize(Area.Width, Area.Height);
            return new Size(fit.Width * Zoom, fit.Height * Zoom);
        }

        /// <summary>The slide keeps its proportions in the room it is given, centred there.</summary>
        protected override Size ArrangeOverride(Size finalSize) =>
            ViewModel?.Loaded == true ? ViewModel.FitViewportForSize(finalSize.Width, finalSize.Height) : finalSize;

        protected override void OnRender(DrawingContext drawingContext)
        {
            var bounds = new Rect(RenderSize);
            drawingContext.DrawRectangle(Brushes.White, null, bounds);
            foreach (ImageSource image in new[] { slideImage, shapesImage, inkImage }.Where(image => image != null))
                drawingContext.DrawImage(image, bounds);

            PowerPointViewModel viewModel = ViewModel;
            if (viewModel?.Loaded != true)
                return;
            foreach (IEnumerable<Point> outline in viewModel.AllTextSearchResults(false))
                drawingContext.DrawGeometry(SearchResultBrush, null, ToGeometry(outline));
            foreach (IEnumerable<Point> outline in viewModel.CurrentTextSearchResult(false))
                drawingContext.DrawGeometry(CurrentSearchResultBrush, null, ToGeometry(outline));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            PowerPointViewModel viewModel = ViewModel;
            if (viewModel?.Loaded != true || viewModel.IsInSlideshowMode)
                return;

            Focus();
            e.Handled = true;
            Point modelPoint = ToModel(e.GetPosition(this));
            if (viewModel.Ink.IsEditingInk)
            {
                if (viewModel.Ink.PendingEraseInk)
                    viewModel.Ink.EraseInk(modelPoint);
                else
                    viewModel.Ink.BeginInkSubpath(modelPoint);
            }
            else if (viewModel.IsInsertPending)
            {
                viewModel.BeginInsertShape(modelPoint);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && viewModel.HitHyperlink(modelPoint, viewModel.Idx) is var link && link.HasValue)
            {
                link.Match(location => viewModel.HandleHyperlink(slide => viewModel.Idx = slide, location, viewModel.Idx), () => { });
                return;
            }
            else if (e.ClickCount == 1 && Keyboard.Modifiers == ModifierKeys.None && !viewModel.IsViewMode && viewModel.HasSelectedShape
                && !viewModel.ShapesEditor.isEditingText() && (viewModel.IsOverSameShapeGroup(modelPoint) || viewModel.IsCrop && viewModel.IsOverCropArea(modelPoint)))
            {
                // A drag on the selection moves it (while cropped, its picture), in one change of the engine's.
                moveStart = modelPoint;
                viewModel.BeginChanges();
            }
            else
            {
                viewModel.SlideHit(modelPoint, e.ClickCount, Keyboard.Modifiers != ModifierKeys.None);
                // A drag from a click in the edited text selects the text up to the pointer.
                if (e.ClickCount > 1 || !viewModel.TextEditor.IsEditingText)
                    return;
                selectingText = true;
            }

            dragging = true;
            CaptureMouse();
            Redraw();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PowerPointViewModel viewModel = ViewModel;
            if (viewModel?.Loaded != true)
                return;

            Point modelPoint = ToModel(e.GetPosition(this));
            if (!dragging)
            {
                ToolTip = viewModel.HitHyperlink(modelPoint, viewModel.Idx).Match(location => viewModel.SlideTooltipText(location), () => null);
                return;
            }

            if (selectingText)
                viewModel.TextEditor.ExtendSelection(modelPoint);
            else if (moveStart is Point start)
                viewModel.ChangeSelectedShapePosition(new Point(modelPoint.X - start.X, modelPoint.Y - start.Y));
            else if (!viewModel.Ink.IsEditingInk)
                viewModel.ResizeInsertShape(modelPoint, Keyboard.Modifiers == ModifierKeys.Shift);
            else if (viewModel.Ink.PendingEraseInk)
                viewModel.Ink.EraseInk(modelPoint);
            else
                viewModel.Ink.AddInkPoint(modelPoint);
            Redraw();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!dragging)
                return;

            dragging = false;
            ReleaseMouseCapture();
            PowerPointViewModel viewModel = ViewModel;
            if (selectingText)
            {
                selectingText = false;
                viewModel.TextEditor.StopSelection();
                return;
            }
            if (moveStart != null)
            {
                moveStart = null;
                viewModel.CommitChanges();
                return;
            }
            if (!viewModel.Ink.IsEditingInk)
            {
                viewModel.EndInsertShape();
                ShapeInserted?.Invoke(this, EventArgs.Empty);
                return;
            }
            else if (viewModel.Ink.PendingEraseInk)
            {
                viewModel.Ink.EndInkErasing();
            }
            else
            {
                viewModel.Ink.EndInkSubpath();
            }
            viewModel.OnInkChanged();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            PowerPointViewModel viewModel = ViewModel;
            if (viewModel?.Loaded != true)
                return;

            if (e.Key == Key.Delete && viewModel.HasSelectedShape && !viewModel.IsViewMode && !viewModel.ShapesEditor.isEditingText())
            {
                viewModel.DeleteShape();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                viewModel.StopAllEditing();
                e.Handled = true;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is PowerPointViewModel oldViewModel)
            {
                oldViewModel.SlideChanged -= ViewModel_Changed;
                oldViewModel.SlideIndexChanged -= ViewModel_Changed;
                oldViewModel.TextSearchResultsChanged -= ViewModel_Changed;
                oldViewModel.CurrentTextSearchResultChanged -= ViewModel_Changed;
            }
            if (e.NewValue is PowerPointViewModel newViewModel)
            {
                newViewModel.SlideChanged += ViewModel_Changed;
                newViewModel.SlideIndexChanged += ViewModel_Changed;
                newViewModel.TextSearchResultsChanged += ViewModel_Changed;
                newViewModel.CurrentTextSearchResultChanged += ViewModel_Changed;
            }
            ViewModel_Changed(this, EventArgs.Empty);
        }

        private void ViewModel_Changed(object sender, EventArgs e)
        {
            InvalidateMeasure();
            Redraw();
        }

        /// <summary>Draws the slide again, and over it the selection (or the shape being inserted) and the ink.</summary>
        private void Redraw()
        {
            PowerPointViewModel viewModel = ViewModel;
            if (viewModel?.Loaded != true || ActualWidth <= 0 || ActualHeight <= 0 || viewModel.Idx >= viewModel.SlideCount)
            {
                slideImage = shapesImage = inkImage = null;
            }
            else
            {
                Size pixelSize = PixelSize;
                slideImage = viewModel.DrawSlide(pixelSize, Viewport, slideImage);
                shapesImage = viewModel.IsInsertingShape ? viewModel.ShapesEditor.DrawInsertedShape(pixelSize, Viewport, true, shapesImage)
                    : viewModel.HasSelectedShape ? viewModel.ShapesEditor.DrawShapes(pixelSize, Viewport, true, shapesImage)
                    : null;
                inkImage = viewModel.Ink.IsEditingInk ? viewModel.Ink.DrawInk(pixelSize, Viewport, inkImage) : null;
            }
            InvalidateVisual();
        }

        private Point ToModel(Point point)
        {
            Rect viewport = Viewport;
            return new Point(point.X * viewport.Width / ActualWidth, point.Y * viewport.Height / ActualHeight);
        }

        private Geometry ToGeometry(IEnumerable<Point> modelOutline)
        {
            Rect viewport = Viewport;
            var points = modelOutline.Select(point => new Point(point.X * ActualWidth / viewport.Width, point.Y * ActualHeight / viewport.Height)).ToList();
            var geometry = new StreamGeometry();
            if (points.Count > 0)
            {
                using StreamGeometryContext context = geometry.Open();
                context.BeginFigure(points[0], true, true);
                context.PolyLineTo(points.Skip(1).ToList(), false, false);
            }
            geometry.Freeze();
            return geometry;
        }
    }
}
