/*
 * Draws and drives a list box for a PDF choice field. The page renders the options, while this
 * control overlays a focus outline around the current option plus two template scroll bars kept in
 * step with the page's list-box offset. Mouse clicks, arrow keys, Enter/Space and the wheel move
 * through the options, and selection goes through OnCurrentOptionClick, which handles Ctrl toggles
 * and Shift ranges for multi-select fields. While the view is read-only, a click is only recorded;
 * it is replayed once the view becomes editable, unless keyboard focus leaves first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PDF;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    /// <summary>
    /// Represents the drawing of a list box widget
    /// </summary>
    public class ListWidget : WidgetView
    {
        /// <summary>
        /// Taken from the template in OnApplyTemplate. Their Value mirrors the page's list-box
        /// content offset.
        /// </summary>
        private ScrollBar HorizontalScrollBar { get; set; }
        private ScrollBar VerticalScrollBar { get; set; }
        /// <summary>
        /// Index of the option that gets the focus outline. Arrow keys and clicks change it; the
        /// wheel does not.
        /// </summary>
        protected int mCurrentItem = 0;
        /// <summary>
        /// Anchor for Shift range selection. −1 means there is no anchor, so Shift acts like a
        /// plain click.
        /// </summary>
        protected int mSelectionStart = -1;
        /// <summary>
        /// Records a click made while read-only, together with its modifiers, so
        /// OnIsReadOnlyChanged can replay it.
        /// </summary>
        private bool mClicked = false;
        private ModifierKeys mModifiers;
        /// <summary>
        /// Constructor
        /// </summary>
        public ListWidget()
        {
            this.DefaultStyleKey = typeof(ListWidget);
            this.Cursor = Cursors.Annotation;
        }
        /// <summary>
        /// Both template parts are looked up here. Their Scroll handlers push the bar values back
        /// to the page.
        /// </summary>
        public override void OnApplyTemplate()
        {
            VerticalScrollBar = GetTemplateChild("VerticalScrollBar") as ScrollBar;
            VerticalScrollBar.Scroll += new ScrollEventHandler(OnScrollVertical);
            HorizontalScrollBar = GetTemplateChild("HorizontalScrollBar") as ScrollBar;
            HorizontalScrollBar.Scroll += new ScrollEventHandler(OnScrollHorizontal);
            base.OnApplyTemplate();
        }

        protected ChoiceFormField Field
        {
            get
            {
                // Null when the widget's field is not a choice field.
                return Widget.Field as ChoiceFormField;
            }
        }
        private void OnScrollVertical(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // Keeps the current horizontal offset, scrolls the page's list box vertically to the
            // bar's value, then redraws.
            double xOff, yOff;
            Page.ListBoxContentOffset(Widget, out xOff, out yOff);
            Page.ListBoxScrollTo(Widget, xOff, VerticalScrollBar.Value);
            InvalidateContent();
        }
        /// <summary>
        /// Horizontal counterpart of the handler above; it keeps the vertical offset.
        /// </summary>
        private void OnScrollHorizontal(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            double xOff, yOff;
            Page.ListBoxContentOffset(Widget, out xOff, out yOff);
            Page.ListBoxScrollTo(Widget, HorizontalScrollBar.Value, yOff);
            InvalidateContent();
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The outline is drawn only while editing and when mCurrentItem indexes an existing
            // option.
            if (IsEditing && Widget.OptionsCount > mCurrentItem)
            {
                // The option box is a quadrilateral in user space. Each corner is mapped to device
                // space and then into this control's coordinates.
                PDF.Quadrilateral q = Widget.OptionBox(mCurrentItem);
                PathFigure geom = new PathFigure();
                geom.StartPoint = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(q.Point1), this);
                Point pt = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(q.Point2), this);
                geom.Segments.Add(new LineSegment(pt, true));
                pt = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(q.Point3), this);
                geom.Segments.Add(new LineSegment(pt, true));
                pt = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(q.Point4), this);
                geom.Segments.Add(new LineSegment(pt, true));
                geom.Segments.Add(new LineSegment(geom.StartPoint, true));
                PathFigureCollection geos = new PathFigureCollection();
                geos.Add(geom);
                // Clipped to the control's own size, so an option partly scrolled out of view
                // draws nothing outside the control.
                drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));
                Pen pen = new Pen(Brushes.DarkBlue, 1);
                drawingContext.DrawGeometry(null, pen, new PathGeometry(geos));
                drawingContext.Pop();
            }
        }
        private void ScrollToMakeCurrentOptionVisible()
        {
            ScrollToMakeOptionVisible(mCurrentItem);
        }
        private void ScrollToMakeOptionVisible(int option)
        {
            // The page scrolls first; the bars are then set from its resulting offset.
            Widget.ScrollToMakeOptionVisible(option);
            double x, y;
            Page.ListBoxContentOffset(Widget, out x, out y);
            VerticalScrollBar.Value = y;
            HorizontalScrollBar.Value = x;
            InvalidateContent();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Space:
                    {
                        if (IsReadOnly)
                            return;
                        // Skips Alt without Control (Alt alone or with Shift), and skips indexes
                        // out of range. Ctrl+Alt still acts.
                        if ((((Keyboard.Modifiers) & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt) && (0 <= mCurrentItem) && (Widget.OptionsCount > mCurrentItem))
                        {
                            OnCurrentOptionClick(Keyboard.Modifiers);
                        }
                        break;
                    }
                case Key.Down:
                    {
                        e.Handled = true;
                        // At the last option the key is consumed, but base.OnKeyDown is skipped.
                        if ((mCurrentItem + 1) >= Widget.OptionsCount)
                            return;
                        ++mCurrentItem;
                        ScrollToMakeCurrentOptionVisible();
                        // A single-select list selects as the focus moves. A multi-select list
                        // does so only with Shift, extending from the anchor; otherwise only the
                        // outline moves.
                        if (!Field.IsMultiSelect || ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
                            OnCurrentOptionClick(Keyboard.Modifiers);
                        break;
                    }
                case Key.Up:
                    {
                        e.Handled = true;
                        if (0 == mCurrentItem)
                            return;
                        --mCurrentItem;
                        ScrollToMakeCurrentOptionVisible();
                        if (!Field.IsMultiSelect || ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
                            OnCurrentOptionClick(Keyboard.Modifiers);
                        break;
                    }
                default: { break; }
            }
            base.OnKeyDown(e);
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            // The click position is mapped to user space for hit-testing. A negative option means
            // nothing was hit, and the event goes to the base class.
            var pt = PagePresentationView.UserPoint(e.GetPosition(PagePresentationView));
            int option = Widget.GetOption(pt);
            if (0 <= option)
            {
                if (mCurrentItem != option)
                {
                    mCurrentItem = option;
                    InvalidateVisual();
                }
                OnCurrentOptionClick(Keyboard.Modifiers);
                e.Handled = true;
            }
            else
            {
                base.OnMouseDown(e);
            }
        }
        protected void OnCurrentOptionClick(ModifierKeys modifiers)
        {
            // While read-only nothing is selected. The click is kept for OnIsReadOnlyChanged.
            if (IsReadOnly)
            {
                mModifiers = modifiers;
                mClicked = true;
                return;
            }

            if (Field.IsMultiSelect)
            {
                // Ctrl toggles the current option and makes it the new anchor.
                if ((modifiers & ModifierKeys.Control) != 0)
                {
                    mSelectionStart = mCurrentItem;
                    if (Widget.IsOptionSelected(mCurrentItem))
                        Widget.DeselectOption(mCurrentItem);
                    else
                        Widget.SelectOption(mCurrentItem);
                }
                else if (((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) && (0 <= mSelectionStart))
                {
                    // Shift selects the inclusive range between anchor and current, and clears
                    // everything else. With anchor 2 and current 5, options 0–1 are cleared, 2–5
                    // selected, and 6 onward cleared.
                    int start = Math.Min(mSelectionStart, mCurrentItem);
                    int end = Math.Max(mSelectionStart, mCurrentItem);
                    for (int i = 0; i < start; ++i)
                        Widget.DeselectOption(i);
                    for (int i = start; i <= end; ++i)
                        Widget.SelectOption(i);
                    for (int i = end + 1; i < Widget.OptionsCount; ++i)
                        Widget.DeselectOption(i);
                }
                else
                {
                    // A plain click clears every option, selects the current one and makes it the
                    // anchor.
                    mSelectionStart = mCurrentItem;
                    for (int i = 0; i < Widget.OptionsCount; ++i)
                        Widget.DeselectOption(i);
                    Widget.SelectOption(mCurrentItem);
                }
            }
            else
            {
                Widget.SelectOption(mCurrentItem);
            }
            InvalidateContent();

        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            UpdateScrollBars();
            // A bar is shown only if its content overflows (Maximum > 0). The vertical bar is used
            // when the content rotation is a multiple of 180, the horizontal bar otherwise.
            if (VerticalScrollBar.Maximum > 0 && Page.WidgetContentRotation(Widget)%180 == 0)
                VerticalScrollBar.Visibility = Visibility.Visible;
            if (HorizontalScrollBar.Maximum > 0 && Page.WidgetContentRotation(Widget) % 180 != 0)
                HorizontalScrollBar.Visibility = Visibility.Visible;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            VerticalScrollBar.Visibility = Visibility.Collapsed;
            HorizontalScrollBar.Visibility = Visibility.Collapsed;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            arrangeSize = base.ArrangeOverride(arrangeSize);
            // Bars are placed just outside the right and bottom edges and sized to match those
            // edges.
            Canvas.SetTop(VerticalScrollBar, 0);
            Canvas.SetLeft(VerticalScrollBar, arrangeSize.Width);
            VerticalScrollBar.Height = arrangeSize.Height;

            Canvas.SetTop(HorizontalScrollBar, arrangeSize.Height);
            Canvas.SetLeft(HorizontalScrollBar, 0);
            HorizontalScrollBar.Width = arrangeSize.Width;
            InvalidateVisual();
            return arrangeSize;
        }
        private void UpdateScrollBars()
        {
            double width, height;
            Page.ListBoxSize(Widget, out width, out height);
            VerticalScrollBar.ViewportSize = height;
            HorizontalScrollBar.ViewportSize = width;
            double x, y;
            Page.ListBoxContentSize(Widget, out x, out y);
            if (Widget.OptionsCount > 0)
            {
                // SmallChange is one option's share of the content size, and LargeChange is the
                // view size minus one option. Content height 200 over 10 options gives 20; a box
                // height of 60 then gives LargeChange 40. This is skipped when there are no
                // options, which avoids dividing by zero.
                VerticalScrollBar.SmallChange = y / Widget.OptionsCount;
                if (height > VerticalScrollBar.SmallChange)
                    VerticalScrollBar.LargeChange = height - VerticalScrollBar.SmallChange;
                HorizontalScrollBar.SmallChange = x / Widget.OptionsCount;
                if (width > HorizontalScrollBar.SmallChange)
                    HorizontalScrollBar.LargeChange = width - HorizontalScrollBar.SmallChange;
            }

            double s;
            // Maximum is the content size minus the view size, floored at 0: 200 − 60 = 140.
            // Content that fits gives 0, which keeps the bar hidden on focus.
            s = y;
            if (s > VerticalScrollBar.ViewportSize)
                s -= VerticalScrollBar.ViewportSize;
            else
                s = 0;
            VerticalScrollBar.Maximum = s;

            s = x;
            if (s > HorizontalScrollBar.ViewportSize)
                s -= HorizontalScrollBar.ViewportSize;
            else
                s = 0;
            HorizontalScrollBar.Maximum = s;
            double xOff, yOff;
            // Values are synced last, after Maximum has been set.
            Page.ListBoxContentOffset(Widget, out xOff, out yOff);
            VerticalScrollBar.Value = yOff;
            HorizontalScrollBar.Value = xOff;
        }
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            // Cancelling stops a touch manipulation from starting on this control.
            e.Cancel();
            e.Handled = true;
        }
        internal override void OnIsReadOnlyChanged()
        {
            base.OnIsReadOnlyChanged();
            // Replays a click recorded while read-only once editing is allowed. Any exception from
            // the replay is caught and dropped.
            if (!IsReadOnly && mClicked)
            {
                mClicked = false;
                try
                {
                    OnCurrentOptionClick(mModifiers);
                }
                catch (Exception)
                {
                }
            }
        }
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Losing keyboard focus discards a pending read-only click, so it is never replayed.
            if (!IsKeyboardFocusWithin)
            {
                mClicked = false;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Without focus, the wheel is left to the base class. With focus, it is always
            // consumed, even when there are no options.
            if (!ContainsFocus)
            {
                base.OnMouseWheel(e);
                return;
            }

            e.Handled = true;

            if (Widget.OptionsCount == 0)
                return;

            // Integer division gives whole notches. A delta smaller than 120 in size yields 0 and
            // scrolls nothing.
            int delta = e.Delta / 120;

            if (delta < 0)
            {
                // Wheel down targets BottomOption plus the notch count, capped at the last option.
                // With BottomOption 7 and delta −240, delta becomes −2 and the target is option 9,
                // capped at OptionsCount − 1.
                int option = Math.Min(Widget.BottomOption - delta, Widget.OptionsCount - 1);
                try
                {
                    ScrollToMakeOptionVisible(option);
                }
                catch (Exception)
                {
                }
            }
            else if (delta > 0)
            {
                // Wheel up targets TopOption minus the notch count, floored at 0.
                int option = Math.Max(Widget.TopOption - delta, 0);
                try
                {
                    ScrollToMakeOptionVisible(option);
                }
                catch (Exception)
                {
                }
            }

        }
    }
}
