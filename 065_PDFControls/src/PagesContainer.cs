/*
 * Lays out the pages supplied by an IPagesProvider in one or two columns, optionally with page 0
 * alone in the first row, and scrolls and zooms them as the IScrollInfo of an owning ScrollViewer.
 * UpdateContentSize walks the rows to fill mRowOffsets and mContentSize, and all row and page
 * geometry (RowOffset, RowHeight, GetPageOffset, GetPageRect) reads from those. It therefore has
 * to run again whenever the page count, page sizes, scale, column count, cover page, scroll mode
 * or render size change. Every scroll passes through ScrollTo, which clamps mContentOffset to the
 * extent, invalidates arrange and recomputes CurrentPage; ArrangeOverride then creates views for
 * pages near the viewport and releases distant ones to the provider. Mouse, stylus, touch and
 * keyboard input goes to the DragHandler, to link clicks and text selection through the provider,
 * or to scrolling and scaling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PDF.Controls.Events;

namespace PDF.Controls
{
    using Action = System.Action;
    using Array = System.Array;
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    public class PagesContainer : Panel, IScrollInfo
    {
        /// <summary>
        /// Raised by ScrollTo and GoTo when CurrentPage changes; ContentScaleChanged is raised from
        /// OnContentScale and ContentSizeChanged from UpdateContentSize.
        /// </summary>
        public event EventHandler CurrentPageChanged;
        public event EventHandler ContentScaleChanged;
        public event EventHandler ContentSizeChanged;
        /// <summary>
        /// When true, page 0 sits alone in row 0 and the remaining pages fill rows of Columns
        /// pages, so with two columns pages 1 and 2 share row 1.
        /// </summary>
        private bool mHasCoverPage;
        /// <summary>
        /// Requested column count, 1 or 2; the Columns getter can report 1 instead for very short
        /// documents.
        /// </summary>
        private int mColumns = 1;
        /// <summary>
        /// Gap in pixels between rows and between the two pages of a row; it is not multiplied by
        /// ContentScale.
        /// </summary>
        private double mPageSeparatorWidth = 4;
        /// <summary>
        /// Total size of all rows at the current scale, filled by UpdateContentSize and reported as
        /// ExtentWidth and ExtentHeight.
        /// </summary>
        private Size mContentSize;
        private double mScaleFactor = 1;
        private double mMinScaleFactor = 0.1;
        private double mMaxScaleFactor = 10;
        /// <summary>
        /// Content coordinate shown at the viewport's top-left; ScrollTo keeps it within zero and
        /// extent minus viewport.
        /// </summary>
        private Point mContentOffset;
        /// <summary>
        /// Offset reported to the scroll bars through HorizontalOffset and VerticalOffset.
        /// SyncThumbOffset copies mContentOffset into it, but SetVerticalOffset can leave it at the
        /// dragged thumb position while the content snaps to a row.
        /// </summary>
        private Point mThumbOffset;
        /// <summary>
        /// Pixels per line step; page steps subtract it from the viewport size, so 20 pixels of the
        /// previous screen stay visible.
        /// </summary>
        private double mScrollStep = 20;
        /// <summary>
        /// Realized page views keyed by page number, mirrored in Children; ArrangeOverride adds and
        /// removes entries as pages enter or leave the area around the viewport.
        /// </summary>
        private Dictionary<int, UIElement> mPageViews = new Dictionary<int, UIElement>();
        private IPagesProvider mPagesProvider;
        /// <summary>
        /// Top of each row in content coordinates, indexed by row. The array is sized to the page
        /// count, which is never less than Rows, so only the first Rows entries are meaningful.
        /// </summary>
        protected double[] mRowOffsets;
        private PageScrollMode mPageScrollMode;
        /// <summary>
        /// Link under the mouse at left-button down; OnLostMouseCapture raises the click only if
        /// the release is over the same link.
        /// </summary>
        private string mPressedUri;
        /// <summary>
        /// True while a single-click mouse selection is being extended with the mouse captured.
        /// </summary>
        private bool mSelecting;
        private IDragHandler mDragHandler;
        /// <summary>
        /// True while a deferred UpdateContentSize is queued; repeated InvalidateContentSize calls
        /// collapse into one update, and GoTo re-queues itself until the update has run.
        /// </summary>
        private bool mUpdatingContentSize = false;
        /// <summary>
        /// Pinch-zoom smoothing state: the product of held-back scale deltas, the last applied
        /// scale direction (above 1 zooms in, below 1 zooms out), and how many more deltas to hold
        /// back after a reversal.
        /// </summary>
        private double AcumulatedScaleDelta = 1;
        private double ScaleDeltaDirection = 1;
        private int ScaleDeltaSwitchCounter = 0;
        /// <summary>
        /// Id of the touch manipulator that drives the current drag, and its last position in
        /// container coordinates, which is reused as the DragStop point.
        /// </summary>
        private int mManipulatorId;
        private Point mLastManipulationDragPoint;
        /// <summary>
        /// Element that started the current manipulation; later touches are captured to it while
        /// its manipulation is active.
        /// </summary>
        private UIElement mManipulationSource;
        /// <summary>
        /// Set from OnMouseMove when the mouse event was promoted from a stylus; while set,
        /// OnQueryCursor leaves the cursor alone.
        /// </summary>
        private bool mIgnoreQueryCursor = false;

        /// <summary>
        /// Enables both scroll directions and registers Loaded and Unloaded so the text-handle
        /// handlers are attached only while the panel is in the tree.
        /// </summary>
        public PagesContainer()
        {
            this.CanVerticallyScroll = true;
            this.CanHorizontallyScroll = true;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }
        public IPagesProvider PagesProvider
        {
            get
            {
                return mPagesProvider;
            }
            // Detaches from the old provider and hands each realized view back to it before
            // switching, so no view from the old provider stays tracked. The new provider gets a
            // row-offset array sized to its page count.
            set
            {
                if (mPagesProvider != null)
                {
                    mPagesProvider.PageSizeChanged -= OnPageSizeChanged;
                    mPagesProvider.PagesCountChanged -= OnPagesCountChanged;
                    foreach (UIElement pv in mPageViews.Values)
                    {
                        mPagesProvider.ReleasePageView(pv);
                        Children.Remove(pv);
                    }
                    mPageViews.Clear();
                }
                mPagesProvider = value;
                if (mPagesProvider != null)
                {
                    mPagesProvider.PageSizeChanged += OnPageSizeChanged;
                    mPagesProvider.PagesCountChanged += OnPagesCountChanged;
                    mRowOffsets = new double[mPagesProvider.PagesCount];
                }
                // Clears every child left in the panel; ArrangeOverride creates fresh views from
                // the new provider on the next pass.
                Children.RemoveRange(0, Children.Count);
                UpdateContentSize();
                InvalidateArrange();
            }
        }
        public int CurrentPage
        {
            get;
            private set;
        }
        public IDragHandler DragHandler
        {
            get
            {
                return mDragHandler;
            }
            // Assigning the current handler again is ignored; otherwise the old handler gets
            // OnDettach before the new one gets OnAttach.
            set
            {
                if (value == DragHandler)
                {
                    return;
                }
                DragHandler?.OnDettach(this);
                mDragHandler = value;
                DragHandler?.OnAttach(this);
            }
        }
        /// <summary>
        /// Defers recalculation to the dispatcher, so a burst of page-size notifications leads to a
        /// single UpdateContentSize.
        /// </summary>
        public void InvalidateContentSize()
        {
            if (mUpdatingContentSize)
            {
                return;
            }
            mUpdatingContentSize = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The flag is cleared before updating so that the GoTo below runs at once instead
                // of queueing itself again.
                mUpdatingContentSize = false;
                UpdateContentSize();
                this.InvalidateArrange();
                // If the page at the viewport centre is in the last row (row + 1 >= Rows), GoTo
                // re-aligns the viewport on that page after the size change; other positions are
                // only re-arranged.
                int page = this.CalcCurrentPage();
                if (this.GetRowByPage(page) + 1 >= this.Rows)
                {
                    this.GoTo(page);
                }

            }), null);
        }
        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            InvalidateContentSize();
        }

        /// <summary>
        /// Every realized view is released because its page number may now refer to different
        /// content. Array.Resize keeps the old entries, and the deferred UpdateContentSize
        /// overwrites them.
        /// </summary>
        private void OnPagesCountChanged(object sender, EventArgs args)
        {
            foreach (UIElement pv in mPageViews.Values)
            {
                mPagesProvider.ReleasePageView(pv);
                Children.Remove(pv);
            }
            mPageViews.Clear();
            Array.Resize(ref mRowOffsets, this.PagesProvider.PagesCount);
            InvalidateContentSize();
        }

        public double PageSeparatorWidth
        {
            get
            {
                return mPageSeparatorWidth;
            }
        }

        public bool HasCoverPage
        {
            get
            {
                return mHasCoverPage;
            }
            // Changing the cover layout moves pages between rows, so the content is re-laid out
            // and scrolled back to the current page.
            set
            {
                if (mHasCoverPage == value)
                {
                    return;
                }
                mHasCoverPage = value;
                UpdateContentSize();
                InvalidateArrange();
                GoTo(CurrentPage);
            }
        }

        public int Columns
        {
            // Effective column count. A single page always uses one column, and so does a two-page
            // document with a cover page; there page 1 is centred alone in row 1 instead of being
            // placed as a left column.
            get
            {
                if (PagesProvider != null)
                {
                    if (PagesProvider.PagesCount == 1)
                    {
                        return 1;
                    }
                    else if ((HasCoverPage) && (PagesProvider.PagesCount == 2))
                    {
                        return 1;
                    }
                }
                return mColumns;
            }
            set
            {
                // Only 1 and 2 are accepted; GetPageOffset knows only a left and a right column.
                if ((value < 1) || (value > 2))
                {
                    throw new IndexOutOfRangeException("Columns must be in range [1;2]");
                }
                if (mColumns == value)
                {
                    return;
                }
                mColumns = value;
                UpdateContentSize();
                InvalidateArrange();
                GoTo(CurrentPage);
            }
        }

        /// <summary>
        /// Row count from page count and layout. Example: 5 pages, cover page, 2 columns: rows = 1
        /// for the cover, then (4 + 1) / 2 = 2, giving 3 rows; without a cover, (5 + 1) / 2 = 3
        /// rows. Zero pages give 0 rows and one page gives 1 row.
        /// </summary>
        internal int Rows
        {
            get
            {
                if (mPagesProvider == null)
                {
                    return (0);
                }
                else if (mPagesProvider.PagesCount <= 1)
                {
                    return mPagesProvider.PagesCount;
                }
                int n = mPagesProvider.PagesCount;
                int rows = 0;
                if (HasCoverPage)
                {
                    rows++;
                    n--;
                }
                rows = rows + (n + Columns - 1) / Columns;
                return rows;
            }
        }

        public double ContentScale
        {
            get
            {
                return (mScaleFactor);
            }
            // Setting the scale directly zooms around the viewport centre.
            set
            {
                if (ContentScale == value)
                {
                    return;
                }
                SetContentScale(value, (ActualWidth / 2), (ActualHeight / 2));
            }
        }

        public double MinContentScale
        {
            get
            {
                return (mMinScaleFactor);
            }
            // Only positivity is checked; the current scale is not re-clamped until the next
            // SetContentScale.
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                mMinScaleFactor = value;
            }
        }

        public double MaxContentScale
        {
            get
            {
                return (mMaxScaleFactor);
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                mMaxScaleFactor = value;
            }
        }

        internal PageScrollMode PageScrollMode
        {
            get
            {
                return (mPageScrollMode);
            }
            // In any mode other than Disabled, UpdateContentSize stretches short rows to the
            // viewport height so each row fills at least one screen; GoTo then re-aligns on the
            // current page.
            set
            {
                if (mPageScrollMode == value)
                {
                    return;
                }
                mPageScrollMode = value;
                UpdateContentSize();
                if ((PagesProvider != null) && (PagesProvider.PagesCount > 0))
                {
                    GoTo(CurrentPage);
                }
            }
        }

        /// <summary>
        /// Returns the page under the viewport centre. When the centre falls in a gap or margin, it
        /// uses the first page of the row from CalcCurrentRow instead. Example: cover page, 2
        /// columns, row 2 gives 1 + 1 * 2 = page 3, clamped to the last page.
        /// </summary>
        public int CalcCurrentPage()
        {
            if ((mPagesProvider == null) || (mPagesProvider.PagesCount == 0))
            {
                return (0);
            }
            int page;
            if (GetPageByPoint(new Point(ViewportWidth / 2, ViewportHeight / 2), out page))
            {
                return (page);
            }
            int rp = 0;
            int row = CalcCurrentRow();
            if (HasCoverPage)
            {
                if (row == 0)
                {
                    return (0);
                }
                rp++;
                row--;
            }
            rp += row * Columns;
            if (rp >= mPagesProvider.PagesCount)
            {
                rp = mPagesProvider.PagesCount - 1;
            }
            return (rp);
        }

        /// <summary>
        /// Nullable form of the lookup below, used by SetContentScale to fall back with ??.
        /// </summary>
        internal int? GetRowByOffset(double offset)
        {
            int row;
            if (GetRowByOffset(offset, out row))
            {
                return (row);
            }
            return (null);
        }

        /// <summary>
        /// Binary search for the row containing a content y. A row spans from its own offset up to
        /// the next row's offset, so the separator gap below a row counts as part of that row.
        /// Offsets outside 0 to content height give false and row -1. Example: offsets [0, 804,
        /// 1608] with y 900: the middle probe is row 1, 900 &gt;= 804 and 900 &lt; 1608, so the
        /// result is row 1.
        /// </summary>
        internal bool GetRowByOffset(double offset, out int row)
        {
            row = -1;
            if (mRowOffsets == null)
            {
                return (false);
            }
            if ((offset < 0) || (offset > mContentSize.Height))
            {
                return (false);
            }
            row = 0;
            int min = 0;
            int max = Rows;
            while (min < max)
            {
                row = min + (max - min) / 2;
                if (offset < mRowOffsets[row])
                {
                    max = row;
                    continue;
                }
                // The last row has no successor, so any offset at or past its top belongs to it.
                if (row + 1 == Rows)
                {
                    return (true);
                }
                if (offset < mRowOffsets[row + 1])
                {
                    return (true);
                }
                min = row + 1;
            }
            return (false);
        }

        /// <summary>
        /// Maps a viewport point to a page. The y becomes a content coordinate by adding the scroll
        /// offset, or by subtracting the centring margin when the content is shorter than the
        /// viewport. The candidate pages of the matching row are then tested against GetPageRect,
        /// which is also in viewport coordinates.
        /// </summary>
        internal bool GetPageByPoint(Point point, out int pageNumber)
        {
            double y = mContentOffset.Y;
            if (ViewportHeight > ExtentHeight)
            {
                y = -(ViewportHeight - ExtentHeight) / 2;
            }
            pageNumber = -1;
            int row;
            if (!GetRowByOffset(point.Y + y, out row))
            {
                return (false);
            }
            // First and end-exclusive page of the row. Example with 2 columns and a cover: row 0
            // tests page 0 only, and row 2 gives 4 - 1 = 3, testing pages 3 and 4; without a
            // cover, row 2 tests pages 4 and 5.
            pageNumber = row * Columns;
            int pagesCountInRow = pageNumber + Columns;
            if (HasCoverPage)
            {
                if (row == 0)
                {
                    pagesCountInRow = pageNumber + 1;
                }
                else
                {
                    pageNumber = pageNumber - (Columns - 1);
                    pagesCountInRow = Columns + pageNumber;
                }
            }
            // Trims the last row, which may hold fewer pages than Columns.
            if (pagesCountInRow > PagesProvider.PagesCount)
            {
                pagesCountInRow = PagesProvider.PagesCount;
            }
            while (pageNumber < pagesCountInRow)
            {
                if (GetPageRect(pageNumber).Contains(point))
                {
                    return (true);
                }
                pageNumber++;
            }
            return (false);
        }

        /// <summary>
        /// Walks rows from the top and stops at the first one whose bottom reaches the viewport
        /// centre or whose top is at or below the viewport top. If none qualifies it returns Rows,
        /// which CalcCurrentPage clamps to the last page.
        /// </summary>
        public int CalcCurrentRow()
        {
            if (mRowOffsets == null)
            {
                return (0);
            }
            int row = 0;
            while (row < Rows)
            {
                if ((RowOffset(row) + RowHeight(row)) >= (mContentOffset.Y + (ViewportHeight / 2)) ||
                        (RowOffset(row) >= mContentOffset.Y))
                {
                    break;
                }
                row++;
            }
            return (row);
        }

        /// <summary>
        /// Largest unscaled page height and width seen by the last UpdateContentSize.
        /// </summary>
        public double MaxPageHeight
        {
            get;
            private set;
        }

        public double MaxPageWidth
        {
            get;
            private set;
        }

        public bool CanVerticallyScroll { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        /// <summary>
        /// The extent is the scaled content size and the viewport is the panel's own actual size.
        /// </summary>
        public double ExtentWidth
        {
            get
            {
                return (mContentSize.Width);
            }
        }

        public double ExtentHeight
        {
            get
            {
                return (mContentSize.Height);
            }
        }

        public double ViewportWidth
        {
            get
            {
                return (ActualWidth);
            }
        }

        public double ViewportHeight
        {
            get
            {
                return (ActualHeight);
            }
        }

        /// <summary>
        /// The scroll bars read the thumb offset, which can differ from the content offset after a
        /// snapping SetVerticalOffset.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return (mThumbOffset.X);
            }
        }

        public double VerticalOffset
        {
            get
            {
                return (mThumbOffset.Y);
            }
        }

        public ScrollViewer ScrollOwner { get; set; }
        /// <summary>
        /// Realizes views only for pages whose rectangle meets the panel bounds inflated by one
        /// full size on every side. Example: an 800 by 600 panel keeps pages inside (-800, -600,
        /// 2400, 1800), so pages within one screen in any direction are ready before they scroll
        /// in.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (PagesProvider != null)
            {
                Rect renderRect = new Rect(finalSize);
                renderRect.Inflate(renderRect.Size);

                // Every page is visited on each arrange pass, so arrange cost grows with page
                // count even though only nearby views exist.
                for (int pageNumber = 0; pageNumber < PagesProvider.PagesCount; pageNumber++)
                {
                    Rect rect = GetPageRect(pageNumber);
                    UIElement child = GetPageView(pageNumber);
                    if (rect.IntersectsWith(renderRect))
                    {
                        if (child == null)
                        {
                            child = PagesProvider.CreatePageView(pageNumber);
                            mPageViews.Add(pageNumber, child);
                            Children.Add(child);
                        }
                        child.Arrange(rect);
                    }
                    else
                    {
                        if (child != null)
                        {
                            // A far view that holds logical focus is kept and arranged off-screen,
                            // so focus is not lost by releasing it.
                            if (!Controls.FocusUtils.IsLogicalFocusWithin(child))
                            {
                                mPagesProvider.ReleasePageView(child);
                                Children.Remove(child);
                                mPageViews.Remove(pageNumber);
                            }
                            else
                            {
                                child.Arrange(rect);
                            }
                        }
                    }
                }

                // After placement the provider learns the new viewport, and the text selection
                // handles are moved to follow the pages.
                this.PagesProvider.OnViewportChanged(this);
                TextSelectionManager.UpdateHandles(this);
            }

            finalSize = base.ArrangeOverride(finalSize);
            return (finalSize);
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            return (base.MeasureOverride(availableSize));
        }
        /// <summary>
        /// After a resize the content is re-laid out, and in paging modes the current row is
        /// realigned. A row that fits is put at the viewport top; a taller row is scrolled just
        /// enough that the viewport stays inside it, either at its top or with the bottoms aligned.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateContentSize();
            this.InvalidateArrange();
            if (this.PageScrollMode != PageScrollMode.Disabled)
            {
                int row = GetRowByPage(CurrentPage);
                double y = RowOffset(row);
                if (RowHeight(row) <= sizeInfo.NewSize.Height)
                {
                    ScrollTo(mContentOffset.X, y); //keep the current row in the top
                }
                else
                {
                    if (y > mContentOffset.Y)
                    {
                        ScrollTo(mContentOffset.X, y);
                    }
                    else if ((mContentOffset.Y + ViewportHeight) > (y + RowHeight(row)))
                    {
                        ScrollTo(mContentOffset.X, y + RowHeight(row) - ViewportHeight);
                    }
                }
            }
        }

        /// <summary>
        /// Painting a transparent rectangle over the whole render area makes gaps and margins
        /// hit-testable, so mouse, stylus and wheel input arrive there too.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        /// <summary>
        /// A stylus tap raises a link click, or else starts finger selection with click count 1.
        /// Press-and-hold selects with click count 2. Both gestures do nothing while a drag is in
        /// progress, but they are always marked handled.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            switch (e.SystemGesture)
            {
                case SystemGesture.Tap:
                    if ((mDragHandler == null) || (!mDragHandler.IsDragging))
                    {
                        if (this.PagesProvider != null)
                        {
                            this.Focus();
                            string uri = this.PagesProvider.GetLinkUri(this, e.GetPosition(this));
                            if (uri != null)
                            {
                                RoutedEvents.RaiseLinkClick(this, uri);
                            }
                            else
                            {
                                this.PagesProvider.SelectText(this, TextSelectionMode.Finger, e.GetPosition(this), 1);
                            }
                        }
                    }
                    e.Handled = true;
                    break;
                case SystemGesture.HoldEnter:
                    if ((mDragHandler == null) || (!mDragHandler.IsDragging))
                    {
                        if (this.PagesProvider != null)
                        {
                            this.PagesProvider.SelectText(this, TextSelectionMode.Finger, e.GetPosition(this), 2);
                        }
                        this.Focus();
                    }
                    e.Handled = true;
                    break;
            }
            base.OnStylusSystemGesture(e);
        }

        /// <summary>
        /// While the previous manipulation is still active, each new touch is captured to its
        /// source element and marked handled, so it is routed to that element instead of starting
        /// separately.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);
            if ((mManipulationSource != null) && (Manipulation.IsManipulationActive(mManipulationSource)))
            {
                mManipulationSource.CaptureTouch(e.TouchDevice);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any earlier manipulation still running is completed before the new source is recorded.
        /// Positions are reported relative to this panel, and a single finger is enough to pan.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            if ((mManipulationSource != null) && (Manipulation.IsManipulationActive(mManipulationSource)))
            {
                Manipulation.CompleteManipulation(mManipulationSource);
            }
            mManipulationSource = e.OriginalSource as UIElement;
            e.Mode = ManipulationModes.Scale | ManipulationModes.TranslateX | ManipulationModes.TranslateY;
            e.IsSingleTouchEnabled = true;
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        /// <summary>
        /// Resets the zoom smoothing state. Manipulators are tried in turn until one starts a drag;
        /// if another manipulator follows that one, the drag is stopped again. A touch drag
        /// therefore survives only when its finger is the last one listed.
        /// </summary>
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            ScaleDeltaDirection = 1;
            AcumulatedScaleDelta = 1;
            ScaleDeltaSwitchCounter = 0;
            IEnumerator<System.Windows.Input.IManipulator> manipulators = e.Manipulators.GetEnumerator();
            bool cancelDraging = false;
            while (manipulators.MoveNext())
            {
                if (cancelDraging)
                {
                    DragHandler.DragStop(this.TranslatePoint(mLastManipulationDragPoint, DragHandler.Page));
                    break;
                }
                mManipulatorId = manipulators.Current.Id;
                mLastManipulationDragPoint = manipulators.Current.GetPosition(this);
                cancelDraging = StartDrag(mLastManipulationDragPoint);
            }
            e.Handled = true;
            base.OnManipulationStarted(e);
        }

        /// <summary>
        /// Inertial deltas coming from a source other than the current one are completed at once.
        /// During a drag, inertia is also completed, and only the manipulator recorded at start
        /// moves the drag; base handling is skipped.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e.IsInertial)
            {
                if (e.OriginalSource != mManipulationSource)
                {
                    e.Complete();
                    return;
                }
            }
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                if (e.IsInertial)
                {
                    e.Complete();
                }
                else
                {
                    IEnumerator<IManipulator> manipulators = e.Manipulators.GetEnumerator();
                    while (manipulators.MoveNext())
                    {
                        if (mManipulatorId == manipulators.Current.Id)
                        {
                            mLastManipulationDragPoint = manipulators.Current.GetPosition(this);
                            DragHandler.Drag(this.TranslatePoint(mLastManipulationDragPoint, DragHandler.Page));
                            break;
                        }
                    }
                }
                e.Handled = true;
                return;
            }
            else
            {
                // Translation is negated so the content follows the finger.
                if ((e.DeltaManipulation.Translation.X != 0) || (e.DeltaManipulation.Translation.Y != 0))
                {
                    ScrollWith(-e.DeltaManipulation.Translation.X, -e.DeltaManipulation.Translation.Y);
                    e.Handled = true;
                }
                // A reversal of pinch direction is held back. The reversing delta sets the counter
                // to 5, the next five deltas are only multiplied into AcumulatedScaleDelta, and
                // the seventh applies the product of all seven. Another reversal during the wait
                // restarts the count. Example: 1.02 applies at once; a following 0.99 starts the
                // wait.
                if (e.DeltaManipulation.Scale.X != 1)
                {
                    double direction = e.DeltaManipulation.Scale.X;
                    if ((ScaleDeltaDirection < 1 && direction > 1) || (ScaleDeltaDirection > 1 && direction < 1))
                    {
                        ScaleDeltaDirection = direction;
                        ScaleDeltaSwitchCounter = 5;
                        AcumulatedScaleDelta *= direction;
                    }
                    else if (ScaleDeltaSwitchCounter <= 0)
                    {
                        double x = e.ManipulationOrigin.X;
                        double y = e.ManipulationOrigin.Y;
                        // The manipulation origin is in panel coordinates because the manipulation
                        // container is this panel, so the zoom stays anchored under the fingers.
                        SetContentScale(ContentScale * direction * AcumulatedScaleDelta, x, y);
                        ScaleDeltaSwitchCounter = 0;
                        AcumulatedScaleDelta = 1;
                        ScaleDeltaDirection = direction;
                    }
                    else
                    {
                        AcumulatedScaleDelta *= direction;
                        ScaleDeltaSwitchCounter--;
                    }

                    e.Handled = true;
                }
            }
            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// A drag gets no inertia configuration. Otherwise panning slows at 0.001
        /// device-independent units per square millisecond, which makes flicks glide.
        /// </summary>
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                e.Handled = true;
                return;
            }

            const double msFrictionDeceleration = 0.001;
            e.TranslationBehavior.DesiredDeceleration = msFrictionDeceleration;
            base.OnManipulationInertiaStarting(e);
        }

        /// <summary>
        /// Clears the recorded source only if it is the one completing, and ends a running drag at
        /// the last touch point.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (mManipulationSource == e.OriginalSource)
            {
                mManipulationSource = null;
            }
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                DragHandler.DragStop(this.TranslatePoint(mLastManipulationDragPoint, DragHandler.Page));
                e.Handled = true;
                return;
            }
            base.OnManipulationCompleted(e);
        }

        /// <summary>
        /// The drag handler gets the mouse press before anything else. Capturing the mouse keeps
        /// moves and the release coming even outside the panel, and handling the press keeps
        /// selection and link logic from also running.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (StartDrag(e.GetPosition(this)))
            {
                CaptureMouse();
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseLeftButtonDown(e);
            }
        }

        /// <summary>
        /// Releasing capture with Escape leads to OnLostMouseCapture, which stops a drag or
        /// selection at the current mouse position.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if ((e.Key == Key.Escape) && IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Returns whether the drag handler accepted a drag at pt. Free resize mode accepts without
        /// a hit test. Otherwise the page view under the point is tried first and then the
        /// handler's own page, with pt translated into that page's coordinates each time.
        /// </summary>
        private bool StartDrag(Point pt)
        {
            if (DragHandler == null)
            {
                return false;
            }
            if (DragHandler.ResizeMode == ResizeMode.Free)
            {
                return true;
            }
            UIElement page;
            int pageNumber;
            if (GetPageByPoint(pt, out pageNumber))
            {
                page = GetPageView(pageNumber);
                if (page != null)
                {
                    if (DragHandler.DragStart(page, TranslatePoint(pt, page)))
                    {
                        return true;
                    }
                }
            }
            page = DragHandler.Page;
            if (page != null)
            {
                if (DragHandler.DragStart(page, TranslatePoint(pt, page)))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Shift+click extends the selection by moving the caret. A press on a link is captured and
        /// resolved at release. Otherwise SelectText decides, and only a single click keeps
        /// selecting with capture and the edge auto-scroll timer; double and triple clicks complete
        /// without capture.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            if (PagesProvider != null)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                {
                    PagesProvider.MoveCaret(this, e.GetPosition(this));
                    e.Handled = true;
                }
                else
                {
                    mPressedUri = PagesProvider.GetLinkUri(this, e.GetPosition(this));
                    if (mPressedUri != null)
                    {
                        e.Handled = true;
                        mSelecting = false;
                        CaptureMouse();
                    }
                    else if (PagesProvider.SelectText(this, TextSelectionMode.Mouse, e.GetPosition(this), e.ClickCount))
                    {
                        e.Handled = true;
                        mSelecting = e.ClickCount == 1;
                        if (mSelecting)
                        {
                            CaptureMouse();
                            StartTimerToScrollWhenOutsideTheContainer();
                        }
                    }
                }
            }
            base.OnMouseLeftButtonDown(e);
        }


        /// <summary>
        /// A drag continues while the left button is held, or without it in Free resize mode. A
        /// single-click selection follows the mouse through MoveCaret.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            mIgnoreQueryCursor = e.StylusDevice != null;
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                if ((e.LeftButton == MouseButtonState.Pressed) || (DragHandler.ResizeMode == ResizeMode.Free))
                {
                    DragHandler.Drag(e.GetPosition(DragHandler.Page));
                    e.Handled = true;
                    return;
                }
            }
            if ((e.LeftButton == MouseButtonState.Pressed) && (!e.Handled) && (mSelecting))
            {
                PagesProvider.MoveCaret(this, e.GetPosition(this));
                e.Handled = true;
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// On release the drag handler may ask to keep capture, for example to continue a
        /// multi-click drag. A polyline editor that keeps capture starts a new line segment.
        /// Releasing capture is what ends the drag or selection, in OnLostMouseCapture.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                bool release = (DragHandler == null);
                if (!release)
                {
                    release = DragHandler.ShouldStopDragging(e.GetPosition(DragHandler.Page), e.Timestamp);
                    if (!release && DragHandler is Annotations.BasePolylineBoundingBoxEditor)
                    {
                        (DragHandler as Annotations.BasePolylineBoundingBoxEditor).StartNewLine();
                    }
                }
                if (release)
                {
                    ReleaseMouseCapture();
                    e.Handled = true;
                }
            }
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Every path that gives up capture ends here: a drag stops at the current point, a
        /// selection takes its final caret position and stops auto-scrolling, and a link click
        /// fires only if the release is over the same link that was pressed.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                DragHandler.DragStop(e.GetPosition(DragHandler.Page));
            }
            if (mSelecting)
            {
                mSelecting = false;
                PagesProvider.MoveCaret(this, e.GetPosition(this));
                StopTimerToScrollWhenOutsideTheContainer();
            }
            else if (mPressedUri != null)
            {
                string uri = PagesProvider.GetLinkUri(this, e.GetPosition(this));
                if (mPressedUri == uri)
                {
                    RoutedEvents.RaiseLinkClick(this, uri);
                }
                mPressedUri = null;
            }
            base.OnLostMouseCapture(e);
        }

        /// <summary>
        /// Cursor priority: earlier handlers, then a stylus-driven move (left unchanged), then the
        /// drag handler's cursor for its page or its default when it has no page, then the text
        /// cursor during selection, and finally a hit test for text or link under the pointer.
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled)
            {
                return;
            }
            if (mIgnoreQueryCursor)
            {
                return;
            }
            if (DragHandler != null)
            {
                if (DragHandler.Page != null)
                {
                    Cursor dragCursor = DragHandler.QueryCursor(e.GetPosition(DragHandler.Page));
                    if (dragCursor != null)
                    {
                        e.Cursor = dragCursor;
                        e.Handled = true;
                        return;
                    }
                }
                else if (DragHandler.DefaultCursor != null)
                {
                    e.Cursor = DragHandler.DefaultCursor;
                    e.Handled = true;
                    return;
                }
            }
            if (mSelecting)
            {
                e.Cursor = Cursors.Text;
                e.Handled = true;
                return;
            }
            TextHitTestResult? result = PagesProvider?.TextHitTest(this, e.GetPosition(this));
            if (result != null)
            {
                switch (result.Value)
                {
                    case TextHitTestResult.Text:
                        e.Cursor = Cursors.Text;
                        e.Handled = true;
                        break;
                    case TextHitTestResult.Uri: // Link
                        e.Cursor = Cursors.Link;
                        e.Handled = true;
                        break;
                }
            }
        }

        public void LineUp()
        {
            LineUp(mScrollStep);
        }
        /// <summary>
        /// In paging modes a row no taller than the viewport is left as a whole through PageUp. In
        /// Enabled mode a taller row clamps the step so scrolling stops at the row top. Example:
        /// offset 1000, row top 990, step 20 gives a step of 10. Disabled mode scrolls the full
        /// step.
        /// </summary>
        public void LineUp(double lineHeight)
        {
            int row = GetRowByPage(CurrentPage);
            switch (PageScrollMode)
            {
                case PageScrollMode.EnabledWhenPageFitsInView:
                    if (RowHeight(row) <= ViewportHeight)
                    {
                        this.PageUp();
                        return;
                    }
                    break;
                case PageScrollMode.Enabled:
                    if (RowHeight(row) <= ViewportHeight)
                    {
                        this.PageUp();
                        return;
                    }
                    if ((mContentOffset.Y - lineHeight) < RowOffset(row))
                    {
                        lineHeight = mContentOffset.Y - RowOffset(row);
                    }
                    break;
            }
            ScrollWith(0, -lineHeight);
        }

        public void LineDown()
        {
            LineDown(mScrollStep);
        }
        /// <summary>
        /// Mirror of LineUp. Example in Enabled mode with row top 0, row height 1200, viewport 600,
        /// offset 590 and step 20: 590 + 20 + 600 exceeds 1200, so the step becomes 1200 - 590 -
        /// 600 = 10 and the viewport bottom lands on the row bottom.
        /// </summary>
        protected void LineDown(double lineHeigh)
        {
            int row = GetRowByPage(CurrentPage);
            switch (PageScrollMode)
            {
                case PageScrollMode.EnabledWhenPageFitsInView:
                    if (RowHeight(row) <= ViewportHeight)
                    {
                        this.PageDown();
                        return;
                    }
                    break;
                case PageScrollMode.Enabled:
                    if (RowHeight(row) <= ViewportHeight)
                    {
                        this.PageDown();
                        return;
                    }
                    if ((mContentOffset.Y + lineHeigh + ViewportHeight) > (RowOffset(row) + RowHeight(row)))
                    {
                        lineHeigh = RowOffset(row) + RowHeight(row) - mContentOffset.Y - ViewportHeight;
                    }
                    break;
            }
            ScrollWith(0, lineHeigh);
        }

        public void LineLeft()
        {
            LineLeft(mScrollStep);
        }
        /// <summary>
        /// With no horizontal overflow, the left key jumps to the previous row instead. Otherwise
        /// the step is cut to reach exactly 0; ScrollTo clamps as well.
        /// </summary>
        protected void LineLeft(double delta)
        {
            if (this.ExtentWidth <= this.ViewportWidth)
            {
                GoToPreviousPageStart();
                return;
            }
            if ((this.PageScrollMode != PageScrollMode.EnabledWhenPageFitsInView) && ((mContentOffset.X - delta) < 0))
            {
                delta = mContentOffset.X;
            }
            this.ScrollWith(-delta, 0);
        }
        public void LineRight()
        {
            LineRight(mScrollStep);
        }
        /// <summary>
        /// Mirror of LineLeft: with no overflow it moves to the next row, otherwise the step is cut
        /// so the right edge reaches the extent.
        /// </summary>
        protected void LineRight(double delta)
        {
            if (this.ExtentWidth <= this.ViewportWidth)
            {
                GoToNextPageStart();
                return;
            }
            if ((this.PageScrollMode != PageScrollMode.EnabledWhenPageFitsInView) && ((mContentOffset.X + delta + ViewportWidth) > mContentSize.Width))
            {
                delta = mContentSize.Width - mContentOffset.X - ViewportWidth;
            }
            this.ScrollWith(delta, 0);
        }

        /// <summary>
        /// Steps a viewport minus 20 pixels. With page fitting, a row within 1 pixel of fitting
        /// jumps to the previous row's top. In Enabled mode, standing at the row top moves to the
        /// previous row, showing its bottom if it is taller than the viewport. Otherwise the step
        /// stops at the row top. Example: viewport 600, offset 1100, row top 800: 1100 - 580 &lt;
        /// 800, so the step becomes 300.
        /// </summary>
        public void PageUp()
        {
            double pageDelta = ViewportHeight - mScrollStep;
            int row = GetRowByPage(CurrentPage);
            switch (PageScrollMode)
            {
                case PageScrollMode.EnabledWhenPageFitsInView:
                    {
                        if ((row > 0) && (RowHeight(row) <= ViewportHeight + 1))
                        {
                            row--;
                            ScrollTo(mContentOffset.X, RowOffset(row));
                            return;
                        }
                    }
                    break;
                case PageScrollMode.Enabled:
                    {
                        if ((row > 0) && (Math.Abs(mContentOffset.Y - RowOffset(row)) < 1))
                        {
                            row--;
                            if (RowHeight(row) > ViewportHeight)
                            {
                                ScrollTo(mContentOffset.X, RowOffset(row) + RowHeight(row) - ViewportHeight);
                            }
                            else
                            {
                                ScrollTo(mContentOffset.X, RowOffset(row));
                            }
                            return;
                        }
                        if ((mContentOffset.Y - pageDelta) < RowOffset(row))
                        {
                            pageDelta = mContentOffset.Y - RowOffset(row);
                        }
                    }
                    break;
            }
            ScrollWith(0, -pageDelta);
        }

        /// <summary>
        /// With page fitting, a fitting row jumps to the next row's top; past the last row
        /// RowOffset returns the content height and ScrollTo clamps it. In Enabled mode, a viewport
        /// bottom within 1 pixel of the row bottom moves to the next row. Otherwise the step is cut
        /// so the viewport bottom stops at the row bottom.
        /// </summary>
        public void PageDown()
        {
            double pageDelta = ViewportHeight - mScrollStep;
            int row = GetRowByPage(CurrentPage);
            switch (PageScrollMode)
            {
                case PageScrollMode.EnabledWhenPageFitsInView:
                    if (RowHeight(row) <= ViewportHeight + 1)
                    {
                        row++;
                        ScrollTo(mContentOffset.X, RowOffset(row));
                        return;
                    }
                    break;
                case PageScrollMode.Enabled:
                    {
                        if ((mContentOffset.Y + ViewportHeight + 1) >= (RowOffset(row) + RowHeight(row)))
                        {
                            row++;
                            ScrollTo(mContentOffset.X, RowOffset(row));
                            return;
                        }
                        if ((mContentOffset.Y + pageDelta + ViewportHeight) > (RowOffset(row) + RowHeight(row)))
                        {
                            pageDelta = (RowOffset(row) + RowHeight(row)) - mContentOffset.Y - ViewportHeight;
                        }
                    }
                    break;
            }
            ScrollWith(0, pageDelta);
        }

        /// <summary>
        /// Horizontal page steps keep 20 pixels of overlap like the vertical ones.
        /// </summary>
        public void PageLeft()
        {
            this.ScrollWith(-ViewportWidth + mScrollStep, 0);
        }
        public void PageRight()
        {
            this.ScrollWith(ViewportWidth - mScrollStep, 0);
        }

        /// <summary>
        /// Ctrl zooms in by 1.2 around the mouse and Shift scrolls left by step times the system
        /// wheel lines; with 3 lines that is 60 pixels. In paging modes, when the viewport top is
        /// within 1 pixel of the row top, the wheel pages up to the previous row; otherwise it
        /// scrolls by the wheel distance.
        /// </summary>
        public void MouseWheelUp()
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                Point pt = Mouse.GetPosition(this);
                SetContentScale(ContentScale * 1.2, pt.X, pt.Y);
                return;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                ScrollWith(-mScrollStep * SystemParameters.WheelScrollLines, 0);
                return;
            }
            int row = GetRowByPage(CurrentPage);
            if ((PageScrollMode != PageScrollMode.Disabled) && (Math.Abs(mContentOffset.Y - RowOffset(row)) <= 1))
            {
                PageUp();
            }
            else
            {
                LineUp(mScrollStep * SystemParameters.WheelScrollLines);
            }
        }
        /// <summary>
        /// Each 120 units of delta is one notch. Integer division drops remainders, so 240 gives
        /// two MouseWheelUp calls, while a delta of 60 does nothing and is left unhandled.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            int clicks = e.Delta / 120;
            if (clicks < 0)
            {
                for (int i = 0; i > clicks; i--)
                {
                    MouseWheelDown();
                }
                e.Handled = true;
            }
            else if (clicks > 0)
            {
                for (int i = 0; i < clicks; i++)
                {
                    MouseWheelUp();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Mirror of MouseWheelUp: Ctrl zooms out by dividing by 1.2, Shift scrolls right, and in
        /// paging modes it pages down when the viewport bottom is within 1 pixel of the row bottom.
        /// </summary>
        public void MouseWheelDown()
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                Point pt = Mouse.GetPosition(this);
                SetContentScale(ContentScale / 1.2, pt.X, pt.Y);
                return;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                ScrollWith(mScrollStep * SystemParameters.WheelScrollLines, 0);
                return;
            }
            int row = GetRowByPage(CurrentPage);
            if (PageScrollMode != PageScrollMode.Disabled)
            {
                if (Math.Abs((mContentOffset.Y + ViewportHeight) - (RowOffset(row) + RowHeight(row))) < 1)
                {
                    PageDown();
                    return;
                }
            }
            LineDown(mScrollStep * SystemParameters.WheelScrollLines);
        }
        public void MouseWheelLeft()
        {
        }
        public void MouseWheelRight()
        {
        }

        /// <summary>
        /// Called by the scroll bar; horizontal positions are applied directly.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            ScrollTo(offset, mContentOffset.Y);
        }

        /// <summary>
        /// In paging modes a thumb drag snaps the content. Take the row under the centre of the
        /// requested viewport: if its top is at or below the request, show its top; if its bottom
        /// fits in the requested viewport, align the bottoms. Either way the thumb stays where it
        /// was dragged. Example: row 1 at 804 and height 800, viewport 600, request 700: the centre
        /// 1000 falls in row 1 and 804 &gt;= 700, so the content goes to 804 and the thumb to 700.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (this.PageScrollMode != PageScrollMode.Disabled)
            {
                int row;
                if (GetRowByOffset(offset + ViewportHeight / 2, out row))
                {
                    double rowOffset = this.RowOffset(row);
                    double height = this.RowHeight(row);
                    if (rowOffset >= offset)
                    {
                        ScrollTo(mContentOffset.X, this.RowOffset(row), false);
                        mThumbOffset.Y = offset;
                        if (ScrollOwner != null)
                        {
                            ScrollOwner.InvalidateScrollInfo();
                        }
                        return;
                    }
                    if ((rowOffset + height) <= (offset + base.ActualHeight))
                    {
                        ScrollTo(mContentOffset.X, this.RowOffset(row) + RowHeight(row) - base.ActualHeight, false);
                        mThumbOffset.Y = offset;
                        if (ScrollOwner != null)
                        {
                            ScrollOwner.InvalidateScrollInfo();
                        }
                        return;
                    }
                }
            }
            // The requested viewport lies inside one row, or snapping is off, so content and thumb
            // both go to the exact offset.
            ScrollTo(mContentOffset.X, offset);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return (rectangle);
        }

        /// <summary>
        /// Page rectangle in viewport coordinates: its content position plus a centring margin on
        /// any axis where the content is smaller than the viewport, minus the scroll offset.
        /// Example: viewport width 1000 and extent 800 shift every page right by 100. Both
        /// coordinates are then passed through DisplayUtils.BmpFloor.
        /// </summary>
        public Rect GetPageRect(int page)
        {
            Point offset = GetPageOffset(page);
            if (ViewportWidth > ExtentWidth)
            {
                offset.X += (ViewportWidth - ExtentWidth) / 2;
            }
            if (ViewportHeight > ExtentHeight)
            {
                offset.Y += (ViewportHeight - ExtentHeight) / 2;
            }

            offset.X -= mContentOffset.X;
            offset.Y -= mContentOffset.Y;

            offset.X = DisplayUtils.BmpFloor(offset.X);
            offset.Y = DisplayUtils.BmpFloor(offset.Y);

            Size size = GetPageSize(page);

            return (new Rect(offset, size));
        }


        /// <summary>
        /// Scaled page size; a page whose size the provider does not yet report counts as 0 by 0.
        /// </summary>
        public Size GetPageSize(int page)
        {
            Size result = (PagesProvider.PageSize(page) ?? new Size(0, 0));
            result.Width = result.Width * ContentScale;
            result.Height = result.Height * ContentScale;
            result.Width = DisplayUtils.BmpFloor(result.Width);
            result.Height = DisplayUtils.BmpFloor(result.Height);
            return (result);
        }

        /// <summary>
        /// Returns null for pages without a realized view.
        /// </summary>
        public UIElement GetPageView(int page)
        {
            if (mPageViews.ContainsKey(page))
            {
                return mPageViews[page];
            }
            return (null);
        }

        /// <summary>
        /// Lays out rows top to bottom. A row's width is its scaled page widths plus one separator
        /// per gap between its slots, and its height is its tallest scaled page, stretched to the
        /// viewport in paging modes. Example: three 600 by 800 pages, scale 1, one column,
        /// separator 4, Disabled: offsets 0, 804, 1608 and a size of 600 by 2408.
        /// </summary>
        internal void UpdateContentSize()
        {
            double width;
            double height = 0.0F;
            double maxWidth = 0;
            this.MaxPageHeight = 0;
            this.MaxPageWidth = 0;

            double prevPageHeight = 0;
            int page = 0;
            for (int row = 0; row < Rows; row++)
            {
                int pagesCountInRow = Columns;
                if ((row == 0) && (HasCoverPage))
                {
                    pagesCountInRow = 1;
                }
                width = ((pagesCountInRow - 1) * this.mPageSeparatorWidth);
                double maxRowHeight = 0.0F;
                for (int i = 0; i < pagesCountInRow; i++)
                {
                    if (page < mPagesProvider.PagesCount)
                    {
                        // A page of unknown size borrows the previous page's height and adds no
                        // width, so rows do not collapse before sizes arrive.
                        Size sz = this.mPagesProvider.PageSize(page) ?? new Size(0, prevPageHeight);
                        if (this.MaxPageWidth < sz.Width)
                        {
                            this.MaxPageWidth = sz.Width;
                        }
                        if (this.MaxPageHeight < sz.Height)
                        {
                            this.MaxPageHeight = sz.Height;
                        }
                        prevPageHeight = sz.Height;
                        width += sz.Width * this.ContentScale;
                        double pageHeight = sz.Height * this.ContentScale;
                        // A scaled height within 0.0001 of the panel height is snapped to it
                        // exactly, so a fit-to-height scale passes the RowHeight <= ViewportHeight
                        // checks used for paging.
                        if (Math.Abs(pageHeight - ActualHeight) < 0.0001) //rounding correction
                        {
                            pageHeight = ActualHeight;
                        }
                        if (maxRowHeight < pageHeight)
                        {
                            maxRowHeight = pageHeight;
                        }
                    }
                    page++;
                }
                if ((PageScrollMode != PageScrollMode.Disabled) && (maxRowHeight < ViewportHeight))
                {
                    maxRowHeight = ViewportHeight;
                }
                // Writes into mRowOffsets, so the array must be at least Rows long before this
                // runs.
                mRowOffsets[row] = height; //row offset
                height += maxRowHeight + mPageSeparatorWidth;
                if (maxWidth < width)
                {
                    maxWidth = width;
                }
            }
            // Removes the separator added after the last row, since no row follows it.
            if (Rows > 0)
            {
                height -= mPageSeparatorWidth;
            }

            // If nothing changed, returns without notifying the scroll owner or raising
            // ContentSizeChanged.
            if ((mContentSize.Width == maxWidth) && (mContentSize.Height == height))
            {
                return;
            }
            mContentSize.Width = maxWidth;
            mContentSize.Height = height;
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
            if (ContentSizeChanged != null)
            {
                ContentSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Page position in content coordinates. A page shorter than its row is centred vertically.
        /// A single column or the cover row is centred horizontally; with two columns the left page
        /// ends at the centre gap and the right page starts after it. Example: extent 1204,
        /// separator 4, page width 600: the left page is at x 0 and the right page at x 604.
        /// </summary>
        private Point GetPageOffset(int page)
        {
            int row = GetRowByPage(page);
            int column;
            if ((HasCoverPage) && (page > 0))
            {
                column = (page - 1) % Columns;
            }
            else
            {
                column = page % Columns;
            }
            double x = 0;
            double y = RowOffset(row);
            Size pageSize = PagesProvider.PageSize(page) ?? new Size(0, 0);
            pageSize.Width = pageSize.Width * ContentScale;
            pageSize.Height = pageSize.Height * ContentScale;
            double rowHeight = RowHeight(row);
            if (pageSize.Height < rowHeight)
            {
                y += (rowHeight - pageSize.Height) / 2;
            }
            if ((Columns == 1) || (HasCoverPage && (row == 0)))
            {
                x += (ExtentWidth - pageSize.Width) / 2;
            }
            else
            {
                if (column == 0)
                {
                    x += (ExtentWidth - mPageSeparatorWidth) / 2 - pageSize.Width;
                }
                else
                {
                    x += (ExtentWidth + mPageSeparatorWidth) / 2;
                }
            }
            return (new Point(x, y));
        }

        /// <summary>
        /// Example with a cover page and 2 columns: page 4 becomes index 3 after the cover, giving
        /// row 1 + 3 / 2 = 2. Pages past the end can yield row &gt;= Rows, which GoTo checks.
        /// </summary>
        public int GetRowByPage(int page)
        {
            int row = 0;
            if (HasCoverPage)
            {
                if (page == 0)
                {
                    return 0;
                }
                page--;
                row++;
            }
            row = row + page / Columns;
            return (row);
        }

        /// <summary>
        /// Height is the distance to the next row's offset minus the separator. The last row runs
        /// to the content bottom, and content height already excludes the trailing separator.
        /// Example with offsets 0, 804 and 1608 and height 2408: rows 0 and 2 are both 800.
        /// </summary>
        public double RowHeight(int row)
        {
            double offset = RowOffset(row);
            double nextOffset = RowOffset(row + 1);
            double result = nextOffset - offset;
            if (row + 1 < Rows)
            {
                result -= mPageSeparatorWidth;
            }
            return (result);
        }

        /// <summary>
        /// A negative row or missing layout gives 0, and a row past the end gives the content
        /// height, so RowOffset(Rows) is the bottom of the last row.
        /// </summary>
        public double RowOffset(int row)
        {
            if (row < 0)
            {
                return (0);
            }
            if ((mRowOffsets == null) || (mRowOffsets.Length == 0))
            {
                return (0);
            }
            if (row < Rows)
            {
                return (mRowOffsets[row]);
            }
            return (mContentSize.Height);
        }

        /// <summary>
        /// Zooms so that the content under the anchor stays under it. The horizontal position
        /// scales directly. The vertical position is rebuilt from the row under the anchor, because
        /// separators do not scale. Example: scale 1 to 2, anchor x 400, offset x 100: content x
        /// 500 becomes 1000, so the new offset is 600. Requests during a drag are ignored, and
        /// scale is clamped to the min and max.
        /// </summary>
        internal void SetContentScale(double scale, double anchorX, double anchorY)
        {
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                return;
            }
            if (scale < this.MinContentScale)
            {
                scale = this.MinContentScale;
            }
            if (scale > this.MaxContentScale)
            {
                scale = this.MaxContentScale;
            }
            if (scale == mScaleFactor)
            {
                return;
            }

            double oldScale = mScaleFactor;
            double contentXOnAnchor = mContentOffset.X + anchorX;
            // When the anchor lies outside the content, the row of the current page serves as the
            // reference.
            int rowOnAnchor = GetRowByOffset(mContentOffset.Y + anchorY) ?? GetRowByPage(CurrentPage);
            double vOffsetInRow = mContentOffset.Y - RowOffset(rowOnAnchor);
            mScaleFactor = scale;
            if (mPagesProvider != null)
            {
                UpdateContentSize();
                InvalidateVisual();
                double y = RowOffset(rowOnAnchor);
                double x = contentXOnAnchor * scale / oldScale - anchorX;
                // New top = new row top + (old distance from row top to anchor) times the scale
                // ratio - anchorY, which keeps the anchored point fixed on screen.
                y = y + (vOffsetInRow + anchorY) * scale / oldScale - anchorY;
                // Paging modes override the anchor: a row that fits is put at the viewport top,
                // and a taller row is clamped so the viewport stays within it.
                if (this.PageScrollMode != PageScrollMode.Disabled)
                {
                    if (RowHeight(rowOnAnchor) <= ViewportHeight)
                    {
                        y = RowOffset(rowOnAnchor); //keep the current row in the top
                    }
                    else if (RowOffset(rowOnAnchor) > y)
                    {
                        y = RowOffset(rowOnAnchor);
                    }
                    else if ((y + ViewportHeight) > (RowOffset(rowOnAnchor) + RowHeight(rowOnAnchor)))
                    {
                        y = RowOffset(rowOnAnchor) + RowHeight(rowOnAnchor) - ViewportHeight;
                    }
                }
                ScrollTo(x, y);
            }
            // Raised for every accepted scale change, even when no provider is set and nothing was
            // laid out.
            OnContentScale();
        }

        protected void OnContentScale()
        {
            if (ContentScaleChanged != null)
            {
                ContentScaleChanged(this, EventArgs.Empty);
            }
        }


        public void ScrollWith(double x, double y)
        {
            ScrollTo(x + mContentOffset.X, y + mContentOffset.Y);
        }
        /// <summary>
        /// All scrolling funnels here and is ignored while dragging. The order of clamps matters:
        /// when the content is smaller than the viewport, extent minus viewport is negative, so the
        /// final check forces 0. An unchanged position returns without arranging or raising events.
        /// Callers pass syncThumbOffset false to keep a separate thumb position and
        /// updateCurrentPage false to set CurrentPage themselves.
        /// </summary>
        private void ScrollTo(double x, double y, bool syncThumbOffset = true, bool updateCurrentPage = true)
        {
            if ((DragHandler != null) && DragHandler.IsDragging)
            {
                return;
            }

            if (y < 0)
            {
                y = 0;
            }
            if ((y + ActualHeight) > ExtentHeight)
            {
                y = ExtentHeight - ActualHeight;
            }
            if (ExtentHeight < ActualHeight)
            {
                y = 0;
            }
            if (x < 0)
            {
                x = 0;
            }
            if ((x + ActualWidth) > ExtentWidth)
            {
                x = ExtentWidth - ActualWidth;
            }
            if (ExtentWidth < ActualWidth)
            {
                x = 0;
            }
            if ((x == mContentOffset.X) && (y == mContentOffset.Y))
            {
                return;
            }
            mContentOffset.X = x;
            mContentOffset.Y = y;
            InvalidateArrange();

            if (syncThumbOffset)
            {
                SyncThumbOffset();
            }
            if (updateCurrentPage)
            {
                int page = CalcCurrentPage();
                if (CurrentPage != page)
                {
                    CurrentPage = page;
                    if (CurrentPageChanged != null)
                    {
                        CurrentPageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the page from its top-left corner.
        /// </summary>
        public void GoTo(int page)
        {
            GoTo(page, 0.0F, 0.0F);
        }

        /// <summary>
        /// hoffset and voffset are scaled pixels from the page's top-left corner and are clamped to
        /// the page. While a content-size update is queued, the call is re-queued behind it so it
        /// runs against the new layout. A page beyond the last row scrolls to the end, which
        /// ScrollTo clamps.
        /// </summary>
        public void GoTo(int page, double hoffset, double voffset)
        {
            if (PagesProvider == null)
            {
                return;
            }
            if (mUpdatingContentSize)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.GoTo(page, hoffset, voffset);
                }), null);
                return;
            }
            int row = GetRowByPage(page);
            if (row >= Rows)
            {
                ScrollTo(0, ExtentHeight, true);
                return;
            }
            if (hoffset < 0)
            {
                hoffset = 0;
            }
            if (voffset < 0)
            {
                voffset = 0;
            }

            Size pageSize = GetPageSize(page);

            if (hoffset > pageSize.Width)
            {
                hoffset = pageSize.Width;
            }
            if (voffset > pageSize.Height)
            {
                voffset = pageSize.Height;
            }

            double y = RowOffset(row);
            Point pt = GetPageOffset(page);

            double rowHeight = RowHeight(row);
            // A row that fits is shown from its top and voffset is ignored. Otherwise voffset is
            // reduced so the viewport bottom does not pass the row bottom, taking into account the
            // margin of a page centred within a taller row.
            if (rowHeight <= ViewportHeight)
            {
                pt.Y = y;
                voffset = 0;
            }
            else if (((rowHeight - pageSize.Height) / 2 + voffset) > (rowHeight - ViewportHeight))
            {
                voffset = rowHeight - ViewportHeight - (rowHeight - pageSize.Height) / 2;
            }

            if (ExtentWidth <= ViewportWidth)
            {
                pt.X = 0;
                hoffset = 0;
            }
            // CurrentPage is not recomputed from the viewport centre; it becomes the requested
            // page even when another page is at the centre.
            ScrollTo(pt.X + hoffset, pt.Y + voffset, true, false);
            if (page != CurrentPage)
            {
                CurrentPage = page;
                if (CurrentPageChanged != null)
                {
                    CurrentPageChanged(this, EventArgs.Empty);
                }
            }
            CurrentPage = page;
        }

        /// <summary>
        /// Used when there is no horizontal overflow: horizontal navigation moves to the start of
        /// the next or previous row and resets x to 0.
        /// </summary>
        private void GoToNextPageStart()
        {
            int row = GetRowByPage(CurrentPage);
            if (row < (Rows - 1))
            {
                ScrollTo(0, RowOffset(row + 1));
            }
        }
        private void GoToPreviousPageStart()
        {
            int row = GetRowByPage(CurrentPage);
            if (row > 0)
            {
                ScrollTo(0, RowOffset(row - 1));
            }
        }

        /// <summary>
        /// Notifies the scroll owner only when the reported thumb position actually changes.
        /// </summary>
        internal void SyncThumbOffset()
        {
            if (mThumbOffset != mContentOffset)
            {
                mThumbOffset = mContentOffset;
                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TextSelectionManager.AddHandleDragHandler(this, OnTextHandleDrag);
            TextSelectionManager.AddHandlePressHandler(this, OnTextHandlePress);
            TextSelectionManager.AddHandleReleaseHandler(this, OnTextHandleRelease);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            TextSelectionManager.RemoveHandleDragHandler(this, OnTextHandleDrag);
            TextSelectionManager.RemoveHandlePressHandler(this, OnTextHandlePress);
            TextSelectionManager.RemoveHandleReleaseHandler(this, OnTextHandleRelease);
        }

        /// <summary>
        /// Dragging a selection handle moves the caret, which moves that end of the selection.
        /// </summary>
        private void OnTextHandleDrag(object sender, TextHandleEventArgs e)
        {
            this.PagesProvider.MoveCaret(this, e.GetPosition(this));
            e.Handled = true;
        }

        /// <summary>
        /// Pressing a handle starts edge auto-scrolling and tells the provider which handle is
        /// active; releasing it stops the timer.
        /// </summary>
        private void OnTextHandlePress(object sender, TextHandleEventArgs e)
        {
            this.StartTimerToScrollWhenOutsideTheContainer();
            this.PagesProvider.TextHandlePressed(e.SelectedHandle);
            e.Handled = true;
        }

        private void OnTextHandleRelease(object sender, TextHandleEventArgs e)
        {
            this.StopTimerToScrollWhenOutsideTheContainer();
        }

        /// <summary>
        /// Gaining keyboard focus makes this panel the element whose selection handles
        /// TextSelectionManager shows.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (IsKeyboardFocusWithin)
            {
                TextSelectionManager.AdornedElement = this;
            }
        }

        private const double PageDelta = 1;
        /// <summary>
        /// Auto-scroll speed per tick is 12 pixels plus a quarter of the pointer's distance outside
        /// the panel.
        /// </summary>
        private const double PixelsPerTick = 12.0;
        private const double Acceleration = 0.25;

        private DispatcherTimer timer;

        /// <summary>
        /// Creates the 30 ms timer on first use and reuses it afterwards; each start subscribes
        /// OnTick and each stop unsubscribes it.
        /// </summary>
        private void StartTimerToScrollWhenOutsideTheContainer()
        {
            this.timer = timer ?? new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(30) };
            timer.Tick += OnTick;
            timer.Start();
        }

        private void StopTimerToScrollWhenOutsideTheContainer()
        {
            timer.Tick -= OnTick;
            timer.Stop();
        }

        /// <summary>
        /// Reads the stylus position if a stylus device is current, otherwise the mouse position,
        /// and measures how far it lies past each edge. Example: 40 pixels below the bottom gives
        /// 12 + 40 * 0.25 = 22 pixels per tick. Scrolling goes through the thumb setters so paging
        /// snaps still apply, and the caret follows the pointer to extend the selection.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            Point ptMousePosition = Stylus.CurrentStylusDevice != null ? Stylus.CurrentStylusDevice.GetPosition(this) : Mouse.GetPosition(this);
            double hf = 0;
            double vf = 0;
            if (ptMousePosition.X < 0)
            {
                hf = ptMousePosition.X;
            }
            else if (ptMousePosition.X > this.ActualWidth)
            {
                hf = ptMousePosition.X - this.ActualWidth;
            }
            if (ptMousePosition.Y < 0)
            {
                vf = ptMousePosition.Y;
            }
            else if (ptMousePosition.Y > this.ActualHeight)
            {
                vf = ptMousePosition.Y - this.ActualHeight;
            }
            if (hf != 0)
            {
                double hd = Math.Sign(hf) * (PixelsPerTick + Math.Abs(hf) * PagesContainer.Acceleration);
                this.SetHorizontalOffset(this.HorizontalOffset + hd);
                this.PagesProvider.MoveCaret(this, ptMousePosition);
            }
            if (vf != 0)
            {
                double vd = Math.Sign(vf) * (PixelsPerTick + Math.Abs(vf) * PagesContainer.Acceleration);
                this.SetVerticalOffset(this.VerticalOffset + vd);
                this.PagesProvider.MoveCaret(this, ptMousePosition);
            }
        }
    }

}
