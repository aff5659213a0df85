/*
 * A templated WPF control that draws a movable, resizable crop rectangle over an image editor's
 * image. OnApplyTemplate finds the grid, size label and five thumbs and hooks their drag events.
 * Each drag starts by saving the rectangle and zeroing an offset. Every delta adds the mouse
 * movement, converted to image pixels, to that offset and rebuilds cropRect from the saved
 * rectangle. Corner drags with a locked aspect ratio are also capped by the size limit given at
 * construction. UpdateGrid turns cropRect into star-sized rows and columns and raises
 * CropRectChanged; ImageEditor must be set before the template applies or a drag starts, because
 * these steps read its Image and scale factor.
 */
namespace MiraLor.Controls.ImageEditorTools
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    [TemplatePart(Name = "MainGrid", Type = typeof(Grid))]

    [TemplatePart(Name = "CropSizeLabel", Type = typeof(TextBlock))]

    [TemplatePart(Name = "ThumbTL", Type = typeof(Thumb))]
    [TemplatePart(Name = "ThumbTR", Type = typeof(Thumb))]
    [TemplatePart(Name = "ThumbBR", Type = typeof(Thumb))]
    [TemplatePart(Name = "ThumbBL", Type = typeof(Thumb))]
    [TemplatePart(Name = "ThumbC",  Type = typeof(Thumb))]
    public class LimitedCropAdorner : Control
    {
        public const string MainGridName = "MainGrid";

        public const string CropSizeLabelName = "CropSizeLabel";

        public const string ThumbTLName = "ThumbTL";
        public const string ThumbTRName = "ThumbTR";
        public const string ThumbBRName = "ThumbBR";
        public const string ThumbBLName = "ThumbBL";
        public const string ThumbCName  = "ThumbC";

        /// <summary>
        /// Set at the end of OnApplyTemplate; until then ChangeThumbsVisibility returns without
        /// touching the thumbs.
        /// </summary>
        private bool isTemplateApplied;
        /// <summary>
        /// Current crop rectangle in image pixels. Drag handlers write it directly, while the
        /// CropRect setter also redraws the grid but does not raise CropRectChanged.
        /// </summary>
        private Rect cropRect;
        /// <summary>
        /// Copy of cropRect taken when a drag starts. Each delta recomputes the rectangle from this
        /// copy plus the total offset, not from the current rect, so clamping in one delta does not
        /// build up across later deltas.
        /// </summary>
        private Rect startDragCropRect;
        /// <summary>
        /// Total mouse movement since the drag started, in image pixels.
        /// </summary>
        private Point accumulatedOffset;
        private Grid mainGrid;
        private TextBlock cropSizeLabel;
        private Thumb thumbTL;
        private Thumb thumbTR;
        private Thumb thumbBR;
        private Thumb thumbBL;
        private Thumb thumbC;

        /// <summary>
        /// Largest crop width and height, used only by the aspect-locked corner calculations; plain
        /// edge drags are capped only by the image bounds.
        /// </summary>
        private Size limitSize;
        /// <summary>
        /// Mouse position, relative to this control, at the previous delta; Accumulate measures
        /// each move from it.
        /// </summary>
        private Point lastMousePosition;

        static LimitedCropAdorner()
        {       
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LimitedCropAdorner),
                new FrameworkPropertyMetadata(typeof(LimitedCropAdorner)));
        }

        public LimitedCropAdorner(Size limitSize)
        {
            this.limitSize = limitSize;
        }

        /// <summary>
        /// Raised by UpdateGrid(true), so it fires after every drag delta but not when CropRect is
        /// assigned from outside.
        /// </summary>
        public event EventHandler CropRectChanged;

        public RadImageEditor ImageEditor { get; set; }

        public Rect CropRect
        {
            get
            {
                return this.cropRect;
            }

            set
            {
                this.cropRect = value;
                this.UpdateGrid(false);
            }
        }

        /// <summary>
        /// When set, corner drags always keep this width/height ratio. When null, holding Shift
        /// locks corner drags to the ratio the rect had when the drag started.
        /// </summary>
        internal double? AspectRatio { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.mainGrid = this.GetTemplateChild(MainGridName) as Grid;
            this.cropSizeLabel = this.GetTemplateChild(CropSizeLabelName) as TextBlock;

            this.thumbTL = this.GetTemplateChild(ThumbTLName) as Thumb;
            this.thumbTR = this.GetTemplateChild(ThumbTRName) as Thumb;
            this.thumbBR = this.GetTemplateChild(ThumbBRName) as Thumb;
            this.thumbBL = this.GetTemplateChild(ThumbBLName) as Thumb;
            this.thumbC  = this.GetTemplateChild(ThumbCName ) as Thumb;

            // The template must contain all five thumbs, because handlers are attached without
            // null checks. Every thumb shares one DragStarted handler, and each has its own delta
            // handler for the edges it moves.
            this.thumbTL.DragStarted += this.Thumb_DragStarted;
            this.thumbTL.DragDelta   += this.ThumbTL_DragDelta;
            this.thumbTR.DragStarted += this.Thumb_DragStarted;
            this.thumbTR.DragDelta   += this.ThumbTR_DragDelta;
            this.thumbBR.DragStarted += this.Thumb_DragStarted;
            this.thumbBR.DragDelta   += this.ThumbBR_DragDelta;
            this.thumbBL.DragStarted += this.Thumb_DragStarted;
            this.thumbBL.DragDelta   += this.ThumbBL_DragDelta;
            this.thumbC.DragStarted  += this.Thumb_DragStarted;
            this.thumbC.DragDelta    += this.ThumbC_DragDelta;

            this.isTemplateApplied = true;

            // Draws any rect set through CropRect before the template existed, without raising
            // CropRectChanged.
            this.UpdateGrid(false);

            this.ChangeThumbsVisibility();
        }

        internal virtual void SetDefaultStyleKey()
        {
            Theme theme = StyleManager.GetTheme(this);
            this.DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(theme, typeof(LimitedCropAdorner));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(LimitedCropAdorner));
        }

        protected virtual void OnCropRectChanged()
        {
            if (this.CropRectChanged != null)
            {
                this.CropRectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clamps value into [min, max]; for example, Limit(1, 50, 80) is 50 and Limit(1, 50, -3)
        /// is 1.
        /// </summary>
        private static double Limit(double min, double max, double value)
        {
            if (value < min)
            {
                return min;
            }
            else if (value > max)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// The centre thumb moves the whole rect without changing its size.
        /// </summary>
        private void ThumbC_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Accumulate(e);
            this.ChangeC();
            this.UpdateGrid(true);
        }

        /// <summary>
        /// With a lock, the size comes from CalculateTopLeftRect. Otherwise the left and top edges
        /// move on their own while the right and bottom edges stay where they started.
        /// </summary>
        private void ThumbTL_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Accumulate(e);

            if (this.IsAspectRatioLocked())
            {
                this.ChangeCropAdornerLocked(
                    CropAdornerThumbType.TopLeft);
            }
            else
            {
                this.ChangeLeft();
                this.ChangeTop();
            }

            this.UpdateGrid(true);
        }

        /// <summary>
        /// Unlocked, the right edge and the top edge move; the left and bottom edges stay put.
        /// </summary>
        private void ThumbTR_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Accumulate(e);

            if (this.IsAspectRatioLocked())
            {
                this.ChangeCropAdornerLocked(
                    CropAdornerThumbType.TopRight);
            }
            else
            {
                this.ChangeWidth();
                this.ChangeTop();
            }

            this.UpdateGrid(true);
        }

        /// <summary>
        /// Unlocked, the right and bottom edges follow the mouse; the top-left corner stays fixed.
        /// </summary>
        private void ThumbBR_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Accumulate(e);

            if (this.IsAspectRatioLocked())
            {
                this.ChangeCropAdornerLocked(
                    CropAdornerThumbType.BottomRight);
            }
            else
            {
                this.ChangeWidth();
                this.ChangeHeight();
            }

            this.UpdateGrid(true);
        }

        /// <summary>
        /// Unlocked, the left and bottom edges move; the top and right edges stay put.
        /// </summary>
        private void ThumbBL_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Accumulate(e);

            if (this.IsAspectRatioLocked())
            {
                this.ChangeCropAdornerLocked(
                    CropAdornerThumbType.BottomLeft);
            }
            else
            {
                this.ChangeLeft();
                this.ChangeHeight();
            }

            this.UpdateGrid(true);
        }

        /// <summary>
        /// Returns the fixed AspectRatio if it is set. Otherwise it uses the start rect's
        /// width/height rounded to three places, so 400x300 gives 1.333.
        /// </summary>
        private double CalculateRation()
        {
            if (!this.AspectRatio.HasValue)
            {
                return Math.Round(this.startDragCropRect.Width / this.startDragCropRect.Height, 3);
            }

            return this.AspectRatio.GetValueOrDefault();
        }

        /// <summary>
        /// Replaces cropRect with the corner's locked result; an unlisted thumb type leaves
        /// cropRect unchanged.
        /// </summary>
        private void ChangeCropAdornerLocked(CropAdornerThumbType thumbType)
        {
            switch (thumbType)
            {
                case CropAdornerThumbType.BottomRight:
                    var bottomRight = this.CalculateBottomRight();
                    this.cropRect = bottomRight;
                    break;
                case CropAdornerThumbType.TopLeft:
                    var topLeftRect = this.CalculateTopLeftRect();
                    this.cropRect = topLeftRect;
                    break;
                case CropAdornerThumbType.TopRight:
                    var topRight = this.CalculateTopRight();
                    this.cropRect = topRight;
                    break;
                case CropAdornerThumbType.BottomLeft:
                    var bottomLeft = this.CalculateBottomLeft();
                    this.cropRect = bottomLeft;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The X offset moves the left edge, and the height follows at offset/ratio, since dragging
        /// left grows both. Height is capped by the image space below Y and by the height limit.
        /// Both steps test the rect as it was before this delta: height changes only while X &gt;
        /// 0, and the left edge moves only while the height is below that cap. Example: start X 40,
        /// size 100x50, ratio 2, X offset -20 gives X 20, width 120 and height 60.
        /// </summary>
        private Rect CalculateBottomLeft()
        {
            var ratio = this.CalculateRation();

            var left = Limit(-this.startDragCropRect.X,
                this.startDragCropRect.Width - 1,
                this.accumulatedOffset.X);

            var adornerHeight = this.ImageEditor.Image.Height - this.cropRect.Y;
            if (adornerHeight > this.limitSize.Height)
            {
                adornerHeight = this.limitSize.Height;
            }

            var result = this.cropRect;

            if (this.cropRect.X > 0)
            {
                result.Height = Limit(1, adornerHeight,
                    this.startDragCropRect.Height - this.accumulatedOffset.X / ratio);
            }

            if (this.cropRect.Height < adornerHeight)
            {
                result.X = this.startDragCropRect.X + left;
                result.Width = this.startDragCropRect.Width - left;
            }

            return result;
        }

        /// <summary>
        /// Math.Max keeps the offset that grows the rect less or shrinks it more, measured in width
        /// units. That offset moves the left edge, and the same offset divided by the ratio moves
        /// the top edge. Example: ratio 2 with offsets (-10, -8) compares -10 with -16 and picks
        /// -10, so the width grows by 10 and the height by 5. A new size at or above the limit is
        /// rejected and the old value is kept.
        /// </summary>
        private Rect CalculateTopLeftRect()
        {
            var ratio = this.CalculateRation();

            var biggerOffset = Math.Max(this.accumulatedOffset.X, this.accumulatedOffset.Y * ratio);
            var symmetricOffset = biggerOffset / ratio;

            var offsetTop = this.startDragCropRect.Height - 1;
            var offsetLeft = this.startDragCropRect.Width - 1;

            var top = Limit(-this.startDragCropRect.Y, offsetTop, symmetricOffset);
            var left = Limit(-this.startDragCropRect.X, offsetLeft, biggerOffset);

            var result = this.cropRect;

            // Height and Y change only while the current X is above 0. The width step that follows
            // tests result.Y after this update.
            if (result.X > 0)
            {
                var height = this.startDragCropRect.Height - top;
                if (height < this.limitSize.Height)
                {
                    result.Y = this.startDragCropRect.Y + top;
                    result.Height = height;
                }
            }

            if (result.Y > 0)
            {
                var width = this.startDragCropRect.Width - left;
                if (width < this.limitSize.Width)
                {
                    result.X = this.startDragCropRect.X + left;
                    result.Width = width;
                }
            }

            return result;
        }

        /// <summary>
        /// Here positive offsets grow the rect, so Math.Max keeps the axis that grows it more.
        /// Width and height are each capped by the image space right of or below the rect and by
        /// limitSize. Example: start 100x50, ratio 2, offsets (10, 8) gives 16, so the result is
        /// 116x58.
        /// </summary>
        private Rect CalculateBottomRight()
        {
            var ratio = this.CalculateRation();

            var biggerOffset = Math.Max(this.accumulatedOffset.X, this.accumulatedOffset.Y * ratio);
            var symmetricOffset = biggerOffset / ratio;

            var result = this.cropRect;

            var editResidualWidth = this.ImageEditor.Image.Width - this.cropRect.X;
            var editResidualHeight = this.ImageEditor.Image.Height - this.cropRect.Y;
            var adornerWidth = editResidualWidth < this.limitSize.Width ?
                editResidualWidth :
                this.limitSize.Width;

            var adornerHeight = editResidualHeight < this.limitSize.Height ?
                   editResidualHeight :
                   this.limitSize.Height;

            // Each side changes only while the other side is still inside the image; once the rect
            // reaches the image's bottom or right edge, the opposite side stops changing.
            if (this.cropRect.Height < editResidualHeight)
            {
                result.Width = Limit(1, adornerWidth, this.startDragCropRect.Width + biggerOffset);
            }

            if (this.cropRect.Width < editResidualWidth)
            {
                result.Height = Limit(1, adornerHeight, this.startDragCropRect.Height + symmetricOffset);
            }

            return result;
        }

        /// <summary>
        /// The Y offset moves the top edge, and the width follows at offset*ratio, since dragging
        /// up grows both. Example: start Y 30, size 100x50, ratio 2, Y offset -10 gives Y 20,
        /// height 60 and width 120. The top edge moves only while the width is below its cap, and
        /// the width changes only while the updated Y is above 0.
        /// </summary>
        private Rect CalculateTopRight()
        {
            var ratio = this.CalculateRation();

            var top = Limit(-this.startDragCropRect.Y,
                this.startDragCropRect.Height - 1,
                this.accumulatedOffset.Y);

            var adornerWidth = this.ImageEditor.Image.Width - this.cropRect.X;
            if (adornerWidth > this.limitSize.Width)
            {
                adornerWidth = this.limitSize.Width;
            }

            var result = this.cropRect;

            if (result.Width < adornerWidth)
            {
                result.Y = this.startDragCropRect.Y + top;
                result.Height = this.startDragCropRect.Height - top;
            }

            if (result.Y > 0)
            {
                result.Width = Limit(1, adornerWidth,
                    this.startDragCropRect.Width - this.accumulatedOffset.Y * ratio);
            }

            return result;
        }

        /// <summary>
        /// The right edge follows the mouse, keeping the width at least 1 and no further than the
        /// image's right edge from the current X.
        /// </summary>
        private void ChangeWidth()
        {
            this.cropRect.Width = Limit(
                1,
                this.ImageEditor.Image.Width - this.cropRect.X,
                this.startDragCropRect.Width + this.accumulatedOffset.X);
        }

        private void ChangeHeight()
        {
            this.cropRect.Height = Limit(
                1,
                this.ImageEditor.Image.Height - this.cropRect.Y,
                this.startDragCropRect.Height + this.accumulatedOffset.Y);
        }

        /// <summary>
        /// The offset is clamped so X stays at 0 or more and the width stays at least 1. Example:
        /// start X 50, width 100; an offset of -80 clamps to -50, giving X 0 and width 150. An
        /// offset of 120 clamps to 99, giving X 149 and width 1.
        /// </summary>
        private void ChangeLeft()
        {
            var left = Limit(
                -this.startDragCropRect.X,
                this.startDragCropRect.Width - 1,
                 this.accumulatedOffset.X);

            this.cropRect.X = this.startDragCropRect.X + left;
            this.cropRect.Width = this.startDragCropRect.Width - left;
        }

        /// <summary>
        /// Same as ChangeLeft on the vertical axis: Y stays at 0 or more and the height at least 1,
        /// with the bottom edge fixed.
        /// </summary>
        private void ChangeTop()
        {
            var top = Limit(
                -this.startDragCropRect.Y,
                this.startDragCropRect.Height - 1,
                this.accumulatedOffset.Y);

            this.cropRect.Y = this.startDragCropRect.Y + top;
            this.cropRect.Height = this.startDragCropRect.Height - top;
        }

        /// <summary>
        /// Both offsets are clamped so the unresized rect stays inside the image. Example: on an
        /// 800-wide image, a rect at X 600 with width 150 allows X offsets from -600 to 50.
        /// </summary>
        private void ChangeC()
        {
            var x = Limit(
                -this.startDragCropRect.X,
                this.ImageEditor.Image.Width - this.startDragCropRect.Width - this.startDragCropRect.X,
                this.accumulatedOffset.X);

            var y = Limit(
                -this.startDragCropRect.Y,
                this.ImageEditor.Image.Height - this.startDragCropRect.Height - this.startDragCropRect.Y,
                this.accumulatedOffset.Y);

            this.cropRect.X = this.startDragCropRect.X + x;
            this.cropRect.Y = this.startDragCropRect.Y + y;
        }

        private void StartAccumulate()
        {
            this.lastMousePosition = Mouse.GetPosition(this);
        }

        /// <summary>
        /// Divides the mouse move by ActualScaleFactor to get image pixels, so at scale 2 a 10 px
        /// move adds 5. The position is read from Mouse rather than from e.
        /// </summary>
        private void Accumulate(DragDeltaEventArgs e)
        {
            Point position = Mouse.GetPosition(this);

            this.accumulatedOffset.X += (position.X - this.lastMousePosition.X) / this.ImageEditor.ActualScaleFactor;
            this.accumulatedOffset.Y += (position.Y - this.lastMousePosition.Y) / this.ImageEditor.ActualScaleFactor;

            this.lastMousePosition = position;
        }

        /// <summary>
        /// Saving the rect and zeroing the offset makes every drag count from its own start.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.StartAccumulate();

            this.startDragCropRect = this.cropRect;
            this.accumulatedOffset = new Point(0, 0);
        }

        private bool IsAspectRatioLocked()
        {
            return this.AspectRatio.HasValue || KeyboardModifiers.IsShiftDown;
        }

        /// <summary>
        /// Lays the rect out as a 3x3 star grid whose sizes are in image pixels, so the middle cell
        /// covers the crop area at any display size. Example: image 1000x800 and rect (100, 50,
        /// 600, 400) give columns 100*, 600*, 300* and rows 50*, 400*, 350*.
        /// </summary>
        private void UpdateGrid(bool onCropRectChanged = true)
        {
            // Returns before the template exists; OnApplyTemplate calls this again once the parts
            // are found.
            if (this.mainGrid == null)
            {
                return;
            }

            var leftWidth = Math.Max(0, this.cropRect.X);
            var topHeight = Math.Max(0, this.cropRect.Y);

            var cropWidth = this.cropRect.Width;
            var cropHeight = this.cropRect.Height;

            var bottomHeight = Math.Max(0, this.ImageEditor.Image.Height - cropHeight - topHeight);
            var rightWidth = Math.Max(0, this.ImageEditor.Image.Width - cropWidth - leftWidth);

            this.mainGrid.RowDefinitions[0].Height = new GridLength(topHeight, GridUnitType.Star);
            this.mainGrid.RowDefinitions[1].Height = new GridLength(cropHeight, GridUnitType.Star);
            this.mainGrid.RowDefinitions[2].Height = new GridLength(bottomHeight, GridUnitType.Star);

            this.mainGrid.ColumnDefinitions[0].Width = new GridLength(leftWidth, GridUnitType.Star);
            this.mainGrid.ColumnDefinitions[1].Width = new GridLength(cropWidth, GridUnitType.Star);
            this.mainGrid.ColumnDefinitions[2].Width = new GridLength(rightWidth, GridUnitType.Star);

            // The label shows the crop size rounded to whole pixels, such as "600 x 400".
            this.cropSizeLabel.Text = Math.Round(cropWidth) + " x " + Math.Round(cropHeight);

            if (onCropRectChanged)
            {
                this.OnCropRectChanged();
            }
        }

        /// <summary>
        /// Only the four corner thumbs are made visible; the centre thumb keeps whatever visibility
        /// the template gives it.
        /// </summary>
        private void ChangeThumbsVisibility()
        {
            if (!this.isTemplateApplied)
            {
                return;
            }

            this.thumbTL.Visibility = Visibility.Visible;
            this.thumbTR.Visibility = Visibility.Visible;
            this.thumbBR.Visibility = Visibility.Visible;
            this.thumbBL.Visibility = Visibility.Visible;
        }
    }
}
