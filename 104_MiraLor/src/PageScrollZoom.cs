using MiraLor.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// Scrolls and zooms content that implements ICustomScrollInfo. VirtualViewPort is the current
    /// page's rectangle in this control's pixels at the current zoom. Vertically the document
    /// counts as PageCount pages of equal height stacked into one extent. When the whole page fits
    /// in the view, scroll input changes the page instead of the offset.
    /// </summary>
    public class PageScrollZoom : UserControl, IScrollInfo
    {
        #region Dependency properties

        /// <summary>
        /// Zoom minimum setzen
        /// </summary>
        public static readonly DependencyProperty ZoomMinProperty =
            DependencyProperty.Register("ZoomMin", typeof(double), typeof(PageScrollZoom), new FrameworkPropertyMetadata(0.1));

        /// <summary>
        /// Zoom maximum setzen
        /// </summary>
        public static readonly DependencyProperty ZoomMaxProperty =
            DependencyProperty.Register("ZoomMax", typeof(double), typeof(PageScrollZoom), new FrameworkPropertyMetadata(4d));

        /// <summary>
        /// Zoom Schrittweite setzen
        /// </summary>
        public static readonly DependencyProperty ZoomStepProperty =
            DependencyProperty.Register("ZoomStep", typeof(double), typeof(PageScrollZoom), new FrameworkPropertyMetadata(0.1));

        /// <summary>
        /// Zoom absolut setzen
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(PageScrollZoom), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomPropertyChanged));

        #endregion Dependency properties

        #region Private data

        #region Constants

        // Scroll increment for each left or right scroll method call.
        private const double LINE_SIZE = 16d;
        // Scroll increment for each up or down mouse wheel action.
        private const double WHEEL_SIZE = 48d;

        #endregion Constants

        /// <summary>
        /// Width and Height are PageSize times Zoom. Left and Top are 0 or negative while the page
        /// is scrolled within a larger rectangle, and positive when a smaller page is centred.
        /// </summary>
        private Rect virtualViewPort;

        private bool isFitWidth = false;
        /// <summary>
        /// Starts in fit-page mode, so the first size change fits the page to the view.
        /// </summary>
        private bool isFitPage = true;

        #endregion Private data

        #region PageScrollZoom Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="PageScrollZoom"/> class.
        /// </summary>
        public PageScrollZoom()
        {
            // Register an event handler to catch SizeChanged events so we can check for change in our viewport.
            this.SizeChanged += ParentGrid_SizeChanged;
        }

        #endregion PageScrollZoom Implementation

        #region IScrollInfo Interface

        #region Public properties

        //
        // Getter(s)/Setter(s) of regular property(s).
        //

        // True if the scrollable area (extent) can move in the vertical direction.
        public bool CanVerticallyScroll { get; set; }

        // True if the scrollable area (extent) can move in the horizontal direction.
        public bool CanHorizontallyScroll { get; set; }

        // The horizontal size of the scrollable area (extent).
        public double ExtentWidth
        {
            get
            {
                double extentWidth = Math.Round(this.VirtualViewPort.Width, 4);
                return extentWidth;
            }
        }

        // The vertical size of the scrollable area (extent).
        public double ExtentHeight
        {
            get
            {
                // Every page is taken to have the current page's height. For example, 1000 px
                // pages and 5 pages give 5000.
                double extentHeight = Math.Round(this.VirtualViewPort.Height * this.PageCount, 4);
                return extentHeight;
            }
        }

        // The horizontal size of the viewport for this content.
        public double ViewportWidth
        {
            get
            {
                return this.ActualWidth;
            }
        }

        // The vertical size of the viewport for this content.
        public double ViewportHeight
        {
            get
            {
                return this.ActualHeight;
            }
        }

        // The horizontal offset of the scrollable area (extent) of this panel.
        public double HorizontalOffset
        {
            get
            {
                // Left is 0 or negative while the page is wider than the view, so this offset is 0
                // or positive there.
                return -VirtualViewPort.Left;
            }
        }

        // The vertical offset of the scrollable area (extent) of this panel.
        public double VerticalOffset
        {
            get
            {
                // Offset within the current page plus all earlier pages. For example, Top -250,
                // Height 1000 and CurrentPage 2 give 2250.
                return -this.VirtualViewPort.Top + VirtualViewPort.Height * CurrentPage;
            }
        }

        /// <summary>
        /// Setzt den Eigentümer
        /// </summary>
        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Zoom minimum
        /// </summary>
        public double ZoomMin
        {
            get
            {
                return (double)GetValue(ZoomMinProperty); ;
            }
            set
            {
                SetValue(ZoomMinProperty, value);
            }
        }

        /// <summary>
        /// Zoom maximum
        /// </summary>
        public double ZoomMax
        {
            get
            {
                return (double)GetValue(ZoomMaxProperty); ;
            }
            set
            {
                SetValue(ZoomMaxProperty, value);
            }
        }

        /// <summary>
        /// Zoom Schrittweite
        /// </summary>
        public double ZoomStep
        {
            get
            {
                return (double)GetValue(ZoomStepProperty); ;
            }
            set
            {
                SetValue(ZoomStepProperty, value);
            }
        }

        /// <summary>
        /// Zoom
        /// </summary>
        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        #endregion Public properties

        #region Private properties

        private Rect VirtualViewPort
        {
            get { return virtualViewPort; }
            set
            {
                // Every write must go through this setter so the child gets the new visible
                // region.
                virtualViewPort = value;
                OnViewportChanged();
            }
        }

        private int CurrentPage
        {
            get => this.Child.CurrentPage;
            set
            {
                this.Child.CurrentPage = value;
                // VerticalOffset depends on CurrentPage, so the ScrollViewer has to re-read it.
                this.ScrollOwner?.InvalidateScrollInfo();
            }
        }

        private int PageCount
        {
            get => this.Child.PageCount;
        }

        private ICustomScrollInfo Child
        {
            // Null unless Content implements ICustomScrollInfo. Almost every member dereferences
            // it, so such content is a precondition.
            get { return base.Content as ICustomScrollInfo; }
        }

        private bool WholePage
        {
            get
            {
                Rect viewPort = new Rect(0, 0, this.ViewportWidth, this.ViewportHeight);
                // True when the page lies fully inside the view, meaning there is nothing to
                // scroll within it.
                return viewPort.Contains(this.VirtualViewPort);
            }
        }

        private bool CanPageDown
        {
            // Pages are zero-based.
            get { return CurrentPage < PageCount - 1; }
        }

        private bool CanPageUp
        {
            get { return CurrentPage > 0; }
        }

        #endregion Private properties

        #region Public Methods

        /// <summary>
        /// Set the HorizontalOffset to the passed value.
        /// </summary>
        /// <param name="offset"></param>
        public void SetHorizontalOffset(double offset)
        {
            // Move adds x to Left, so Left ends at -offset.
            Move(HorizontalOffset - offset, 0);
        }

        /// <summary>
        /// Set the VerticalOffset to the passed value.
        /// </summary>
        /// <param name="offset">Target offset</param>
        public void SetVerticalOffset(double offset)
        {
            // Rounds to the nearest page. With Height 1000, offset 2400 gives page 2 and 2600
            // gives page 3.
            int page = Math.Min((int)((offset + VirtualViewPort.Height / 2) / VirtualViewPort.Height), PageCount - 1);
            if (page != CurrentPage)
            {
                // CurrentPage must change before VerticalOffset is read below, because
                // VerticalOffset depends on it.
                CurrentPage = page;
                if (!WholePage)
                {
                    // The new Top works out to Height × page − offset. For example, 2000 − 2400
                    // gives -400. SetVirtualOffset clamps a positive result to 0.
                    SetVirtualOffset(VirtualViewPort.Left, VirtualViewPort.Top + VerticalOffset - offset);
                }
            }
            else
            {
                if (!WholePage)
                {
                    SetVirtualOffset(VirtualViewPort.Left, VirtualViewPort.Top + VerticalOffset - offset);
                }
            }
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            
            return rectangle;
        }

        #endregion Public Methods

        #endregion IScrollInfo Interface

        #region Commands CanExecute/Executed event handlers

        public void HudrethPercentZoom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = PageCount > 0;
        }

        public void HudrethPercentZoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // note: Zoom = 1 will be reflected in viewport
            this.Zoom = 1;
        }

        public void FitPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = PageCount > 0;
        }

        public void FitPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FitPage();
        }

        public void FitWidth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = PageCount > 0;
        }

        public void FitWidth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FitWidth();
        }

        #endregion Commands CanExecute/Executed event handlers

        #region Static methods

        private static Size FitViewportForSize(double parentWidth, double parentHeight, double childWidth, double childHeight)
        {
            if (parentWidth <= 0 || parentHeight <= 0 || childWidth <= 0 || childHeight <= 0)
                return new Size(0, 0);
            double aspectRatioParent = (double)parentWidth / parentHeight;
            double aspectRatioChild = (double)childWidth / childHeight;
            // if aspect ratio for the parent is smaller than child aspect ratio
            // because of this we are limited by width and we need height so to respect this 
            // aspect ratio ( otherwise picture will be stretched / skewed )
            double width = aspectRatioParent < aspectRatioChild
                           ? (double)parentWidth
                           : (double)parentHeight * aspectRatioChild;
            double height = width / aspectRatioChild;
            return new Size(width, height);
        }
        #endregion Static methods

        #region DP callbacks

        /// <summary>
        /// Zoom property changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnZoomPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PageScrollZoom canvasScrollZoom)
            {
                canvasScrollZoom.SetZoomScale();
            }
        }

        #endregion DP callbacks

        #region Private Methods

        private void OnViewportChanged()
        {
            // Adapt VirtualViewPort (in scroller coords) to scaling-transformed canvas coords
            var elementRect = new Rect(virtualViewPort.Left, virtualViewPort.Top, virtualViewPort.Width, virtualViewPort.Height);
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                // Nel caso il testo sia R->L bisogna fare degli aggiustamenti
                elementRect.Offset(-virtualViewPort.Width-2*virtualViewPort.Left+ViewportWidth, 0);
            }

            // Find the intersection between the element and the viewable area (transformed to canvas coords)
            var viewPortRect = new Rect(0, 0, this.ViewportWidth, this.ViewportHeight);
            // If the page lies wholly outside the view, Intersect turns viewPortRect into
            // Rect.Empty.
            viewPortRect.Intersect(elementRect);
            // Intersection is a rect which we will then transform to element coords
            double newElementWidth = viewPortRect.Width;
            double newElementHeight = viewPortRect.Height;
            double newElementLeft = viewPortRect.Left;
            double newElementTop = viewPortRect.Top;

            // Translation must be in element's coordinates - negative values 
            // when the element goes off the screen and 0 when its in the view
            double xTranslate = newElementLeft > 0 ? 0 : newElementLeft;
            double yTranslate = newElementTop > 0 ? 0 : newElementTop;

            // Element's scaling only applies to elements not pages.
            var transformGroup = new TransformGroup();
            // The shift is how far the page is scrolled past the view's top-left corner, in screen
            // pixels. Scaling by PageSize.Width / Width then converts pixels into page units. For
            // example, page width 600 at Width 1200 gives a factor of 0.5, and a visible 800×600
            // area with Left -200 maps to (100, 0, 400, 300) on the page.
            transformGroup.Children.Add(new TranslateTransform(
              Math.Max(0, -elementRect.Left),
              Math.Max(0, -elementRect.Top)));

            // Apply the scale
            double scalingFactor = Child.PageSize.Width / elementRect.Width;
            transformGroup.Children.Add(new ScaleTransform(scalingFactor, scalingFactor));

            // Apply the transforms to the view port rect
            Rect viewPort = transformGroup.TransformBounds(
              new Rect(
                xTranslate, yTranslate,
                newElementWidth, newElementHeight));

            // The child gets the visible part in page units and its place on screen.
            Child.SetDocumentViewPort(viewPort, viewPortRect);

            this.ScrollOwner?.InvalidateScrollInfo();
        }

        private void Move(double x, double y)
        {
            if (WholePage)
            {
                if (y.Sign() - x.Sign() > 0 ? CanPageDown : CanPageUp)
                    CurrentPage += y.Sign() - x.Sign();
                return;
            }

            // At the top edge of a page, a further move up goes to the bottom of the previous
            // page. At the bottom edge, a further move down goes to the top of the next page. The
            // 0.1 tolerance absorbs double rounding.
            double DestinationTop = VirtualViewPort.Top + y;
            // moving to top page...
            if (y != 0 && DestinationTop > 0 && Math.Abs(VirtualViewPort.Top) < 0.1)
            {
                if (CanPageUp)
                {
                    PageUp();
                    SetVirtualOffset(VirtualViewPort.Left, ViewportHeight - VirtualViewPort.Height);
                }
                // The method returns even when no page is available, so nothing moves at either
                // end of the document.
                return;
            }
            // mooving to next page
            if (y != 0 && DestinationTop < ViewportHeight - VirtualViewPort.Height 
                && Math.Abs(VirtualViewPort.Bottom - ViewportHeight) < 0.1)
            {
                if (CanPageDown)
                {
                    PageDown();
                    SetVirtualOffset(VirtualViewPort.Left, 0);
                }
                return;
            }

            // moveX is a delta added to Left, but moveY is the absolute destination Top.
            double moveX = ViewportWidth < ExtentWidth ? x : 0;
            double moveY = ViewportHeight < ExtentHeight ? DestinationTop : 0;

            if (moveX != 0 || moveY != 0)
            {
                SetVirtualOffset(VirtualViewPort.Left + moveX, moveY);
            }
        }

        /// <summary>
        /// Sets the virtual offset.
        /// </summary>
        /// <param name="xOffset">Desired X offset.</param>
        /// <param name="yOffset">Desired Y offset.</param>
        /// <returns>
        /// True if virtual offset changes,
        /// False otherwise.
        /// </returns>
        private bool SetVirtualOffset(double xOffset, double yOffset)
        {
            // Limit to what is displayed on page
            xOffset = xOffset.Clamp(ViewportWidth - VirtualViewPort.Width, 0);
            // Left may range from ViewportWidth − Width, where the page's right edge meets the
            // view's, up to 0. Top has the same range vertically.
            yOffset = yOffset.Clamp(ViewportHeight - VirtualViewPort.Height, 0);

            // Changes smaller than a whole pixel after truncation are ignored and return false.
            // For example, -10.3 and -10.8 both give -10. Callers that still need the child
            // updated must call OnViewportChanged themselves.
            if ((int)xOffset != (int)VirtualViewPort.Left || (int)yOffset != (int)VirtualViewPort.Top)
            {
                VirtualViewPort = new Rect(xOffset, yOffset, VirtualViewPort.Width, VirtualViewPort.Height);
                return true;
            }
            else
                return false;
        }

        public void SetZoomScale()
        {
            if (PageCount <= 0) return;
            // Runs from the Zoom callback. The page is centred, so a page taller than the view
            // opens at its middle.
            double width = (Child.PageSize.Width * Zoom);
            double height = (Child.PageSize.Height * Zoom);
            // keep the document centered in the view port
            double left = this.ViewportWidth / 2 - width / 2;
            double top = this.ViewportHeight / 2 - height / 2;
            VirtualViewPort = new Rect(
                left, // X = center the new width
                top, // Y = center the new height
                width, //  new width
                height // new heigh
            );
            // Any zoom leaves the fit modes, so a resize no longer refits.
            isFitPage = false;
            isFitWidth = false;
        }

        private void FitPage()
        {
            // Leaves 8 px of vertical margin.
            FitFor(this.ViewportWidth, this.ViewportHeight - 8);
            // The flags are set after FitFor because FitFor may set Zoom, whose callback clears
            // both flags.
            isFitPage = true;
            isFitWidth = false;
        }

        private void FitWidth()
        {
            // A huge height means only the width limits the fit. A view 800 wide and a page 600
            // wide give zoom 800/600 ≈ 1.333.
            FitFor(this.ViewportWidth, 1000000);
            isFitPage = false;
            isFitWidth = true;
        }

        private void FitFor(double width, double height)
        {
            Size viewPort = FitViewportForSize(width, height, Child.PageSize.Width, Child.PageSize.Height);
            // keep document centered
            double left = this.ViewportWidth / 2 - viewPort.Width / 2;
            double top = this.ViewportHeight / 2 - viewPort.Height / 2;
            // for multipage document scaled by page scale...
            double zoom = Zoom;
            double newZoom = viewPort.Width / Child.PageSize.Width;
            if (Math.Abs(newZoom - zoom) > 0.001)
            {
                // The Zoom callback re-centres the page through SetZoomScale.
                Zoom = newZoom;
            }
            else
            {
                // With zoom unchanged no callback fires, so the page is re-centred here for the
                // new view size.
                VirtualViewPort = new Rect(left, top, viewPort.Width, viewPort.Height);
            }
        }
        private void ParentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (PageCount > 0)
            {
                if (isFitPage)
                {
                    // Fit-page refits on any size change. Fit-width refits only when the width
                    // changed, since height does not affect it.
                    FitPage();
                }
                else if (isFitWidth && Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > 0.1)
                {
                    FitWidth();
                }
                else
                {
                    // Otherwise the position is kept, except that a page smaller than the view is
                    // centred on that axis. If SetVirtualOffset reports no change,
                    // OnViewportChanged is still called, because the view size changed and the
                    // child needs a new visible region.
                    double newLeft = VirtualViewPort.Left;
                    double newTop = VirtualViewPort.Top;
                    // If the viewport has gotten larger, repositio n it on the view port
                    if (this.ViewportWidth > VirtualViewPort.Width)
                    {
                        newLeft = Math.Max(0, (this.ViewportWidth / 2) - (VirtualViewPort.Width / 2));
                    }
                    if (this.ViewportHeight > VirtualViewPort.Height)
                    {
                        newTop = Math.Max(0, (this.ViewportHeight / 2) - (VirtualViewPort.Height / 2));
                    }
                    // Set the offset to the new top left corner
                    if (!SetVirtualOffset(newLeft, newTop))
                    {
                        // Recalculate document view port
                        OnViewportChanged();
                    }
                }
            }
        }

        private void ZoomUp()
        {
            // The result is floored to a multiple of ZoomStep. For example, 1.25 + 0.1 gives 1.3.
            Zoom = RoundToStep(Math.Min(ZoomMax, Zoom + ZoomStep));
        }

        private void ZoomDown()
        {
            Zoom = RoundToStep(Math.Max(ZoomMin, Zoom - ZoomStep));
        }

        private double RoundToStep(double value)
        {
            // The 0.001 stops values like 0.3/0.1 = 2.9999… from flooring one step too low.
            // ZoomStep must be non-zero.
            return Math.Floor((value + 0.001) / ZoomStep) * ZoomStep;
        }

        #endregion Private Methods

        #region Scroll commands

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void LineUp()
        {
            // In whole-page mode Move treats positive y as the next page. In offset mode positive
            // y moves the page down toward earlier content. That is why the sign flips here.
            if (WholePage)
            {
                Move(0, -LINE_SIZE);
                return;
            }
            Move(0, LINE_SIZE);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void LineDown()
        {
            if (WholePage)
            {
                Move(0, LINE_SIZE);
                return;
            }
            Move(0, -LINE_SIZE);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void LineLeft()
        {
            // Positive x moves the page right to show its left part. In whole-page mode it steps
            // back one page.
            Move(LINE_SIZE, 0);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void LineRight()
        {
            Move(-LINE_SIZE, 0);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void PageUp()
        {
            // The value is not limited. Move checks CanPageUp and CanPageDown before calling
            // PageUp and PageDown.
            CurrentPage -= 1;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void PageDown()
        {
            CurrentPage += 1;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void PageLeft()
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Never Used.")]
        public void PageRight()
        {
        }

        #region Mouse wheel commands

        public void MouseWheelUp()
        {
            // Ctrl with the wheel zooms instead of scrolling.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ZoomUp();
                return;
            }

            if (WholePage)
            {
                Move(0, -1);
                // The page changed outside any command, so command CanExecute states are
                // re-evaluated.
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            Move(0, WHEEL_SIZE);
        }

        public void MouseWheelDown()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ZoomDown();
                return;
            }

            if (WholePage)
            {
                Move(0, 1);
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            Move(0, -WHEEL_SIZE);
        }

        public void MouseWheelLeft()
        {
            Move(WHEEL_SIZE, 0);
        }

        public void MouseWheelRight()
        {
            Move(-WHEEL_SIZE, 0);
        }

        #endregion Mouse wheel commands

        #endregion Scroll commands
    }
}
