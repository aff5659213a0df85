/*
 * Extends the tab control so its header strip can scroll when the tabs don't fit, driven by
 * optional left and right buttons found in the template. OnApplyTemplate wires the buttons and
 * leaves finding the scroll viewer to the first LayoutUpdated. After that, the viewer's size and
 * scroll events keep the buttons' enabled state current and bring the selected tab back into view.
 * Each button click picks a step from ScrollMode: 16 units, one item, or one viewport. Every step
 * ends in AdjustScrollBarOffset, which clamps the amount, moves the scroll viewer and animates the
 * tab strip. Positions are measured relative to the tab strip, and most of the math adds the
 * strip's margins.
 */
using QuareFen.Wpf.Controls.Animations;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuareFen.Wpf.Controls
{
    [TemplatePart(Name = "ScrollViewerElement", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "LeftScrollButtonElement", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "RightScrollButtonElement", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_SelectedContentHost", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "headerPanel", Type = typeof(TabPanel))]
    public class MSTabControl : TabControl
    {
        /// <summary>
        /// Defaults to Pixel. It is read only when a scroll button is clicked, so changing it
        /// affects the next click and does not re-scroll anything.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register("ScrollMode", typeof(TabControlScrollMode), typeof(MSTabControl),
                                            new PropertyMetadata(TabControlScrollMode.Pixel));

        public TabControlScrollMode ScrollMode
        {
            get { return (TabControlScrollMode)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        #region Overrides

        /// <summary>
        /// Click handlers are removed from the previous template's buttons before the new ones are
        /// looked up, so reapplying a template neither leaves a handler on an old button nor adds a
        /// second one. The scroll viewer is not looked up here. A one-shot LayoutUpdated handler
        /// resolves it once layout has run, so on the first application both buttons start
        /// disabled.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no TabPanel named headerPanel. In that case forward
            // scrolling is reported unavailable, item stepping does nothing and ScrollIntoView
            // treats every tab as in view.
            TabStrip = GetTemplateChild("headerPanel") as TabPanel;

            // left button
            if (LeftScrollButton != null)
                LeftScrollButton.Click -= OnLeftScrollButtonClick;

            LeftScrollButton = GetTemplateChild("LeftScrollButtonElement") as ButtonBase;

            if (LeftScrollButton != null)
                LeftScrollButton.Click += OnLeftScrollButtonClick;

            // right button
            if (RightScrollButton != null)
                RightScrollButton.Click -= OnRightScrollButtonClick;

            RightScrollButton = GetTemplateChild("RightScrollButtonElement") as ButtonBase;

            if (RightScrollButton != null)
                RightScrollButton.Click += OnRightScrollButtonClick;

            // Added on every template application. The handler removes itself on its first call,
            // so it runs once per application.
            LayoutUpdated += ResolveScrollViewerOnLayoutUpdated;

            UpdateScrollButtonsState();
            BringSelectedItemIntoView();
        }

        /// <summary>
        /// Returns without scrolling when the item is not in Items, when the scroll viewer is not
        /// resolved yet, when the item has no generated container, or when the container is already
        /// in view. Otherwise the container is aligned to the viewport edge it lies beyond.
        /// </summary>
        public void ScrollIntoView(object item)
        {
            int itemIndex = Items.IndexOf(item);
            if (itemIndex == -1 || ScrollViewer == null)
                return;

            var container = ItemContainerGenerator.ContainerFromIndex(itemIndex) as FrameworkElement;
            if (container == null)
                return;

            var relation = CalculateContainerDirectionalVisibility(container);
            if (relation == ViewportRelation.InView)
                return;

            BringContainerIntoView(container, relation);
        }

        /// <summary>
        /// SelectedIndex is checked now, but SelectedItem is read only when the callback runs. The
        /// nested BeginInvoke first waits for an outer Normal-priority callback, then queues the
        /// scroll at Loaded priority. The dispatcher serves Loaded after Render, so the scroll runs
        /// after layout and render work already queued.
        /// </summary>
        internal void BringSelectedItemIntoView()
        {
            Action bringIntoView = () => ScrollIntoView(SelectedItem);
            if (SelectedIndex != -1)
                Dispatcher.BeginInvoke(new Action(() => Dispatcher.BeginInvoke(bringIntoView, DispatcherPriority.Loaded)));
        }

        /// <summary>
        /// Setting Handled on this preview event stops keyboard focus from moving when the element
        /// gaining it is the selected tab's own container. Focus bound for any other element passes
        /// through to the base handler unchanged.
        /// </summary>
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            var item = SelectedItem;
            if (item != null)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item);
                if (container != null && e.Source == container)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewGotKeyboardFocus(e);
        }

        #endregion

        #region ScrollViewer parts

        internal ButtonBase LeftScrollButton { get; set; }

        /// <summary>
        /// Pixel mode steps back 16 units, Item mode steps back one tab, and any other mode steps
        /// back one viewport. Nothing happens until the scroll viewer has been resolved.
        /// </summary>
        [Obsolete("This method will be removed.")]
        protected virtual void OnLeftScrollButtonClick(object sender, RoutedEventArgs e)
        {
            if (ScrollViewer == null)
                return;

            if (ScrollMode == TabControlScrollMode.Pixel)
            {
                AdjustScrollBarOffset(-16);
                return;
            }

            if (ScrollMode == TabControlScrollMode.Item)
            {
                ScrollOneItemBack();
                return;
            }

            ScrollOneViewportBack();
        }

        internal ButtonBase RightScrollButton { get; set; }

        /// <summary>
        /// Mirrors the left button: 16 units, one tab or one viewport forward, and nothing before
        /// the scroll viewer is resolved.
        /// </summary>
        [Obsolete("This method will be removed.")]
        protected virtual void OnRightScrollButtonClick(object sender, RoutedEventArgs e)
        {
            if (ScrollViewer == null)
                return;

            if (ScrollMode == TabControlScrollMode.Pixel)
            {
                AdjustScrollBarOffset(16);
                return;
            }

            if (ScrollMode == TabControlScrollMode.Item)
            {
                // Scroll right one item
                ScrollOneItemForward();
                return;
            }

            ScrollOneViewportForward();
        }

        /// <summary>
        /// Set only by ResolveScrollViewerOnLayoutUpdated, so it stays null until the first layout
        /// pass after a template applies. Most scrolling paths return early while it is null.
        /// </summary>
        internal ScrollViewer ScrollViewer { get; set; }

        private TabPanel TabStrip { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// The previous viewer's events are unhooked before the current one is looked up, so a
        /// viewer carries at most one subscription from this control. When a viewer is found, Once
        /// tab navigation is set on it, so Tab enters the strip once instead of visiting every tab,
        /// and the start-bound scroll runs.
        /// </summary>
        private void ResolveScrollViewerOnLayoutUpdated(object sender, EventArgs e)
        {
            LayoutUpdated -= ResolveScrollViewerOnLayoutUpdated;
            if (ScrollViewer != null)
            {
                ScrollViewer.SizeChanged -= ScrollViewer_SizeChanged;
                ScrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
            ScrollViewer = GetTemplateChild("ScrollViewerElement") as ScrollViewer;
            if (ScrollViewer != null)
            {
                ScrollViewer.SizeChanged += ScrollViewer_SizeChanged;
                ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                UpdateScrollButtonsState();
                SetTabStripTabNavigationMode(KeyboardNavigationMode.Once);
                ScrollTabStripToStartBound();
            }
        }

        private void UpdateScrollButtonsState()
        {
            if (LeftScrollButton != null)
                LeftScrollButton.IsEnabled = CanScrollBack();

            if (RightScrollButton != null)
                RightScrollButton.IsEnabled = CanScrollForward();
        }

        /// <summary>
        /// True unless the far edge of the viewport (offset plus viewport size) exactly equals the
        /// strip's extent including its margins. For example, offset 300, viewport 200 and a strip
        /// 480 wide with margins of 10 and 10 give 500 − 500 = 0, so the right button is disabled.
        /// Without a scroll viewer or tab strip the result is false.
        /// </summary>
        private bool CanScrollForward()
        {
            if (ScrollViewer != null && TabStrip != null)
            {
                return IsPanelHorizontal
                           ? (ScrollViewer.HorizontalOffset + ScrollViewer.ViewportWidth) - TabStrip.ActualWidth - TabStrip.Margin.Left - TabStrip.Margin.Right != 0
                           : (ScrollViewer.VerticalOffset + ScrollViewer.ViewportHeight) - TabStrip.ActualHeight - TabStrip.Margin.Top - TabStrip.Margin.Bottom != 0;
            }

            return false;
        }

        /// <summary>
        /// True when the offset along the strip's axis is above zero. False while no scroll viewer
        /// is resolved.
        /// </summary>
        private bool CanScrollBack()
        {
            if (ScrollViewer != null)
            {
                return IsPanelHorizontal ? ScrollViewer.HorizontalOffset > 0.0 : ScrollViewer.VerticalOffset > 0.0;
            }

            return false;
        }

        private void SetTabStripTabNavigationMode(KeyboardNavigationMode mode)
        {
            if (ScrollViewer != null)
                KeyboardNavigation.SetTabNavigation(ScrollViewer, mode);
        }

        /// <summary>
        /// For Left or Bottom placement, queues a horizontal scroll to int.MaxValue. The nested
        /// BeginInvoke waits for an outer Normal callback, then runs the scroll at SystemIdle, the
        /// dispatcher's lowest priority, so it comes after the other work already pending.
        /// </summary>
        private void ScrollTabStripToStartBound()
        {
            if (ScrollViewer != null)
            {
                if (TabStripPlacement == Dock.Left || TabStripPlacement == Dock.Bottom)
                {
                    Action scroll = () => ScrollViewer.ScrollToHorizontalOffset(int.MaxValue);
                    Dispatcher.BeginInvoke(new Action(() => Dispatcher.BeginInvoke(scroll,
                        DispatcherPriority.SystemIdle)));
                }
            }
        }

        /// <summary>
        /// Top and Bottom count as horizontal, Left and Right as vertical. All offset, viewport and
        /// size math below uses width and X or height and Y according to this flag.
        /// </summary>
        private bool IsPanelHorizontal
        {
            get { return TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom; }
        }

        /// <summary>
        /// Positive amounts are clamped to the distance left before the end, and negative ones to
        /// the current offset. For example, with a strip 500 wide, no margins, viewport 200 and
        /// offset 250, a request of +100 becomes min(500−250−200, 100) = 50. At offset 10, a
        /// request of −16 becomes −10. A clamped forward amount is never negative, so the second
        /// check leaves it alone, and zero stays zero. The scroll viewer jumps to the new offset at
        /// once, then an animation is built over the strip that updates the buttons on completion.
        /// </summary>
        private void AdjustScrollBarOffset(double adjustment)
        {
            if (adjustment > 0)
                adjustment = CoerceScrollForward(adjustment);

            if (adjustment < 0)
                adjustment = -CoerceScrollBack(-adjustment);

            if (IsPanelHorizontal)
            {
                ScrollViewer.ScrollToHorizontalOffset(adjustment + ScrollViewer.HorizontalOffset);

                // Adds the X offset that the strip's render transform currently gives its origin
                // to the animated amount. With no render transform, nothing is added.
                double xOffset = 0;
                if (TabStrip.RenderTransform != null)
                {
                    xOffset = TabStrip.RenderTransform.Transform(new Point()).X;
                }
                adjustment += xOffset;

                AnimationExtensions.Create()
                  .Animate(TabStrip)
                  .EnsureDefaultTransforms()
                  .MoveX(0, adjustment, 0.5, 0)
                  .Easings(Easings.SlideUp1)
                  .AdjustSpeed()
                  .OnComplete(UpdateScrollButtonsState)
                  .PlayIfPossible(this);
            }
            else
            {
                ScrollViewer.ScrollToVerticalOffset(adjustment + ScrollViewer.VerticalOffset);

                // Same as the horizontal branch, using the Y offset of the strip's render
                // transform.
                double yOffset = 0;
                if (TabStrip.RenderTransform != null)
                {
                    yOffset = TabStrip.RenderTransform.Transform(new Point()).Y;
                }
                adjustment += yOffset;

                AnimationExtensions.Create()
                    .Animate(TabStrip)
                    .EnsureDefaultTransforms()
                    .MoveY(0, adjustment, 0.5, 0)
                    .Easings(Easings.SlideUp1)
                    .AdjustSpeed()
                    .OnComplete(UpdateScrollButtonsState)
                    .PlayIfPossible(this);
            }
        }

        /// <summary>
        /// Clamped to between 0 and the strip's remaining extent past the viewport. Returned
        /// unchanged when the scroll viewer or tab strip is missing.
        /// </summary>
        private double CoerceScrollForward(double desiredScroll)
        {
            if (ScrollViewer != null && TabStrip != null)
            {
                return IsPanelHorizontal
                            ? Math.Max(Math.Min((TabStrip.ActualWidth + TabStrip.Margin.Left + TabStrip.Margin.Right) - ScrollViewer.HorizontalOffset - ScrollViewer.ViewportWidth, desiredScroll), 0)
                            : Math.Max(Math.Min((TabStrip.ActualHeight + TabStrip.Margin.Top + TabStrip.Margin.Bottom) - ScrollViewer.VerticalOffset - ScrollViewer.ViewportHeight, desiredScroll), 0);

            }
            return desiredScroll;
        }

        /// <summary>
        /// Clamped to between 0 and the current offset, so stepping back never goes below offset 0.
        /// Returned unchanged when no scroll viewer is resolved.
        /// </summary>
        private double CoerceScrollBack(double desiredScroll)
        {
            if (ScrollViewer != null)
                return IsPanelHorizontal
                            ? Math.Max(0, Math.Min(ScrollViewer.HorizontalOffset, desiredScroll))
                            : Math.Max(0, Math.Min(ScrollViewer.VerticalOffset, desiredScroll));

            return desiredScroll;
        }

        /// <summary>
        /// Scrolls back by one item.
        /// The last container that starts before the current scroll offset is brought into view
        /// as the first container. If there is no such container, nothing is scrolled.
        /// </summary>
        private void ScrollOneItemBack()
        {
            if (HasItems && ScrollViewer != null && TabStrip != null)
            {
                TabItem container = null;
                if (IsPanelHorizontal)
                {
                    // Walks the containers in reverse of GetContainers order and skips each one
                    // whose leading edge is at or past the current offset. For example, tabs at 0,
                    // 80 and 160 with offset 120 skip 160 and pick 80. A container that cannot be
                    // transformed to the strip (ArgumentException) counts as position 0, so it
                    // always qualifies.
                    container = this.GetContainers<TabItem>().Reverse().SkipWhile(item =>
                    {
                        double itemPosition = 0;
                        try
                        {
                            itemPosition = item.TransformToVisual(TabStrip).Transform(new Point()).X;
                        }
                        catch (ArgumentException)
                        {
                        }

                        return itemPosition >= ScrollViewer.HorizontalOffset;
                    }).FirstOrDefault();
                }
                else
                {
                    container = this.GetContainers<TabItem>().Reverse().SkipWhile(item =>
                    {
                        double itemPosition = 0;
                        try
                        {
                            itemPosition = item.TransformToVisual(TabStrip).Transform(new Point()).Y;
                        }
                        catch (ArgumentException)
                        {
                        }

                        return itemPosition >= ScrollViewer.VerticalOffset;
                    }).FirstOrDefault();
                }

                if (container != null)
                    BringContainerIntoView(container, ViewportRelation.BeforeViewport);
            }
        }

        /// <summary>
        /// Steps back a full viewport width or height. AdjustScrollBarOffset clamps the step at
        /// offset 0.
        /// </summary>
        private void ScrollOneViewportBack()
        {
            if (HasItems && ScrollViewer != null)
            {
                if (IsPanelHorizontal)
                {
                    AdjustScrollBarOffset(-ScrollViewer.ViewportWidth);
                }
                else
                {
                    AdjustScrollBarOffset(-ScrollViewer.ViewportHeight);
                }
            }
        }

        /// <summary>
        /// Steps forward a full viewport width or height. AdjustScrollBarOffset clamps the step at
        /// the strip's end.
        /// </summary>
        private void ScrollOneViewportForward()
        {
            if (HasItems && ScrollViewer != null)
            {
                if (IsPanelHorizontal)
                {
                    AdjustScrollBarOffset(ScrollViewer.ViewportWidth);
                }
                else
                {
                    AdjustScrollBarOffset(ScrollViewer.ViewportHeight);
                }
            }
        }

        /// <summary>
        /// Scrolls one item forward.
        /// The first container whose far edge lies beyond the viewport is brought fully into view
        /// as the last container. If there is no such container, nothing is scrolled.
        /// </summary>
        private void ScrollOneItemForward()
        {
            if (HasItems && ScrollViewer != null && TabStrip != null)
            {
                TabItem container = null;
                if (IsPanelHorizontal)
                {
                    // Skips each tab whose far edge, margins included, overshoots the viewport's
                    // far edge by less than ItemStippedValue. For example, with viewport 200,
                    // offset 0, no margins and tabs 80 wide at 0, 80 and 160, the overshoots are
                    // −120, −40 and 40, so the third tab is picked and aligned to the far edge.
                    container = this.GetContainers<TabItem>().SkipWhile(item =>
                    {
                        double itemPosition = 0;
                        try
                        {
                            itemPosition = item.TransformToVisual(TabStrip).Transform(new Point()).X;
                        }
                        catch (ArgumentException)
                        {
                        }

                        return (itemPosition + item.ActualWidth + TabStrip.Margin.Left + TabStrip.Margin.Right - ScrollViewer.HorizontalOffset - ScrollViewer.ViewportWidth) < ItemStippedValue;
                    }).FirstOrDefault();
                }
                else
                {
                    container = this.GetContainers<TabItem>().SkipWhile(item =>
                    {
                        double itemPosition = 0;
                        try
                        {
                            itemPosition = item.TransformToVisual(TabStrip).Transform(new Point()).Y;
                        }
                        catch (ArgumentException)
                        {
                        }

                        return (itemPosition + item.ActualHeight + TabStrip.Margin.Top + TabStrip.Margin.Bottom - ScrollViewer.VerticalOffset - ScrollViewer.ViewportHeight) < ItemStippedValue;
                    }).FirstOrDefault();
                }

                if (container != null)
                    BringContainerIntoView(container, ViewportRelation.AfterViewport);
            }
        }

        /// <summary>
        /// BeforeViewport aligns the container's leading edge with the viewport start, and any
        /// other relation aligns its trailing edge with the viewport end, with margins added in
        /// both cases. For example, itemLeft 100 and offset 180 give −80, so the new offset is 100.
        /// itemRight 380, offset 100 and viewport 200 give +80, so the new offset is 180, whose end
        /// is 380. A failed transform leaves the position at 0.
        /// </summary>
        private void BringContainerIntoView(FrameworkElement container, ViewportRelation currentRelativePosition)
        {
            if (TabStrip == null) return;

            double delta = 0;
            if (IsPanelHorizontal)
            {
                double itemLeft = 0;
                try
                {
                    itemLeft = container.TransformToVisual(TabStrip).Transform(new Point()).X;
                }
                catch (ArgumentException)
                {
                }

                var itemRight = itemLeft + container.ActualWidth;

                if (currentRelativePosition == ViewportRelation.BeforeViewport)
                {
                    delta = itemLeft - ScrollViewer.HorizontalOffset + TabStrip.Margin.Left + TabStrip.Margin.Right;
                }
                else
                {
                    delta = (itemRight - ScrollViewer.HorizontalOffset) - ScrollViewer.ViewportWidth +
                            TabStrip.Margin.Left + TabStrip.Margin.Right;
                }
            }
            else
            {
                double itemTop = 0;
                try
                {
                    itemTop = container.TransformToVisual(TabStrip).Transform(new Point()).Y;
                }
                catch (ArgumentException)
                {
                }

                var itemBottom = itemTop + container.ActualHeight;

                if (currentRelativePosition == ViewportRelation.BeforeViewport)
                {
                    delta = itemTop - ScrollViewer.VerticalOffset + TabStrip.Margin.Top + TabStrip.Margin.Bottom;
                }
                else
                {
                    delta = (itemBottom - ScrollViewer.VerticalOffset) - ScrollViewer.ViewportHeight +
                            TabStrip.Margin.Top + TabStrip.Margin.Bottom;
                }
            }
            AdjustScrollBarOffset(delta);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A change in viewport size can push the selected tab out of view, so it is brought back
        /// once layout settles.
        /// </summary>
        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BringSelectedItemIntoView();
        }

        /// <summary>
        /// Every scroll, including the ones AdjustScrollBarOffset makes, re-evaluates whether each
        /// button can act.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateScrollButtonsState();
        }

        #endregion

        /// <summary>
        /// A tab overshooting the viewport by less than this many units counts as visible in
        /// ScrollOneItemForward.
        /// </summary>
        private const int ItemStippedValue = 6;

        #region Helpers

        /// <summary>
        /// Expects a resolved scroll viewer, because it reads it without checking. ScrollIntoView
        /// checks for one before calling.
        /// </summary>
        private ViewportRelation CalculateContainerDirectionalVisibility(FrameworkElement container)
        {
            if (IsPanelHorizontal)
            {
                return CalculateContainerHorizontalVisibility(container);
            }
            else
            {
                return CalculateContainerVerticalVisibility(container);
            }
        }

        /// <summary>
        /// Returns InView when the horizontal scroll bar is collapsed. Otherwise a container is
        /// BeforeViewport when its left edge lies left of the offset, and AfterViewport when its
        /// right edge passes offset plus viewport width. Without a tab strip every container counts
        /// as InView.
        /// </summary>
        private ViewportRelation CalculateContainerHorizontalVisibility(FrameworkElement container)
        {
            if (ScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
                return ViewportRelation.InView;

            if (TabStrip != null)
            {
                double itemLeft = 0;
                try
                {
                    itemLeft = container.TransformToVisual(TabStrip).Transform(new Point()).X;
                }
                catch (ArgumentException)
                {
                }

                var itemRight = itemLeft + container.ActualWidth;

                if (itemLeft - ScrollViewer.HorizontalOffset < 0)
                    return ViewportRelation.BeforeViewport;

                if ((itemRight - ScrollViewer.HorizontalOffset) > ScrollViewer.ViewportWidth)
                    return ViewportRelation.AfterViewport;
            }

            return ViewportRelation.InView;
        }

        /// <summary>
        /// Applies the same tests along Y, using the top and bottom edges and the viewport height.
        /// </summary>
        private ViewportRelation CalculateContainerVerticalVisibility(FrameworkElement container)
        {
            if (ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
                return ViewportRelation.InView;

            if (TabStrip != null)
            {
                double itemTop = 0;
                try
                {
                    itemTop = container.TransformToVisual(TabStrip).Transform(new Point()).Y;
                }
                catch (ArgumentException)
                {
                }

                double itemBottom = itemTop + container.ActualHeight;

                if (itemTop - ScrollViewer.VerticalOffset < 0)
                    return ViewportRelation.BeforeViewport;

                if ((itemBottom - ScrollViewer.VerticalOffset) > ScrollViewer.ViewportHeight)
                    return ViewportRelation.AfterViewport;
            }

            return ViewportRelation.InView;
        }

        #endregion
    }
}
