/*
 * Lays out and drives the day/week schedule grid: a months-view header across the top, a time
 * ruler on the left, a vertical time scroll bar on the right, and a stack of layered panels over
 * the appointments area. The first measure pass creates the time grid, the viewport, every child
 * panel and the bindings that pass visible-area, days and layout values down from this panel. Each
 * measure pass then recomputes the grid, splits the height between header and appointments area,
 * aligns the visible start to a cell boundary and stores the sizes that the arrange pass reads
 * back. Mouse wheel, touch, arrow keys and drag-editing all change one value, the visible-area
 * start on the ScheduleView, or the selected period. Property-change callbacks refresh the
 * selection and edit handlers whenever the days or the visible area change.
 */
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView.Converters;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Owns every child panel and is the point where input, editing and layout meet; the header
    /// months view also takes part in adding, removing and finding occurrences.
    /// </summary>
    internal class DaysViewPanel : TimePanel, IScheduleViewPanel
    {
        /// <summary>
        /// Holds the sizes computed by MeasureOverride so that ArrangeOverride can place children
        /// without measuring again; a new measure pass overwrites it.
        /// </summary>
        private MeasureInfo measurements = new();
        /// <summary>
        /// Turns the ScheduleView's work-shift definition into per-day working periods for the
        /// working-hours highlight.
        /// </summary>
        private readonly IWorkShiftService workShiftService = new WorkShiftService();
        /// <summary>
        /// Scroll bar for the header months view; the months view is attached to it and touch drags
        /// over the header scroll appointments through it.
        /// </summary>
        private MonthsViewHeaderScrollbar monthsViewScrollbar;

        /// <summary>
        /// Mutable struct kept in a non-readonly field, so setting its properties writes straight
        /// into the field; MeasureOverride fills it and the ArrangeInfo constructor reads it.
        /// </summary>
        private struct MeasureInfo
        {
            public Size VerticalLinePanelSize { get; set; }
            public Size AppointmentsAreaSize { get; set; }
            public Size MonthsViewSize { get; set; }
            public Size DaysViewScrollbarSize { get; set; }
            public Size TimeIndicatorsSize { get; set; }

            public Point DaysHeaderLocation { get; }

            public Size MonthsViewScrollbarSize { get; set; }
        }

        /// <summary>
        /// Target of visible-area-start writes and source of the selection; the scroll and layout
        /// code sets values on it rather than on the panel.
        /// </summary>
        private readonly ScheduleView scheduleView;
        /// <summary>
        /// Occurrence list searched by id when scrolling to an occurrence.
        /// </summary>
        private readonly IReadOnlyList<Occurrence> occurrences;
        /// <summary>
        /// Builds the header months view once the edit handler exists, so both areas share the same
        /// handler.
        /// </summary>
        private readonly Func<EditOccurrenceHandler, DayHeaderMonthsView> monthsViewFactory;
        private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection horizontalLinesItemContainers;
        private readonly ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection selectionItemContainers;
        private readonly ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers;
        private EditOccurrenceHandler editOccurrenceHandler;
        private HorizontalHourLinesPanel horizontalHourLines;
        private DaysViewScrollBar daysViewScrollBar;
        private TimeIndicatorsPanel timeIndicatorsPanel;
        private CurrentTimeIndicator currentTimeIndicator;
        private DaysViewSelectionPanel selectionPanel;
        private DayHeaderMonthsView monthsView;
        private DaysViewAppointments appointments;
        private WorkingHoursPanel workingHoursPanel;
        private HighlightPanel resizeHighlightPanel;
        private DaysViewTodayDecorationPanel daysViewTodayDecorationPanel;
        /// <summary>
        /// Number of grid cells moved by one mouse-wheel notch.
        /// </summary>
        private const int ScrollStepInCells = 3;
        /// <summary>
        /// Width, before pixel snapping, of the time ruler column on the left.
        /// </summary>
        private const double TimeIndicatorsWidth = 50;
        private SelectionHandler selectionHandler;
        private ITimePanelHitTest timePanelHitTest;
        /// <summary>
        /// Where and when the current touch gesture started, and which direction it has been
        /// classified as; null when no gesture is being tracked.
        /// </summary>
        private TouchState anchorTouchState;
        /// <summary>
        /// A horizontal gesture is only recognised after this much sideways movement, and a swipe
        /// only counts on release if it still exceeds it.
        /// </summary>
        private const double touchHorizontalDirectionMinDelta = 150;
        /// <summary>
        /// Vertical movement needed in the days area before a gesture counts as vertical scrolling;
        /// it is checked before the horizontal threshold, so vertical wins when both are exceeded.
        /// </summary>
        private const double touchVerticalDirectionMinDelta = 20;

        /// <summary>
        /// Only stores collaborators and hooks events; child panels are built later, on the first
        /// measure, once the grid and viewport exist.
        /// </summary>
        public DaysViewPanel(
            ScheduleView scheduleView,
            INotifyCollectionChanged itemsCollectionObservable,
            IReadOnlyList<Occurrence> occurrences,
            Func<EditOccurrenceHandler, DayHeaderMonthsView> monthsViewFactory,
            ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesItemContainers,
            ItemContainerGenerator<int, Border>.DetachedItemContainerCollection horizontalLinesItemContainers,
            ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection selectionItemContainers,
            ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers,
            IOccurrenceIdGenerator occurrenceIdGenerator)
            : base(verticalLinesItemContainers)
        {
            this.scheduleView = scheduleView;
            this.occurrences = occurrences;
            this.monthsViewFactory = monthsViewFactory;
            this.horizontalLinesItemContainers = horizontalLinesItemContainers;
            this.selectionItemContainers = selectionItemContainers;
            this.appointmentsContainers = appointmentsContainers;
            this.OccurrenceIdGenerator = occurrenceIdGenerator;

            // A transparent brush, unlike a null background, makes the empty parts of the panel
            // hit-testable, so wheel and touch events arrive over blank areas too.
            Background = Brushes.Transparent;

            // The wheel handler and the collection subscription are attached for the panel's whole
            // lifetime.
            MouseWheel += DaysView_MouseWheel;
            itemsCollectionObservable.CollectionChanged += ItemsCollectionObservable_CollectionChanged;
        }

        /// <summary>
        /// Only removals force a new layout, of the months view header and of this panel; other
        /// kinds of collection change are ignored here.
        /// </summary>
        private void ItemsCollectionObservable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e?.Action == NotifyCollectionChangedAction.Remove)
            {
                monthsView?.InvalidateMeasure();
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Clears resize feedback after an edit ends, but only for a resize whose original
        /// occurrence passed the appointments-area filter.
        /// </summary>
        private void CancelResizeHighlight(OccurrenceUpdateEventArgs e)
        {
            // The same condition as the start of the resize branch in the updating handler, so
            // only highlights that handler could have shown are cleared.
            if (e.Type == OccurrenceEditType.Resize && appointments.OccurrenceFilter(e.OriginalOccurrence))
            {
                // The area highlight is cleared only when the final occurrence fails the filter;
                // when it passes, the updating handler will already have emptied it.
                if (!appointments.OccurrenceFilter(e.Occurrence))
                {
                    resizeHighlightPanel.HighlightPeriods = Array.Empty<DateTimeSpan>();
                }

                // The months view highlight is cancelled in both cases.
                monthsView.CancelResizeHighlight();
            }
        }

        /// <summary>
        /// A cancelled edit only clears resize highlighting; the selection is left unchanged.
        /// </summary>
        private void EditOccurrenceHandler_OccurrenceUpdateCancelled(object sender, OccurrenceUpdateEventArgs e)
        {
            CancelResizeHighlight(e);
        }

        /// <summary>
        /// After a completed edit, highlights are cleared and the new occurrence span is announced
        /// as the selection period.
        /// </summary>
        private void EditOccurrenceHandler_OccurrenceUpdated(object sender, OccurrenceUpdateEventArgs e)
        {
            CancelResizeHighlight(e);

            // The event carries the edited occurrence's new span, so listeners see the selection
            // follow the moved or resized occurrence.
            var selectionPeriodChangedEventArgs = new SelectionPeriodChangedEventArgs(SelectionPeriodChangedEvent, e.Occurrence.TimeSpan);

            this.RaiseEvent(selectionPeriodChangedEventArgs);
        }

        /// <summary>
        /// Runs on every drag or resize step: it updates the resize highlights and, when the
        /// pointer is close to the top or bottom of the visible area, scrolls one cell after a
        /// short delay. async void, so it returns to the caller at the first await.
        /// </summary>
        private async void EditOccurrenceHandler_OccurrenceUpdating(object sender, OccurrenceUpdateEventArgs e)
        {
            // While a resize of an occurrence shown in the appointments area is in progress, the
            // highlights depend on whether the resized occurrence would still pass the filter.
            if (e.Type == OccurrenceEditType.Resize && appointments.OccurrenceFilter(e.OriginalOccurrence))
            {
                if (!appointments.OccurrenceFilter(e.Occurrence))
                {
                    resizeHighlightPanel.HighlightPeriods = new[] { e.Occurrence.TimeSpan };
                    monthsView.HighlightResizePeriod(e.OriginalOccurrence.TimeSpan);
                }
                else
                {
                    resizeHighlightPanel.HighlightPeriods = Array.Empty<DateTimeSpan>();
                    monthsView.HideResizeHighlight();
                }
            }

            // Auto-scroll applies when the edited occurrence is shown in the appointments area, or
            // when a resize started from one shown there. && binds tighter than ||, so the Resize
            // check only qualifies the second operand.
            if (appointments.OccurrenceFilter(e.Occurrence) || appointments.OccurrenceFilter(e.OriginalOccurrence) && e.Type == OccurrenceEditType.Resize)
            {
                var firstDay = DaysViewInternalProperties.GetVisibleAreaStart(this);
                var visibleDays = DaysViewInternalProperties.GetVisibleAreaHeight(this);
                var currentSpan = this.DaysViewViewport.GetTimeSpanAtPosition(Mouse.GetPosition(appointments));

                // Compares the time span under the mouse with the visible area, using one cell
                // interval as the margin. Example with 30-minute cells and a visible area from
                // 08:00 lasting 4 hours: a span starting 08:00 gives 08:00+0:30 > 08:00, so it
                // scrolls up one cell; a span ending 12:00 gives 08:00+4:00-0:30 = 11:30 < 12:00,
                // so it scrolls down one cell.
                if (firstDay.Ticks + currentSpan.Interval.Ticks > currentSpan.Start.TimeOfDay.Ticks)
                {
                    await ScrollWithSmoothDelay(-1, currentSpan);
                }
                else if (firstDay.Ticks + visibleDays.Ticks - currentSpan.Interval.Ticks < currentSpan.End.TimeOfDay.Ticks)
                {
                    await ScrollWithSmoothDelay(1, currentSpan);
                }
            }
        }

        /// <summary>
        /// Upper limit for the header height; MeasureOverride caps the months view's desired height
        /// with the snapped value.
        /// </summary>
        public double HeaderHeight
        {
            get => (double)GetValue(HeaderHeightProperty);
            set => this.SetValue(HeaderHeightProperty, value);
        }

        /// <summary>
        /// Target of a multi-binding over the item counts of the months view and the appointments
        /// panel; its change callback copies the converted result into ItemsCountProperty.
        /// </summary>
        private int ItemsCountHelper
        {
            get => (int)this.GetValue(ItemsCountHelperProperty);
            set => this.SetValue(ItemsCountHelperProperty, value);
        }

        /// <summary>
        /// Length of one grid cell in ticks, derived from the cell count per day; it is 0 until the
        /// grid exists, and callers check for that before dividing.
        /// </summary>
        private long TicksPerCell
        {
            get
            {
                long ticksPerCell = 0;
                if (DaysViewTimeGrid != null)
                {
                    // TimeOnly.MaxValue.Ticks + 1 is one whole day in ticks, 864,000,000,000. With
                    // 48 cells per day this gives 18,000,000,000 ticks, which is 30 minutes.
                    ticksPerCell = (TimeOnly.MaxValue.Ticks + 1) / DaysViewTimeGrid.CellsPerDay;
                }

                return ticksPerCell;
            }
        }

        /// <summary>
        /// Default 0, so the header gets no height until a value is supplied.
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register(nameof(HeaderHeight), typeof(double), typeof(DaysViewPanel), new PropertyMetadata(0.0));
        /// <summary>
        /// Private helper property; see ItemsCountHelper.
        /// </summary>
        public static readonly DependencyProperty ItemsCountHelperProperty = DependencyProperty.Register(nameof(ItemsCountHelper), typeof(int), typeof(DaysViewPanel), new PropertyMetadata(0, OnItemsCountHelperPropertyChanged));
        /// <summary>
        /// Zoom of the time grid, passed to the grid calculation on each measure; a change
        /// re-measures and re-arranges the panel and also snaps the selection.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register(nameof(ScaleFactor), typeof(double), typeof(DaysViewPanel), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnScaleFactorPropertyChanged));

        /// <summary>
        /// SetCurrentValue updates the value without replacing any binding or local value already
        /// set on ItemsCountProperty.
        /// </summary>
        private static void OnItemsCountHelperPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DaysViewPanel daysViewPanel)
            {
                daysViewPanel.SetCurrentValue(ItemsCountProperty, e.NewValue);
            }
        }

        /// <summary>
        /// Adds change callbacks for this panel type only, by cloning each shared property's
        /// default metadata and extending it, so defaults and options stay as they were.
        /// </summary>
        static DaysViewPanel()
        {
            var daysPropertyMetadata = DaysViewInternalProperties.DaysProperty.DefaultMetadata
                                                                              .Clone()
                                                                              .With(OnDaysPropertyChanged);
            var visibleAreaStartPropertyMetadata = DaysViewInternalProperties.VisibleAreaStartProperty.DefaultMetadata
                                                                              .Clone()
                                                                              .With(OnVisibleAreaStartPropertyChanged);
            // The visible-area height gets the same callback as Days, so a change in height
            // refreshes the selection handler but not the edit handler.
            var displayDayOfWeekNamesPropertyMetadata = DaysViewInternalProperties.VisibleAreaHeightProperty.DefaultMetadata
                                                                              .Clone()
                                                                              .With(OnDaysPropertyChanged);
            DaysViewInternalProperties.DaysProperty.OverrideMetadata(typeof(DaysViewPanel), daysPropertyMetadata);
            DaysViewInternalProperties.VisibleAreaStartProperty.OverrideMetadata(typeof(DaysViewPanel), visibleAreaStartPropertyMetadata);
            DaysViewInternalProperties.VisibleAreaHeightProperty.OverrideMetadata(typeof(DaysViewPanel), displayDayOfWeekNamesPropertyMetadata);
            // Default null; the callback ignores null, so clearing the value never scrolls.
            DaysView.ScrollToOccurrenceProperty.OverrideMetadata(typeof(DaysViewPanel), new PropertyMetadata(null, OnScrollToOccurrencePropertyChanged));
        }

        /// <summary>
        /// Fed by the one-way binding from the ScheduleView that is set up on first measure; each
        /// non-null value scrolls to that occurrence.
        /// </summary>
        private static void OnScrollToOccurrencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (d is DaysViewPanel panel)
                {
                    // The value is stored boxed as a nullable OccurrenceId; the null check above
                    // makes .Value safe here.
                    panel.ScrollToOccurrence(((OccurrenceId?)e.NewValue).Value);
                }
            }
        }

        /// <summary>
        /// See ScaleFactorProperty.
        /// </summary>
        public double ScaleFactor
        {
            get => (double)GetValue(ScaleFactorProperty);
            set => this.SetValue(ScaleFactorProperty, value);
        }

        /// <summary>
        /// A new zoom can change the cell size, so the selection is re-expanded to whole cells of
        /// the new grid.
        /// </summary>
        private static void OnScaleFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DaysViewPanel panel)
            {
                panel.SnapSelectionPeriodToGridIfNecessary();
            }
        }

        /// <summary>
        /// Maps between positions and time spans in the appointments area; created on first measure
        /// and null before that.
        /// </summary>
        public DaysViewViewport DaysViewViewport { get; private set; }
        internal IDaysViewTimeGrid DaysViewTimeGrid => daysViewTimeGrid;

        public override AppointmentsPanel AppointmentsPanel => appointments;

        public override Panel SelectionSurface => appointments;

        public override IOccurrenceIdGenerator OccurrenceIdGenerator { get; }

        protected override ITimePanelHitTest TimePanelHitTest => timePanelHitTest;

        private DaysViewTimeGrid daysViewTimeGrid;
        private DaysViewColumns daysViewColumns;
        private DaysViewRows daysViewRows;

        /// <summary>
        /// Delta is positive when the wheel turns away from the user, giving -3 cells, so the view
        /// moves toward earlier times; turning it toward the user moves later.
        /// </summary>
        private void DaysView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Scroll(-Math.Sign(e.Delta) * ScrollStepInCells);
        }

        /// <summary>
        /// Captures the touched point in appointments-area coordinates and the start of the time
        /// span under it. Returns null when no known panel was hit or no span is under the point,
        /// and callers then skip gesture handling.
        /// </summary>
        private TouchState GetTouchState(TouchEventArgs e)
        {
            TouchState result = null;
            // The hit tester tries each candidate panel, passing each one to the lambda so the
            // touch point is measured in that panel's coordinates.
            var touchedPanel = TimePanelHitTest?.GetPanel(x => e.GetTouchPoint(x).Position);
            if (touchedPanel != null)
            {
                var touchLocation = touchedPanel == this ? TouchLocation.DaysView : TouchLocation.MonthsViewDayHeader;
                var touchPosition = e.GetTouchPoint(SelectionSurface).Position;
                var touchedTimeSpan = AppointmentsPanel.TimeSpanHitTest.GetTimeSpanAtPosition(touchPosition);
                // A touch outside any time span, for example in the time ruler column, produces no
                // state.
                if (touchedTimeSpan != DateTimeSpan.Null)
                {
                    result = new TouchState(touchPosition, touchedTimeSpan.Start, TouchDirection.None, touchLocation);
                }
            }

            return result;
        }

        /// <summary>
        /// A touch down that hits nothing sets the anchor to null, which turns off gesture handling
        /// until the next touch down.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            anchorTouchState = GetTouchState(e);

            base.OnTouchDown(e);
        }

        /// <summary>
        /// Classifies the gesture once, then, for a vertical gesture, scrolls the days area by
        /// whole cells or scrolls the header appointments in steps of 22 units.
        /// </summary>
        protected override void OnTouchMove(TouchEventArgs e)
        {
            if (anchorTouchState != null)
            {
                var currentTouchState = GetTouchState(e);
                if (currentTouchState != null)
                {
                    // The direction is decided only while it is still None; once set it stays
                    // fixed until the touch is released.
                    if (anchorTouchState.Direction == TouchDirection.None)
                    {
                        var deltaX = Math.Abs(currentTouchState.Point.X - anchorTouchState.Point.X);
                        var deltaY = Math.Abs(currentTouchState.Point.Y - anchorTouchState.Point.Y);
                        // Gestures that start on the months-view header are always treated as
                        // vertical; in the days area more than 20 units of vertical movement is
                        // needed, otherwise more than 150 sideways.
                        if (anchorTouchState.Location == TouchLocation.MonthsViewDayHeader || deltaY > touchVerticalDirectionMinDelta)
                        {
                            anchorTouchState = anchorTouchState with { Direction = TouchDirection.Vertical };
                        }
                        else if (deltaX > touchHorizontalDirectionMinDelta)
                        {
                            anchorTouchState = anchorTouchState with { Direction = TouchDirection.Horizontal };
                        }
                    }

                    // Horizontal gestures are not handled while moving; they are resolved as a
                    // swipe when the touch is released.
                    if (anchorTouchState.Direction == TouchDirection.Vertical)
                    {
                        if (anchorTouchState.Location == TouchLocation.DaysView)
                        {
                            // The time difference between the anchor point and the current point,
                            // counted in cells, is the scroll amount. Example with 30-minute
                            // cells: anchor at 10:00 and finger now over 09:00 gives +1 hour,
                            // which is 2 cells, so the view scrolls 2 cells later. The anchor
                            // itself is not moved.
                            var tsHours = anchorTouchState.Start.TimeOfDay - currentTouchState.Start.TimeOfDay;
                            if (TicksPerCell != 0)
                            {
                                var tsTicks = (int)(tsHours.Ticks / TicksPerCell);
                                Scroll(tsTicks);
                            }
                        }
                        else
                        {
                            // 22 units of finger travel make one scroll step, and the cast
                            // truncates toward zero. Example: anchor Y 100, current Y 40 gives
                            // 60/22 = 2 steps.
                            var verticalAppointmentScrollSteps = (int)(((anchorTouchState.Point.Y - currentTouchState.Point.Y) / 22));
                            if (verticalAppointmentScrollSteps != 0)
                            {
                                // Moving the anchor by the steps just applied keeps the leftover
                                // distance, so slow drags build up to the next step. In the
                                // example the anchor Y becomes 100 - 44 = 56.
                                anchorTouchState = anchorTouchState with { Point = new Point(anchorTouchState.Point.X, anchorTouchState.Point.Y - verticalAppointmentScrollSteps * 22) };
                                monthsViewScrollbar.ScrollAppointments(verticalAppointmentScrollSteps);
                            }
                        }
                    }
                }
            }

            base.OnTouchMove(e);
        }

        /// <summary>
        /// A horizontal gesture that ends more than 150 units from its anchor is a swipe: a
        /// leftward swipe (anchor X greater than the end X) moves to the next period, a rightward
        /// one to the previous period.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (anchorTouchState?.Direction == TouchDirection.Horizontal)
            {
                var currentTouchState = GetTouchState(e);
                if (currentTouchState != null)
                {
                    // The release point is hit-tested again, so a swipe that ends over no time
                    // span is ignored.
                    var deltaX = anchorTouchState.Point.X - currentTouchState.Point.X;

                    if (Math.Abs(deltaX) > touchHorizontalDirectionMinDelta)
                    {
                        // Passing -1 sends both navigation methods down their period-changing
                        // branch: GoToNext selects the first day after requesting the next period,
                        // GoToPrevious the last day after requesting the previous one.
                        if (deltaX > 0)
                        {
                            GoToNextDayIndex(-1);
                        }
                        else if (deltaX < 0)
                        {
                            GoToPreviousDayIndex(-1);
                        }
                    }
                }
            }

            // The anchor is cleared on every release, whatever the gesture, so the next touch
            // starts classification over.
            anchorTouchState = null;
            base.OnTouchUp(e);
        }

        /// <summary>
        /// Moves the visible-area start by whole cells and clamps it to the day. Example with
        /// 30-minute cells: start 08:00 and 3 cells gives 09:30; start 00:30 and -3 cells gives
        /// -1:00, which is clamped to 00:00.
        /// </summary>
        private void Scroll(int scrollCells)
        {
            var visibleAreaStart = DaysViewInternalProperties.GetVisibleAreaStart(this).Ticks;
            visibleAreaStart += (scrollCells * TicksPerCell);

            // The clamp keeps the value inside TimeOnly's range; the layout pass later aligns it
            // to the grid and to the visible height.
            var newValue = TimeSpan.FromTicks(Math.Max(0, Math.Min((TimeOnly.MaxValue).Ticks, visibleAreaStart)));
            DaysViewInternalProperties.SetVisibleAreaStart(scheduleView, TimeOnly.FromTimeSpan(newValue));
        }

        /// <summary>
        /// Sets the visible-area start on the ScheduleView to the given time; the clamp keeps the
        /// tick count inside TimeOnly's valid range.
        /// </summary>
        public void ScrollToTime(TimeOnly timeOnly)
        {
            var t = TimeSpan.FromTicks(Math.Max(0, Math.Min((TimeOnly.MaxValue).Ticks, timeOnly.Ticks)));            
            DaysViewInternalProperties.SetVisibleAreaStart(scheduleView, TimeOnly.FromTimeSpan(t));
        }

        /// <summary>
        /// Only an occurrence with the id that also passes the appointments-area filter is used, so
        /// occurrences shown only in the header do not scroll the time area; no match leaves the
        /// view unchanged. Needs the children to exist, since it reads the appointments filter.
        /// </summary>
        public void ScrollToOccurrence(OccurrenceId occurrenceId)
        {
            var firstOccurrence = occurrences
                .Where(occ => occ.Id == occurrenceId && appointments.OccurrenceFilter(occ))
                .FirstOrDefault();

            if (firstOccurrence != null)
            {
                ShowTimeInViewport(TimeOnly.FromDateTime(firstOccurrence.TimeSpan.Start));
            }
        }

        /// <summary>
        /// Places the time in the middle of the visible area, stopping at midnight. Example: 12:00
        /// with a visible height of 4 hours starts the view at 10:00; 01:00 with the same height
        /// starts it at 00:00.
        /// </summary>
        public void CenterTimeInViewport(TimeOnly timeOnly)
        {
            var visibleHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);
            var centerOffset = visibleHeight.Ticks / 2;
            ScrollToTime(TimeOnly.FromTimeSpan(TimeSpan.FromTicks(Math.Max(0, timeOnly.Ticks - centerOffset))));
        }

        /// <summary>
        /// Puts the given time near the top of the visible area.
        /// </summary>
        public void ShowTimeInViewport(TimeOnly timeOnly)
        {
            // One cell of context is left above the time shown. Before the grid exists the time
            // is used without that offset.
            ScrollToTime(TimeOnly.FromTimeSpan(TimeSpan.FromTicks(Math.Max(0, timeOnly.Ticks - (daysViewTimeGrid?.CellTimeSpan.Ticks ?? 0)))));
        }

        /// <summary>
        /// Expands the selected period outward to whole grid cells and writes it back only when the
        /// result differs, so unchanged selections raise no change notification. Does nothing
        /// before the grid exists.
        /// </summary>
        private void SnapSelectionPeriodToGridIfNecessary()
        {
            if (daysViewTimeGrid != null)
            {
                var snapped = daysViewTimeGrid.ExpandTimeSpanToGrid(SelectedPeriod);
                // The snapped value is compared with, and written to, the ScheduleView's selected
                // period.
                if (snapped != ScheduleView.SelectedPeriod)
                    ScheduleView.SelectedPeriod = snapped;
            }
        }

        /// <summary>
        /// Runs once, before the first real measure. The grid, column and row calculators and the
        /// viewport are created first because base.OnFirstMeasure, CreateChildren and
        /// MeasureOverride all use them.
        /// </summary>
        protected override void OnFirstMeasure()
        {
            daysViewTimeGrid = new DaysViewTimeGrid();
            daysViewColumns = new DaysViewColumns(DevicePixelSnap);
            daysViewRows = new DaysViewRows(DevicePixelSnap);

            // The hit tester and the viewport read the layout calculations through lambdas, so
            // they always get the values most recently stored by MeasureOverride instead of copies
            // taken now.
            DaysViewViewport = new DaysViewViewport(
                DevicePixelSnap,
                new DaysViewTimeSpanHitTester(daysViewTimeGrid, () => ScheduleViewProperties.GetHorizontalLayoutCalculations(this), () => ScheduleViewProperties.GetVerticalLayoutCalculations(this)),
                daysViewTimeGrid,
                () => ScheduleViewProperties.GetHorizontalLayoutCalculations(this),
                () => (IDaysViewCellsCalculations)ScheduleViewProperties.GetVerticalLayoutCalculations(this));

            // Every change of the selected period re-measures the selection panel so the
            // highlighted cells follow it.
            ScheduleView.SelectedPeriodChanged += ScheduleView_SelectedPeriodChanged;
            base.OnFirstMeasure();

            // Children are created after the base first-measure logic; the vertical lines panel
            // they include comes from the base class.
            CreateChildren();

            // Bound last because setting up the binding can invoke the change callback at once
            // with the current value, and ScrollToOccurrence needs the appointments panel created
            // above.
            SetBinding(DaysView.ScrollToOccurrenceProperty, new Binding() { Source = ScheduleView, Path = new PropertyPath(DaysView.ScrollToOccurrenceProperty), Mode = BindingMode.OneWay});
        }

        private void ScheduleView_SelectedPeriodChanged(object sender, EventArgs e)
        {
            selectionPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Builds every child, wires their one-way bindings to this panel's properties and adds
        /// them in drawing order. The edit handler must exist before the months view factory and
        /// the appointments panel, which both receive it.
        /// </summary>
        private void CreateChildren()
        {
            var timePanelHitTest = new DaysViewTimePanelHitTest(this);
            // One edit handler is shared by the days area and the header months view; its three
            // events drive the resize highlights, edge auto-scroll and selection updates.
            editOccurrenceHandler = new EditOccurrenceHandler(this, scheduleView);
            editOccurrenceHandler.OccurrenceUpdating += EditOccurrenceHandler_OccurrenceUpdating;
            editOccurrenceHandler.OccurrenceUpdateCancelled += EditOccurrenceHandler_OccurrenceUpdateCancelled;
            editOccurrenceHandler.OccurrenceUpdated += EditOccurrenceHandler_OccurrenceUpdated;
            monthsViewScrollbar = new MonthsViewHeaderScrollbar();
            monthsViewScrollbar.SetBinding(DaysViewInternalProperties.DisplayDayNumbersProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DisplayDayNumbersProperty), Mode = BindingMode.OneWay });
            monthsViewScrollbar.SetBinding(DaysViewInternalProperties.DisplayDayOfWeekNamesProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DisplayDayOfWeekNamesProperty), Mode = BindingMode.OneWay });
            monthsViewScrollbar.ContextMenuOpening += Scrollbar_ContextMenuOpening;
            // The factory receives the shared edit handler; the months view then uses the
            // separately created scroll bar instead of its own.
            monthsView = monthsViewFactory(editOccurrenceHandler);
            monthsView.AttachExternalScrollBar(monthsViewScrollbar);
            timePanelHitTest.MonthsView = monthsView;
            // The field is assigned only after MonthsView is set, so the hit tester is never
            // visible to other code without its months view.
            this.timePanelHitTest = timePanelHitTest;

            // The appointments panel gets the live grid, viewport, row calculator and container
            // collection, plus bindings for visible area, days and day-label options.
            appointments = new DaysViewAppointments(DevicePixelSnap, DaysViewViewport, DaysViewTimeGrid, daysViewRows, appointmentsContainers, editOccurrenceHandler);
            appointments.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty, new Binding { Source = this, Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty), Mode = BindingMode.OneWay });
            appointments.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            appointments.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });
            appointments.SetBinding(DaysViewInternalProperties.DaysProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DaysProperty), Mode = BindingMode.OneWay });
            appointments.SetBinding(DaysViewInternalProperties.DisplayDayNumbersProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DisplayDayNumbersProperty), Mode = BindingMode.OneWay });
            appointments.SetBinding(DaysViewInternalProperties.DisplayDayOfWeekNamesProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DisplayDayOfWeekNamesProperty), Mode = BindingMode.OneWay });
            // The panel's item count is the converter's combination of the header months view's
            // count and the appointments panel's count; it reaches ItemsCountProperty through
            // ItemsCountHelper.
            var itemsCountBinding = new MultiBinding
            {
                Converter = new ItemsCountMultiValueConverter(),
                Bindings =
                {
                    new Binding { Source = monthsView, Path = new PropertyPath(ItemsCountProperty) },
                    new Binding { Source = appointments, Path = new PropertyPath(AppointmentsPanel.ItemsCountProperty) }
                },
                Mode = BindingMode.OneWay
            };
            SetBinding(ItemsCountHelperProperty, itemsCountBinding);

            horizontalHourLines = new HorizontalHourLinesPanel(horizontalLinesItemContainers);
            horizontalHourLines.SetBinding(DaysViewInternalProperties.RowsProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.RowsProperty), Mode = BindingMode.OneWay });

            timeIndicatorsPanel = new TimeIndicatorsPanel();
            timeIndicatorsPanel.SetBinding(DaysViewInternalProperties.RowsProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.RowsProperty), Mode = BindingMode.OneWay });

            daysViewScrollBar = new DaysViewScrollBar();
            currentTimeIndicator = new CurrentTimeIndicator(daysViewTimeGrid, DaysViewViewport);
            currentTimeIndicator.SetBinding(DaysViewInternalProperties.DaysProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DaysProperty), Mode = BindingMode.OneWay });
            currentTimeIndicator.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty, new Binding { Source = this, Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty), Mode = BindingMode.OneWay });
            currentTimeIndicator.SetBinding(ScheduleViewProperties.VerticalLayoutCalculationsProperty, new Binding { Source = this, Path = new PropertyPath(ScheduleViewProperties.VerticalLayoutCalculationsProperty), Mode = BindingMode.OneWay });
            currentTimeIndicator.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            currentTimeIndicator.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });

            daysViewScrollBar.ValueChanged += ScrollBar_ValueChanged;

            // One provider, reading the current visible start and height through lambdas, feeds
            // the selection, working-hours and resize highlight panels.
            var highlightTargetsProvider = new DayViewHighlightTargetsProvider(daysViewTimeGrid, () => DaysViewInternalProperties.GetVisibleAreaStart(this), () => DaysViewInternalProperties.GetVisibleAreaHeight(this));

            daysViewScrollBar.ContextMenuOpening += Scrollbar_ContextMenuOpening;

            selectionHandler = new SelectionHandler(scheduleView, this, ScheduleView);
            selectionPanel = new DaysViewSelectionPanel(highlightTargetsProvider, DaysViewViewport, selectionItemContainers);
            selectionPanel.SetBinding(DaysViewInternalProperties.DaysProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DaysProperty), Mode = BindingMode.OneWay });
            selectionPanel.SetBinding(SelectionPanel.SelectionPeriodProperty, new Binding("SelectedPeriod") { Source = ScheduleView, Mode = BindingMode.OneWay });
            selectionPanel.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            selectionPanel.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });
            selectionPanel.SetBinding(TimePanelProperties.IsSelectionVisibleProperty, new Binding { Source = ScheduleView, Path = new PropertyPath(ScheduleView.IsSelectionVisibleProperty), Mode = BindingMode.OneWay });


            workingHoursPanel = new WorkingHoursPanel(highlightTargetsProvider, DaysViewViewport, selectionItemContainers);
            workingHoursPanel.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            workingHoursPanel.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });
            workingHoursPanel.SetBinding(DaysViewInternalProperties.WorkShiftDefinitionProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.WorkShiftDefinitionProperty), Mode = BindingMode.OneWay });
            workingHoursPanel.SetBinding(DaysViewInternalProperties.DaysProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DaysProperty), Mode = BindingMode.OneWay });

            resizeHighlightPanel = new HighlightPanel(highlightTargetsProvider, DaysViewViewport, selectionItemContainers);
            resizeHighlightPanel.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            resizeHighlightPanel.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });
            // Resolved from the resource tree; FindResource throws if no style with this key is
            // found.
            resizeHighlightPanel.Style = (Style)FindResource("ResizeHighlightPanelStyle");

            daysViewTodayDecorationPanel = new DaysViewTodayDecorationPanel(daysViewTimeGrid);
            daysViewTodayDecorationPanel.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty, new Binding { Source = this, Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty), Mode = BindingMode.OneWay });
            daysViewTodayDecorationPanel.SetBinding(DaysViewInternalProperties.VisibleAreaStartProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaStartProperty), Mode = BindingMode.OneWay });
            daysViewTodayDecorationPanel.SetBinding(DaysViewInternalProperties.VisibleAreaHeightProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.VisibleAreaHeightProperty), Mode = BindingMode.OneWay });
            daysViewTodayDecorationPanel.SetBinding(DaysViewInternalProperties.DaysProperty, new Binding { Source = this, Path = new PropertyPath(DaysViewInternalProperties.DaysProperty), Mode = BindingMode.OneWay });

            // Later children are drawn on top of earlier ones, so working hours and highlights sit
            // at the back, the header and appointments above the grid lines, and the current-time
            // indicator on top of everything.
            Children.Add(workingHoursPanel);
            Children.Add(resizeHighlightPanel);
            Children.Add(selectionPanel);
            Children.Add(timeIndicatorsPanel);
            Children.Add(horizontalHourLines);
            Children.Add(verticalLinesPanel);
            Children.Add(daysViewScrollBar);
            Children.Add(daysViewTodayDecorationPanel);
            Children.Add(monthsView);
            Children.Add(monthsViewScrollbar);
            Children.Add(appointments);
            Children.Add(currentTimeIndicator);
        }

        /// <summary>
        /// Marks the event handled so neither scroll bar shows a context menu.
        /// </summary>
        private void Scrollbar_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The scroll bar's value is a tick count within the day, so it converts directly to the
        /// viewport start time; the layout then runs again for the new position.
        /// </summary>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            DaysView.SetViewportStartTime(ScheduleView, TimeOnly.FromTimeSpan(TimeSpan.FromTicks((long)e.NewValue)));
            InvalidateMeasure();
        }

        /// <summary>
        /// Vertical day separators: their count comes from the column count through a converter,
        /// and the first line is drawn without a leading offset.
        /// </summary>
        protected override VerticalLinesPanel CreateVerticalLinesPanel()
        {
            var verticalLinesPanel = base.CreateVerticalLinesPanel();
            verticalLinesPanel.SetBinding(LinesPanel.LinesCountProperty, new Binding { Source = this, Path = new PropertyPath(TimePanelProperties.ColumnsCountProperty), Converter = DaysPerWeekToVerticalLinesCountConverter.Instance, Mode = BindingMode.OneWay });
            verticalLinesPanel.StartWithOffset = false;
            return verticalLinesPanel;
        }

       
        /// <summary>
        /// Measures in two steps: the header first takes its natural height, capped by
        /// HeaderHeight; then the row remainder is added to it and the appointments area gets the
        /// rest. After that the visible start is aligned to a cell, the viewport is calculated, the
        /// scroll bar is updated and every child is measured with the stored sizes. The panel
        /// always asks for the whole available size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Width must be finite because the column widths are derived from it; an infinite or
            // NaN width throws NotSupportedException. Height is not checked.
            VerifyNotNANOrInfinity(availableSize.Width);

            base.MeasureOverride(availableSize);
            daysViewScrollBar.Measure(availableSize);

            // Horizontal split: snapped scroll bar width on the right, snapped 50-unit ruler on
            // the left, and the rest for the header and appointments, never below 0.
            var scrollBarWidth = DevicePixelSnap.SnapValue(daysViewScrollBar.DesiredSize.Width);
            var timeIndicatorsWidth = DevicePixelSnap.SnapValue(TimeIndicatorsWidth);
            var monthsViewAndApointmentsWidth = Math.Max(0.0, availableSize.Width - scrollBarWidth - timeIndicatorsWidth);
            var days = DaysViewInternalProperties.GetDays(this);
            daysViewTimeGrid.Calculate(days, ScaleFactor);
            // First header measure with unlimited height, to find its natural height.
            monthsView.Measure(new Size(monthsViewAndApointmentsWidth, double.PositiveInfinity));
            // The header height is capped by the snapped HeaderHeight. Example: desired 180 with
            // HeaderHeight 120 gives 120.
            var monthsViewSize = new Size(monthsView.DesiredSize.Width, Math.Min(DevicePixelSnap.SnapValue(HeaderHeight), monthsView.DesiredSize.Height));
            var appointmentsAreaHeight = Math.Max(0.0, availableSize.Height - monthsViewSize.Height);
            DebugHelper.AssertWithoutMessage(DipsUtil.Equal(appointmentsAreaHeight, DevicePixelSnap.SnapValue(appointmentsAreaHeight)));

            measurements.MonthsViewSize = monthsViewSize;
            measurements.AppointmentsAreaSize = new Size(monthsViewAndApointmentsWidth, appointmentsAreaHeight);
            measurements.VerticalLinePanelSize = measurements.AppointmentsAreaSize;
            measurements.DaysViewScrollbarSize = new Size(scrollBarWidth, appointmentsAreaHeight);
            measurements.TimeIndicatorsSize = new Size(timeIndicatorsWidth, appointmentsAreaHeight);

            // Snapping runs after the grid is recalculated for the current days and scale, so the
            // selection matches the cells about to be laid out.
            SnapSelectionPeriodToGridIfNecessary();

            var columnsCalculations = daysViewColumns.Calculate(measurements.AppointmentsAreaSize.Width, daysViewTimeGrid.Days.Count);
            var rowsCalculations = daysViewRows.Calculate(measurements.AppointmentsAreaSize.Height, daysViewTimeGrid.CellsPerDay);

            ScheduleViewProperties.SetHorizontalLayoutCalculations(this, columnsCalculations);
            ScheduleViewProperties.SetVerticalLayoutCalculations(this, rowsCalculations);

            UpdateWorkingHoursInfNecessary();


            // Extra height reported by the row calculator for this area height and cell count; it
            // is given to the header and the appointments area shrinks by the same amount.
            var rowDelta = daysViewRows.GetDelta(appointmentsAreaHeight, daysViewTimeGrid.CellsPerDay);
            DebugHelper.AssertWithoutMessage(DipsUtil.Equal(rowDelta, DevicePixelSnap.SnapValue(rowDelta)));

            // Second header measure, now at the full area width and the enlarged height; all area
            // sizes below are recomputed from it.
            var newMonthsViewAppointmentAreaHeight = monthsViewSize.Height + (DevicePixelSnap.SnapValue(rowDelta));

            monthsViewSize = new Size(monthsViewAndApointmentsWidth, newMonthsViewAppointmentAreaHeight);
            monthsView.Measure(monthsViewSize);
            measurements.MonthsViewSize = monthsViewSize;

            measurements.AppointmentsAreaSize = new Size(measurements.AppointmentsAreaSize.Width, Math.Max(0.0, availableSize.Height - monthsViewSize.Height));
            measurements.DaysViewScrollbarSize = new Size(scrollBarWidth, measurements.AppointmentsAreaSize.Height);
            measurements.MonthsViewScrollbarSize = new Size(scrollBarWidth, monthsViewSize.Height);
            measurements.TimeIndicatorsSize = new Size(timeIndicatorsWidth, measurements.AppointmentsAreaSize.Height);
            measurements.VerticalLinePanelSize = measurements.AppointmentsAreaSize;

            // The visible start is rounded up to the next cell boundary. Example with 30-minute
            // cells: 08:10 has an offset of 10 minutes and becomes 08:30; 08:30 is already aligned
            // and stays as it is.
            var visibleArea = DaysViewInternalProperties.GetVisibleAreaStart(this).Ticks;
            double visibilePerfectStart = visibleArea;
            double gridOffset = visibleArea % daysViewTimeGrid.CellTimeSpan.Ticks;

            if (gridOffset > 0)
            {
                // Rounding up, not down, means an unaligned start never shows a partial cell above
                // the first full row.
                visibilePerfectStart = visibleArea - gridOffset + daysViewTimeGrid.CellTimeSpan.Ticks;
            }

            // The viewport turns the aligned start and the available height into the rows to draw
            // and the actual visible start and height, which are published on the next lines.
            var viewportVisibleArea = DaysViewViewport.Calculate(TimeSpan.FromTicks((long)visibilePerfectStart), measurements.AppointmentsAreaSize.Height);

            DaysViewInternalProperties.SetRows(this, viewportVisibleArea.Rows);
            // The visible area is a subset of appointments area.
            // In case we need to scroll the appoinments, we move the visible area.
            DaysViewInternalProperties.SetVisibleAreaStart(scheduleView, viewportVisibleArea.VisibleAreaStart);
            DaysViewInternalProperties.SetVisibleAreaHeight(scheduleView, viewportVisibleArea.VisibleAreaHeight);

            // The scroll bar works in ticks: thumb size is the visible duration, maximum is the
            // day length minus that duration, value is the visible start.
            daysViewScrollBar.ViewportSize = viewportVisibleArea.VisibleAreaHeight.Ticks;
            daysViewScrollBar.Maximum = TimeOnly.MaxValue.Ticks - viewportVisibleArea.VisibleAreaHeight.Ticks;
            daysViewScrollBar.Value = viewportVisibleArea.VisibleAreaStart.Ticks;
            // When the visible duration covers the whole day the maximum is 0 and the bar is
            // hidden; Hidden rather than Collapsed keeps the space it was measured with.
            daysViewScrollBar.Visibility = daysViewScrollBar.Maximum == 0 ? Visibility.Hidden : Visibility.Visible;

            horizontalHourLines.TimeIndicatorsPanelWidth = timeIndicatorsWidth;

            // Every child is measured with the sizes stored above; the area layers all share the
            // appointments-area size so they line up cell for cell.
            monthsViewScrollbar.Measure(measurements.MonthsViewScrollbarSize);
            daysViewScrollBar.Measure(measurements.DaysViewScrollbarSize);
            timeIndicatorsPanel.Measure(measurements.TimeIndicatorsSize);
            verticalLinesPanel.Measure(measurements.VerticalLinePanelSize);
            horizontalHourLines.Measure(measurements.AppointmentsAreaSize);
            currentTimeIndicator.Measure(measurements.AppointmentsAreaSize);
            selectionPanel.Measure(measurements.AppointmentsAreaSize);
            appointments.Measure(measurements.AppointmentsAreaSize);
            workingHoursPanel.Measure(measurements.AppointmentsAreaSize);
            resizeHighlightPanel.Measure(measurements.AppointmentsAreaSize);
            daysViewTodayDecorationPanel.Measure(measurements.AppointmentsAreaSize);

            // Returns the full available size, so the panel always fills the space it is given.
            return availableSize;
        }

        private void VerifyNotNANOrInfinity(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new NotSupportedException("NAN or Infinity is not supported");
        }

        /// <summary>
        /// Moves the selection to the previous day while keeping its time of day and length. An
        /// index above 0 selects the day before it; 0 or below asks the ScheduleView for the
        /// previous period and then selects the last day the grid holds.
        /// </summary>
        private void GoToPreviousDayIndex(int dayIndex)
        {
            void CalculateNewSelectedPeriodForPrev(int index)
            {
                // The nested helper shifts both ends by whole days. Example: selection Wed
                // 10:00–10:30 and target Tue gives a difference of 1 day, so Tue 10:00–10:30.
                var firstDayOfPreviousPeriod = daysViewTimeGrid.Days[index].TimeSpan.Start.Date;
                var daysDifference = (SelectedPeriod.Start.Date - firstDayOfPreviousPeriod).TotalDays;
                SelectedPeriod = new DateTimeSpan(SelectedPeriod.Start.AddDays(-daysDifference), SelectedPeriod.End.AddDays(-daysDifference));
            }

            try
            {
                // The keyboard passes the index of the day holding the selection; touch swipes
                // pass -1 to force the period change.
                if (dayIndex > 0)
                {
                    //a new day has been selected
                    CalculateNewSelectedPeriodForPrev(dayIndex - 1);
                }
                else
                {
                    // If indexing the days throws ArgumentOutOfRangeException, for example with no
                    // days, the exception is caught below and the selection stays as it was.
                    var raised = this.ScheduleView.TryRaiseDaysViewGoToPreviousPeriodCommand();

                    CalculateNewSelectedPeriodForPrev(daysViewTimeGrid.Days.Count - 1);
                }
            }
            catch (ArgumentOutOfRangeException)
            {

            }
        }

        /// <summary>
        /// Mirror of GoToPreviousDayIndex: a valid index before the last day selects the next day;
        /// -1 or the last index asks for the next period and selects the first day the grid holds,
        /// keeping time of day and length.
        /// </summary>
        private void GoToNextDayIndex(int dayIndex)
        {
            void CalculateNewSelectedPeriodForNext(int index)
            {
                var daysDifference = (daysViewTimeGrid.Days[index].TimeSpan.Start.Date - SelectedPeriod.Start.Date).TotalDays;
                SelectedPeriod = new DateTimeSpan(SelectedPeriod.Start.AddDays(daysDifference), SelectedPeriod.End.AddDays(daysDifference));
            }

            try
            {
                // -1 also arises when GetDayIndex finds no day for the selection start, so a
                // selection outside the shown days moves to the next period.
                if (dayIndex != -1 && dayIndex < daysViewTimeGrid.Days.Count - 1)
                {
                    //a new day has been selected
                    CalculateNewSelectedPeriodForNext(dayIndex + 1);
                }
                else
                {
                    var raised = this.ScheduleView.TryRaiseDaysViewGoToNextPeriodCommand();

                    CalculateNewSelectedPeriodForNext(0);
                }
            }
            catch (ArgumentOutOfRangeException)
            {

            }
        }

        /// <summary>
        /// Arrow-key navigation. Left and Right move the selection between days; Up and Down move
        /// it one cell within the day and scroll when the new cell leaves the visible area. Each
        /// arrow key is marked handled, even when nothing changes.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Left and Right also make the selection visible before moving it.
            if (e.Key == Key.Left)
            {
                this.ScheduleView.IsSelectionVisible = true;
                var dayIndex = daysViewTimeGrid.GetDayIndex(SelectedPeriod.Start);
                GoToPreviousDayIndex(dayIndex);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.ScheduleView.IsSelectionVisible = true;
                var dayIndex = daysViewTimeGrid.GetDayIndex(SelectedPeriod.Start);
                GoToNextDayIndex(dayIndex);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up needs the selection start to fall on a shown day; otherwise only the key is
                // consumed.
                var dayIndex = daysViewTimeGrid.GetDayIndex(SelectedPeriod.Start);
                if (dayIndex >= 0)
                {
                    var cellIndex = daysViewTimeGrid.FindCellIndex(SelectedPeriod.Start.TimeOfDay);
                    // From cell 0 there is no cell above, so the else branch selects the whole
                    // day, midnight to next midnight.
                    if (cellIndex > 0)
                    {
                        var day = daysViewTimeGrid.Days[dayIndex];
                        var newCellIndex = cellIndex - 1;
                        SelectedPeriod = daysViewTimeGrid.GetCellDateTimeSpan(day, newCellIndex);
                        this.ScheduleView.IsSelectionVisible = true;

                        /*
                        when selection is changed on key up/down, visible area is moved automatically
                        since we made period after selection visible for the next step
                        */                        
                        var veaStartTime = DaysViewInternalProperties.GetVisibleAreaStart(this);
                        var veaHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);
                        var veaStartIndex = daysViewTimeGrid.FindCellIndex(veaStartTime.ToTimeSpan());
                        var veaEndIndex = daysViewTimeGrid.FindCellIndex(veaStartTime.ToTimeSpan() + veaHeight.ToTimeSpan());

                        // Scrolls just enough to bring the new cell into view. Example: visible
                        // area starts at cell 16 and the new cell is 15, so Scroll(-1); if the
                        // visible area ends at cell 23 and the new cell is 24, Scroll(2).
                        if (veaStartIndex > newCellIndex)
                        {
                            Scroll(newCellIndex - veaStartIndex);
                        }
                        else if (veaEndIndex < newCellIndex)
                        {
                            // The +1 leaves one cell of context below the new cell.
                            Scroll(newCellIndex - veaEndIndex + 1);
                        }
                    }
                    else
                    {
                        // From the first cell of the day, Up widens the selection to the full day.
                        SelectedPeriod = new DateTimeSpan(SelectedPeriod.Start.Date, SelectedPeriod.Start.Date.AddDays(1));
                        this.ScheduleView.IsSelectionVisible = true;
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                // Down selects the cell that starts where the selection ends. A selection shorter
                // than a day that ends exactly at midnight is in the last cell and stays where it
                // is. A whole-day selection ends at next midnight, so the day is taken one day
                // earlier and its cell 0 is selected. Example: 10:00–10:30 becomes the cell
                // starting at 10:30.
                try
                {
                    //in display mode date time span points to the next day midnight, so it needs adjustment
                    if (!(SelectedPeriod.End == SelectedPeriod.End.Date && SelectedPeriod.Interval.Ticks < TimeSpan.TicksPerDay))
                    {
                        var adjustedDateTime = SelectedPeriod.End;
                        if (SelectedPeriod.Interval.Ticks >= TimeSpan.TicksPerDay)
                        {
                            adjustedDateTime = SelectedPeriod.End.AddDays(-1);
                        }
                        // The cell comes from the end time of day, while the day comes from the
                        // end shifted back for whole-day selections.
                        var cellIndex = daysViewTimeGrid.FindCellIndex(SelectedPeriod.End.TimeOfDay);                        
                        var dayIndex = daysViewTimeGrid.GetDayIndex(adjustedDateTime);
                        if(dayIndex >= 0)
                        {                            
                            SelectedPeriod = daysViewTimeGrid.GetCellDateTimeSpan(daysViewTimeGrid.Days[dayIndex], cellIndex);

                            this.ScheduleView.IsSelectionVisible = true;

                            /*
                            when selection is changed on key up/down, visible area is moved automatically
                            since we made period after selection visible for the next step
                            */
                            var veaStartTime = DaysViewInternalProperties.GetVisibleAreaStart(this);
                            var veaHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);
                            var veaStartIndex = daysViewTimeGrid.FindCellIndex(veaStartTime.ToTimeSpan());
                            var veaEndIndex = daysViewTimeGrid.FindCellIndex(veaStartTime.ToTimeSpan() + veaHeight.ToTimeSpan());

                            // Same scrolling as for Up, except the end test uses <=, so a new cell
                            // at the last visible index also scrolls it up to one cell below the
                            // edge.
                            if (veaStartIndex > cellIndex)
                            {
                                Scroll(cellIndex - veaStartIndex);
                            }
                            else if (veaEndIndex <= cellIndex)
                            {
                                Scroll(cellIndex - veaEndIndex + 1);
                            }                            
                        }
                    }
                }                
                catch (ArgumentOutOfRangeException)
                {

                }
                e.Handled = true;
            }                        
        }

        /// <summary>
        /// Places children using the sizes stored by the last measure: header at top right of the
        /// ruler with its scroll bar beside it, ruler and days scroll bar below the header, and
        /// every area layer sharing the appointments rectangle.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var arrangeInfo = new ArrangeInfo(finalSize, measurements);
            var appointmentsRect = new Rect(arrangeInfo.AppointmentsLocation, measurements.AppointmentsAreaSize);

            var monthsViewRect = new Rect(arrangeInfo.MonthsViewLocation, monthsView.DesiredSize);
            monthsView.Arrange(monthsViewRect);
            monthsViewScrollbar.Arrange(new Rect(new Point(arrangeInfo.MonthsViewLocation.X + monthsViewRect.Width, monthsViewRect.Y), new Size(monthsViewScrollbar.DesiredSize.Width, monthsViewRect.Height)));

            selectionPanel.Arrange(appointmentsRect);
            daysViewScrollBar.Arrange(new Rect(arrangeInfo.ScrollBarLocation, measurements.DaysViewScrollbarSize));
            timeIndicatorsPanel.Arrange(new Rect(arrangeInfo.TimeIndicatorsLocation, measurements.TimeIndicatorsSize));
            horizontalHourLines.Arrange(appointmentsRect);

            verticalLinesPanel.Arrange(appointmentsRect);
            currentTimeIndicator.Arrange(appointmentsRect);
            appointments.Arrange(appointmentsRect);
            resizeHighlightPanel.Arrange(appointmentsRect);
            workingHoursPanel.Arrange(appointmentsRect);
            daysViewTodayDecorationPanel.Arrange(appointmentsRect);

            return finalSize;
        }

        /// <summary>
        /// Derives child positions from the final size and the measured sizes. Example with a ruler
        /// width of 50, header height 120 and scroll bar width 17 in a 1000-wide panel: ruler at
        /// (0,120), header at (50,0), appointments at (50,120), scroll bar at (983,120).
        /// </summary>
        private struct ArrangeInfo
        {
            public ArrangeInfo(Size arrangeSize, MeasureInfo measureInfo)
            {
                var daysViewScrollBarTop = measureInfo.MonthsViewSize.Height;
                var daysViewScrollBarLeft = arrangeSize.Width - measureInfo.DaysViewScrollbarSize.Width;

                TimeIndicatorsLocation = new Point(0, measureInfo.MonthsViewSize.Height);
                ScrollBarLocation = new Point(daysViewScrollBarLeft, daysViewScrollBarTop);
                MonthsViewLocation = new Point(measureInfo.TimeIndicatorsSize.Width, 0);
                AppointmentsLocation = new Point(measureInfo.TimeIndicatorsSize.Width, measureInfo.MonthsViewSize.Height);
            }

            public Point TimeIndicatorsLocation { get; }
            public Point ScrollBarLocation { get; }
            public Point MonthsViewLocation { get; }
            public Point AppointmentsLocation { get; }
        }

        /// <summary>
        /// Tries the appointments area through the base class first; only if that fails is the
        /// header months view asked to add the occurrence.
        /// </summary>
        internal override bool TryAddOccurrence(Occurrence occurrence, bool select)
        {
            bool success = base.TryAddOccurrence(occurrence, select);
            if (!success)
            {
                success = monthsView.TryAddOccurrence(occurrence, select);
            }

            return success;
        }

        /// <summary>
        /// The header is asked only when the base refuses and the occurrence does not pass the
        /// appointments filter, so occurrences that belong to the time area are never sent to the
        /// header.
        /// </summary>
        internal override bool CanAddInlineOccurrence(Occurrence occurrence)
        {
            var canAdd = base.CanAddInlineOccurrence(occurrence);
            if (!canAdd)
            {
                if (!appointments.OccurrenceFilter(occurrence))
                {
                    canAdd = monthsView.CanAddInlineOccurrence(occurrence);
                }
            }
            return canAdd;
        }

        /// <summary>
        /// Both removals always run, since each is evaluated before the ||, so an occurrence
        /// present in both areas is removed from both.
        /// </summary>
        internal override bool RemoveOccurrence(Occurrence occurrence)
        {
            var removedFromThis = base.RemoveOccurrence(occurrence);
            var removedFromHeaderMonthsView = monthsView.RemoveOccurrence(occurrence);
            return removedFromThis || removedFromHeaderMonthsView;
        }

        /// <summary>
        /// The || short-circuits, so the header is searched only when the appointments area does
        /// not contain the occurrence.
        /// </summary>
        internal override bool ContainsOccurrence(Occurrence occurrence)
        {
            return base.ContainsOccurrence(occurrence) || monthsView.ContainsOccurrence(occurrence);
        }

        /// <summary>
        /// Recomputes working periods for the shown days that start at or after today's midnight;
        /// earlier days get none.
        /// </summary>
        private void UpdateWorkingHoursInfNecessary()
        {
            if (workingHoursPanel != null)
            {
                // Each shown day starting today or later is turned into a DateOnly and asked for
                // its working periods under the ScheduleView's shift definition.
                var todayAndTomorrow = daysViewTimeGrid.Days.Where(x => x.TimeSpan.Start >= DateTime.Today).Select(x => DateOnly.FromDateTime(x.TimeSpan.Start)).ToList();

                var calculatedIntervals = todayAndTomorrow
                    .SelectMany(x => workShiftService.GetWorkingHours(ScheduleView.WorkShiftDefinition, x))
                    .ToList();

                // Assigns only when the periods actually differ in order and value, so an
                // unchanged result on each measure does not replace the collection.
                if (workingHoursPanel.HighlightPeriods == null || !workingHoursPanel.HighlightPeriods.SequenceEqual(calculatedIntervals))
                {
                    workingHoursPanel.HighlightPeriods = calculatedIntervals;
                }
            }
        }

        // Has to run every time the VisibleArea changes, not only every time we re-measure the controls.
        private static void OnVisibleAreaStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs baseValue)
        {
            // Refreshes the selection handler at once and the edit handler on the next
            // Render-priority dispatch.
            if (d is DaysViewPanel daysViewPanel)
            {
                daysViewPanel.RefreshSelectionHandler();
                daysViewPanel.RefreshEditHandler();
            }
        }

        /// <summary>
        /// Registered for both Days and VisibleAreaHeight; only the selection handler is refreshed.
        /// </summary>
        private static void OnDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs baseValue)
        {
            if (d is DaysViewPanel daysViewPanel)
            {
                daysViewPanel.RefreshSelectionHandler();
            }
        }


        /// <summary>
        /// Updates selection tracking for the new grid position unless an edit is in progress.
        /// </summary>
        private void RefreshSelectionHandler()
        {
            // Does nothing before the children exist; a null edit handler makes IsEditing == false
            // evaluate false, so no refresh happens then either.
            if (selectionHandler != null)
            {
                // When editing the occurrence, occurrence handler should take over mouse handling.
                if (editOccurrenceHandler?.IsEditing == false)
                {
                    selectionHandler.Refresh();
                }
            }
        }

        /// <summary>
        /// Deferred to Render priority so the edited occurrence is refreshed after the new
        /// positions have been applied; the lambda checks the handler again because it runs later.
        /// </summary>
        private void RefreshEditHandler()
        {
            if (editOccurrenceHandler != null)
            {
                // Make sure to update the occurrence once its position is updated.
                Dispatcher.InvokeAsync(() => editOccurrenceHandler?.Refresh(), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Re-measures the today decoration in both the days area and the header; the null checks
        /// make this a no-op before the first measure.
        /// </summary>
        internal void InvalidateTodayDecoration()
        {
            daysViewTodayDecorationPanel?.InvalidateMeasure();
            monthsView?.InvalidateTodayDecoration();
        }

        /// <summary>
        /// Delays the edge auto-scroll so that a pointer only passing by the edge does not scroll.
        /// </summary>
        private async Task ScrollWithSmoothDelay(int scrollCells, DateTimeSpan originalSpanAtMouse)
        {
            // 100 ms pause; the pointer position is then read again.
            await Task.Delay(100);

            var currentSpan = this.DaysViewViewport.GetTimeSpanAtPosition(Mouse.GetPosition(appointments));

            // Scrolls only if the pointer is still over the same time span it was over before the
            // pause.
            if (originalSpanAtMouse == currentSpan)
            {
                Scroll(scrollCells);
            }
        }

        /// <summary>
        /// Classification of a touch gesture, fixed once one threshold is passed.
        /// </summary>
        private enum TouchDirection
        {
            None,
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Where a gesture started: in the days area, where vertical drags scroll time, or on the
        /// months-view header, where they scroll header appointments.
        /// </summary>
        private enum TouchLocation
        {
            DaysView,
            MonthsViewDayHeader
        }
        
        /// <summary>
        /// Immutable snapshot of a touch: appointments-area point, start of the touched time span,
        /// classified direction and start location; updated with with-expressions.
        /// </summary>
        private record TouchState(Point Point, DateTime Start, TouchDirection Direction, TouchLocation Location);
    }
}
