using OfficeSuite.Organizer.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Controls panel that displays a number of weeks, where each day spans over
    /// its time slot and present its appointments.
    /// It is displayed in ScheduleView.MonthsView in MonthsViewMode.Full mode.
    /// </summary>
    internal class FullMonthsView : MonthsViewPanel
    {
        /// <summary>
        /// How many weeks are visible from beginning of selected month.
        /// Range is from 1 to 20.
        /// </summary>
        int visibleWeeksCount;

        /// <summary>
        /// Stores measure information used in MeasureOverride and ArrangeOverride.
        /// </summary>
        struct MeasureInfo
        {
            public Size ScrollBarSize { get; set; }
        }

        readonly EditOccurrenceHandler editOccurrenceHandler;
        readonly SelectionHandler selectionHandler;

        public static readonly DependencyProperty FirstDayOfWeekProperty =
            DependencyProperty.Register(
                nameof(FirstDayOfWeek),
                typeof(DayOfWeek),
                typeof(FullMonthsView),
                new FrameworkPropertyMetadata(DayOfWeek.Sunday,
                                              FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                              OnFirstDayOfWeekPropertyChanged));

        public DayOfWeek FirstDayOfWeek
        {
            get => (DayOfWeek)GetValue(FirstDayOfWeekProperty);
            set => SetValue(FirstDayOfWeekProperty, value);
        }

        static void OnFirstDayOfWeekPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fullMonths = (FullMonthsView)d;

            var visibleDays = MonthsViewInternalProperties.GetVisibleDays(fullMonths);
            if (visibleDays?.Count > 0)
            {
                //move the displayed days to the new first day of week
                int dayOffset = (DayOfWeek)e.NewValue - (DayOfWeek)e.OldValue;
                try
                {
                    fullMonths.FirstVisibleDay = fullMonths.FirstVisibleDay.AddDays(dayOffset);
                }
                catch (ArgumentOutOfRangeException)
                {
                    //ignore
                }
            }
        }

        /// <summary>
        /// Even though ScheduleView.FirstVisibleDay is the "master" property and the setter 
        /// for this FullMonthsView.FirstVisibleDay setter probably doesn't need to exist at all, this 
        /// Dependency Property must exist in order to be able to bind to it from other service classes.
        /// </summary>
        public static readonly DependencyProperty FirstVisibleDayProperty =
            DependencyProperty.Register(
                nameof(FirstVisibleDay),
                typeof(DateOnly),
                typeof(FullMonthsView),
                new FrameworkPropertyMetadata(DateOnly.MaxValue,
                FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFirstVisibleDayPropertyChanged,

                OnFirstVisibleDayCoerceValue));

        public DateOnly FirstVisibleDay
        {
            get => (DateOnly)GetValue(FirstVisibleDayProperty);
            set => SetValue(FirstVisibleDayProperty, value);
        }

        static void OnFirstVisibleDayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fullMonths = (FullMonthsView)d;
            fullMonths.GoToDate(fullMonths.FirstVisibleDay);
        }

        internal static object OnFirstVisibleDayCoerceValue(DependencyObject d, object baseValue)
        {
            var fullMonths = (FullMonthsView)d;
            // The value is always stored rounded back to a FirstDayOfWeek, so the view always
            // starts on a week boundary.
            return ((DateOnly)baseValue).RoundDateToFirstDayOfWeek(fullMonths.FirstDayOfWeek);
        }

        static FullMonthsView()
        {
            // The clone keeps the default metadata's settings and only adds the change callback.
            // It is registered on MonthsViewPanel, which is why the callback checks for
            // FullMonthsView.
            var visibleDaysMetadata = MonthsViewInternalProperties.VisibleDaysProperty.DefaultMetadata.Clone();
            var newMetadata = visibleDaysMetadata.With(OnVisibleDaysPropertyChanged);
            MonthsViewInternalProperties.VisibleDaysProperty.OverrideMetadata(typeof(MonthsViewPanel), newMetadata);
        }

        readonly ScheduleView scheduleView;

        public FullMonthsView(ScheduleView scheduleView,
                              ObservableCollection<Occurrence> items,
                              ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesItemContainers,
                              ItemContainerGenerator<int, Border>.DetachedItemContainerCollection horizontalLinesItemContainers,
                              ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.DetachedItemContainerCollection daysOfWeekHeaderItemContainers,
                              ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection selectionItemContainers,
                              ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers,
                              IOccurrenceIdGenerator occurrenceIdGenerator)
                       : base(MonthsViewMode.Full,
                              items,
                              verticalLinesItemContainers,
                              horizontalLinesItemContainers,
                              daysOfWeekHeaderItemContainers,
                              selectionItemContainers,
                              appointmentsContainers,
                              occurrenceIdGenerator)
        {
            MouseWheel += MonthsView_MouseWheel;
            editOccurrenceHandler = new EditOccurrenceHandler(this, scheduleView);
            editOccurrenceHandler.OccurrenceUpdated += EditOccurrenceHandler_OccurrenceUpdated;
            selectionHandler = new SelectionHandler(scheduleView, this, scheduleView);
            this.scheduleView = scheduleView;
        }

        #region Panel's Children

        /// <summary>
        /// Scroll bar for changing week.
        /// </summary>
        MonthsViewScrollBar monthsViewScrollBar;

        /// <summary>
        /// Initial settings for measure
        /// </summary>
        MeasureInfo measureInfo;

        bool childrenCreated;

        protected override MonthsViewAppointments CreateMonthsViewAppointments(IMonthsViewTimeService monthsViewTimeService,
                                                                               ObservableCollection<Occurrence> items,
                                                                               ITimeSpanHitTest timeSpanHitTest,
                                                                               ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers)
        {
            var monthsViewAppointments = new MonthsViewAppointments(monthsViewTimeService,
                                                                    items,
                                                                    timeSpanHitTest,
                                                                    appointmentsContainers,
                                                                    editOccurrenceHandler);
            monthsViewAppointments.SetBinding(MonthsViewAppointments.SlotsTopMarginProperty,
                                              new Binding()
                                              {
                                                  Source = this,
                                                  Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty),
                                                  Converter = new InlineConvertor<bool, double>(x => x ? 30 : 0, 0),
                                                  Mode = BindingMode.OneWay
                                              });
            return monthsViewAppointments;
        }

        private DateTimeSpan GetFullDays(DateTimeSpan dateTimeSpan)
        {
            long endDateTicks, startDateTicks;
            // An end that falls inside a day is rounded up to the next midnight, while an end
            // exactly at midnight is kept. For example, Mon 10:00 to Tue 14:00 becomes Mon 00:00
            // to Wed 00:00.
            if (dateTimeSpan.End.Date.Ticks != dateTimeSpan.End.Ticks)
                endDateTicks = dateTimeSpan.End.Date.Ticks + TimeSpan.TicksPerDay;
            else endDateTicks = dateTimeSpan.End.Ticks;

            startDateTicks = dateTimeSpan.Start.Date.Ticks;
            // If rounding up would pass DateTime.MaxValue, the end is pinned there and the start
            // is set back by the span's original length.
            if (endDateTicks > DateTime.MaxValue.Ticks)
            {
                endDateTicks = DateTime.MaxValue.Ticks;
                startDateTicks = endDateTicks - dateTimeSpan.Interval.Ticks;
            }

            var start = new DateTime(startDateTicks);
            var end = new DateTime(endDateTicks);
            return new DateTimeSpan(start, end);
        }

        protected internal override int VisibleWeeksCountCoerceValue(int value)
        {
            // Keeps the week count within 1 to 20.
            return Math.Max(1, Math.Min(20, value));
        }

        private void EditOccurrenceHandler_OccurrenceUpdated(object sender, OccurrenceUpdateEventArgs e)
        {
            // After an edit, the selection expands to the whole days the occurrence covers.
            var args = new SelectionPeriodChangedEventArgs(
                    TimePanel.SelectionPeriodChangedEvent, GetFullDays(e.Occurrence.TimeSpan));
            RaiseEvent(args);
        }

        /// <summary>
        /// Scrolls weeks along with appointments as opposed to just change appointments properties.
        /// </summary>
        /// <param name="weeks">How many weeks to scroll.</param>
        void ScrollWeeks(int weeks)
        {
            var oldShownDates = MonthsViewInternalProperties.GetVisibleDays(this);

            //change dates and get new dates property UI to refresh
            AddWeeks(weeks);
            var newShownDates = MonthsViewInternalProperties.GetVisibleDays(this);

            //adjust selection and anchor as well
            if (oldShownDates.Count > 0 && newShownDates.Count > 0)
            {
                // Selection and anchor shift by the same amount the view moved, so they stay on
                // the same cells.
                var diffOffset = newShownDates[0].Start - oldShownDates[0].Start;

                MoveSelection(diffOffset, SelectedPeriod.Start, SelectedPeriod.Interval);
                selectionHandler.MoveAnchor(diffOffset);
            }
        }

        private void MonthsView_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Wheel down (negative delta) moves one week forward, and wheel up moves one week
            // back.
            ScrollWeeks(e.Delta < 0 ? 1 : -1);
        }

        DateTimeSpan touchAnchorFirstWeekDay;

        protected override void OnTouchMove(TouchEventArgs e)
        {
            var localInternalAnchor = GetSpanAtPoint(x => e.GetTouchPoint(x).Position, out _);

            if (localInternalAnchor != DateTimeSpan.Null)
            {
                //find the first date of the spanning week, where current point is
                var currentTouchedFirstWeekDay = FirstWeekDayAtSpan(localInternalAnchor);

                if (currentTouchedFirstWeekDay != DateTimeSpan.Null)
                {
                    //calculate how much time our visiblePeriod must be moved 
                    // in order for the new touched point to be the first in the FirstWeekDays
                    var offset = touchAnchorFirstWeekDay.Start - currentTouchedFirstWeekDay.Start;
                    if (offset != TimeSpan.Zero)
                    {
                        // Only whole weeks scroll, because the cast truncates toward zero. Drags
                        // shorter than a week are ignored until the finger crosses a week row.
                        int weeksOffset = (int)(offset.TotalDays / 7);
                        if (weeksOffset != 0)
                        {
                            //move the period for weeksOffset number of weeks
                            AddWeeks(weeksOffset);

                            //fix the anchors to the new position so that the period stops moving
                            //as the user's finger is on the same position on the selection as it was before the move
                            this.touchAnchorFirstWeekDay = new DateTimeSpan(
                                currentTouchedFirstWeekDay.Start.AddDays(7 * weeksOffset),
                                currentTouchedFirstWeekDay.End.AddDays(7 * weeksOffset));
                        }
                    }
                }
            }

            base.OnTouchMove(e);
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            var localInternalAnchor = GetSpanAtPoint(x => e.GetTouchPoint(x).Position, out _);

            //if a day is touched, store the first day of its week
            if (localInternalAnchor != DateTimeSpan.Null)
            {
                // If the touch lands outside any day, the anchor is left unchanged.
                touchAnchorFirstWeekDay = FirstWeekDayAtSpan(localInternalAnchor);
            }

            base.OnTouchDown(e);
        }

        private static void OnVisibleDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs baseValue)
        {
            // The callback also fires for other MonthsViewPanel types, and this code only handles
            // this one.
            if (d is FullMonthsView fullMonths)
            {
                fullMonths.RefreshEditHandler();

                fullMonths.RefreshSelectionHandler();
            }
        }

        void RefreshSelectionHandler()
        {
            // While an occurrence is being edited, the selection is not refreshed.
            if (selectionHandler != null && editOccurrenceHandler?.IsEditing == false)
                selectionHandler.Refresh();
        }

        /// <summary>
        /// Editing occurrence handler adds edit container as a visual child to canvas. Because WPF doesn't invalidate visual tree,
        /// we need to do it manually.
        /// Because some UI elements don't update immediately, this method uses Dispatcher to wait for UI to be updated. 
        /// </summary>
        void RefreshEditHandler()
        {
            if (editOccurrenceHandler != null)
            {
                // Loaded priority runs the refresh after layout has caught up with the new visible
                // days.
                Dispatcher.InvokeAsync((Action)(() =>
                {
                    editOccurrenceHandler?.Refresh();
                }), DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Offsets the currently selected period with the given value. If the selected period is scrolled out of the 
        /// visible period, this method scrolls the calendar so as to show the selected period.
        /// </summary>
        /// <param name="value">Offset applied to the last selected day.</param>
        private void AdjustSelectionPeriod(TimeSpan value)
        {
            // Arrow keys move from the last day of the selection and collapse it to one day. For
            // example, a selection of Mon to Wed (ending Thu 00:00) starts from Wed.
            var shownSelectedStart = new DateTime(SelectedPeriod.End.Ticks - TimeSpan.TicksPerDay);

            MoveSelection(value, shownSelectedStart, TimeSpan.FromDays(1));
            ScheduleView.IsSelectionVisible = true;

            var visibleDays = MonthsViewInternalProperties.GetVisibleDays(this);
            if (visibleDays != null && visibleDays.Count > 0)
            {
                var beginType = visibleDays[0].Start;

                // Determine if the selection is displayed before the start of the current view
                if (visibleDays[0].Start > SelectedPeriod.Start)
                {
                    //get complete weeks offset
                    var timeDifference = SelectedPeriod.Start - beginType;
                    // The difference is negative here, so Floor rounds toward earlier weeks. For
                    // example, a selection starting 3 days before the view gives -3/7, which
                    // floors to -1 week.
                    int weeksDifferenceFloor = (int)Math.Floor(timeDifference.TotalDays / 7);

                    //add complete weeks 
                    //change FirstVisibleDay
                    AddWeeks(weeksDifferenceFloor);
                }
                else if (visibleDays[^1].End <= SelectedPeriod.Start) // Determine if the selection is after the end
                {
                    // The selected day itself counts, hence the extra day. For example, in a
                    // 5-week view, a start 35 days after the first visible day gives 36 days,
                    // which rounds up to 6 weeks, so the view scrolls forward 6 - 5 = 1 week.
                    var extraDays = SelectedPeriod.Start - beginType + TimeSpan.FromDays(1);
                    var weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);

                    var weeksDifferenceCeiling = (int)Math.Ceiling(extraDays.TotalDays / 7);

                    //add complete weeks 
                    //change FirstVisibleDay
                    AddWeeks(weeksDifferenceCeiling - weeksCount);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handler runs first, and arrow keys are then marked as handled here.
            base.OnKeyDown(e);

            if (e.Key == Key.Left)
            {
                AdjustSelectionPeriod(TimeSpan.FromDays(-1));
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                AdjustSelectionPeriod(TimeSpan.FromDays(1));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                AdjustSelectionPeriod(TimeSpan.FromDays(-7));
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                AdjustSelectionPeriod(TimeSpan.FromDays(7));
                e.Handled = true;
            }
        }

        #endregion Panel's Children
        #region Private Methods

        private void CreateChildren()
        {
            //1. Scroll bar
            monthsViewScrollBar = new MonthsViewScrollBar();
            monthsViewScrollBar.ValueChanged += ScrollBar_ValueChanged;
            monthsViewScrollBar.ContextMenuOpening += MonthsViewScrollBar_ContextMenuOpening;

            Children.Add(monthsViewScrollBar);
        }

        private void MonthsViewScrollBar_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled suppresses the scroll bar's own context menu.
            e.Handled = true;
        }

        /// <summary>
        /// Change weeks when scroll bar value is changed.
        /// </summary>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Both dates are counted as whole days since 0001-01-01, which is the same scale as
            // DateOnly.DayNumber.
            var todayDays = DateTime.Today.Ticks / TimeSpan.TicksPerDay;
            var oldDaysUntilMonth = (FirstVisibleDay.DayNumber - todayDays) / 7;

            // 52 is the scroll bar value of today's week, so this is how many weeks the thumb
            // moved from where MeasureOverride last put it. For example, if FirstVisibleDay is 14
            // days after today, measure sets Value to 54. Dragging to 56 gives 52 + 2 - 56 = -2,
            // and the view scrolls 2 weeks forward.
            // The scroll bar keeps its Value within Minimum..Maximum, so the expected value is
            // limited the same way.
            var shownValue = Math.Max(monthsViewScrollBar.Minimum, Math.Min(monthsViewScrollBar.Maximum, 52 + oldDaysUntilMonth));
            int offset = (int)shownValue - (int)e.NewValue;
            if (offset != 0)
            {
                ScrollWeeks(-offset);
            }
        }

        /// <summary>
        /// Calculates the days displayed from the given first visible day.
        /// </summary>
        /// <param name="firstVisibleDay">Required new FirstVisibleDay</param>
        /// <returns>
        /// A whole-day span for each displayed day.
        /// </returns>
        private List<DateTimeSpan> CalculateVisibleDays(DateOnly firstVisibleDay)
        {
            var daysCount = VisibleWeeksCount * 7;
            // The first day is pulled back so the last of the VisibleWeeksCount * 7 days still
            // exists. For example, with 5 weeks, 35 days must fit up to DateOnly.MaxValue.
            if (firstVisibleDay.DayNumber + daysCount - 1 > DateOnly.MaxValue.DayNumber)
                firstVisibleDay = DateOnly.FromDayNumber(DateOnly.MaxValue.DayNumber - daysCount + 1);
            var tmpDateTime = firstVisibleDay.ToDateTime(TimeOnly.MinValue);
            var shownDates = new List<DateTimeSpan>(daysCount);
            for (int i = 0; i < VisibleWeeksCount; ++i)
            {
                var weekShownDates = new List<DateTimeSpan>();
                for (int dayOfWeek = 0; dayOfWeek < 7; ++dayOfWeek)
                {
                    var remainingDayPeriod = new DateTimeSpan(tmpDateTime.StartOfDay(), tmpDateTime.EndOfDay());
                    weekShownDates.Add(remainingDayPeriod);
                    shownDates.Add(remainingDayPeriod);

                    // At DateTime.MaxValue.Date the day is not advanced, because AddDays would
                    // throw there.
                    if (tmpDateTime != DateTime.MaxValue.Date)
                        tmpDateTime = tmpDateTime.AddDays(1);
                }
            }

            return shownDates;
        }

        private void MoveSelection(TimeSpan offset, DateTime start, TimeSpan interval)
        {
            // The start is clamped to [0, MaxValue - interval], so the end computed next never
            // overflows DateTime and the length is always preserved.
            var selectedStartNew = Math.Min(Math.Max(start.Ticks + offset.Ticks, 0), DateTime.MaxValue.Ticks - interval.Ticks);
            var selectedEndNew = selectedStartNew + interval.Ticks;

            SelectedPeriod = new DateTimeSpan(new DateTime(selectedStartNew), new DateTime(selectedEndNew));
        }

        /// <summary>
        /// Adds or subtracts given weeks count from FirstVisibleDay
        /// </summary>
        private void AddWeeks(int weeks)
        {
            // This expects at least one visible day and reads the start of the first one.
            var view = MonthsViewInternalProperties.GetVisibleDays(this)[0].Start;
            int dayNumber = (int)(view.Ticks / TimeSpan.TicksPerDay);

            int newDayNumber = dayNumber + weeks * 7;
            if (newDayNumber > DateOnly.MaxValue.DayNumber)
            {
                // keep the first visible day within the last week
                newDayNumber = DateOnly.MaxValue.DayNumber - 7 + newDayNumber % 7;
            }
            else if (newDayNumber < DateOnly.MinValue.DayNumber)
            {
                // do not go beyond the limits
                newDayNumber = dayNumber;
            }

            var newDate = DateOnly.FromDayNumber(newDayNumber);

            FirstVisibleDay = newDate;
        }

        void GoToDate(DateOnly date)
        {
            var firstVisibleDate = date.RoundDateToFirstDayOfWeek(FirstDayOfWeek);

            var firstVisibleDays = CalculateVisibleDays(firstVisibleDate);
            MonthsViewInternalProperties.SetVisibleDays(this, firstVisibleDays);
        }

        protected override void SetVisibleDays(IReadOnlyList<DateTimeSpan> days)
        {
            base.SetVisibleDays(days);

            if (days != null && days.Count > 0)
            {
                // Copies the first visible day back to the ScheduleView.
                MonthsView.SetFirstVisibleDay(scheduleView, DateOnly.FromDateTime(days[0].Start));
            }
        }

        protected override void VisibleWeeksCountChanged(int oldValue)
        {
            var shownDatesCount = MonthsViewInternalProperties.GetVisibleDays(this).Count;
            var shownWeekCount = shownDatesCount / 7;
            // Visible days are rebuilt only when their count no longer matches VisibleWeeksCount.
            if (VisibleWeeksCount != shownWeekCount)
            {
                GoToDate(FirstVisibleDay);
            }
        }

        #endregion Private Methods
        #region MeasureArrange

        protected override Size MeasureOverride(Size availableSize)
        {
            // Create children 
            if (!childrenCreated)
            {
                // The scroll bar is created on the first measure, once, so it exists before it is
                // measured below.
                CreateChildren();
                childrenCreated = true;
            }

            // The new count is pushed to the ScheduleView only when it has changed since the last
            // measure.
            if (VisibleWeeksCount != visibleWeeksCount)
            {
                visibleWeeksCount = VisibleWeeksCount;
                MonthsView.SetVisibleWeeksCount(scheduleView, visibleWeeksCount);
            }

            // Measure scroll bar to find out it's ScrollBarSize
            monthsViewScrollBar.ViewportSize = VisibleWeeksCount;
            monthsViewScrollBar.Minimum = 0;
            monthsViewScrollBar.Maximum = 104; //2 years
            var todayDays = DateTime.Today.Ticks / TimeSpan.TicksPerDay;
            var oldDaysUntilMonth = (FirstVisibleDay.DayNumber - todayDays) / 7;
            // Value is set with the same formula ScrollBar_ValueChanged uses, so the change event
            // this raises works out to an offset of 0 and does not scroll. With Minimum 0 and
            // Maximum 104, the thumb covers about 52 weeks either side of today.
            monthsViewScrollBar.Value = 52 + oldDaysUntilMonth;
            monthsViewScrollBar.Measure(availableSize);
            var scrollBarWidth = DevicePixelSnap.SnapValue(monthsViewScrollBar.DesiredSize.Width);
            // Clamped at 0 so a panel narrower than the scroll bar never gets a negative width.
            var availableWeeksWidth = Math.Max(0, availableSize.Width - scrollBarWidth);
            var availableWeeksSize = new Size(availableWeeksWidth, availableSize.Height);
            // Save measure info for ArrangeOverride
            measureInfo = new MeasureInfo
            {
                ScrollBarSize = new Size(scrollBarWidth, availableSize.Height)
            };

            // Measure panels
            var weeksSize = base.MeasureOverride(availableWeeksSize);

            // Calculate MonthsView size
            var panelSize = new Size(
                weeksSize.Width + scrollBarWidth,
                weeksSize.Height);

            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The scroll bar sits at the right edge, and the weeks get the remaining width.
            var weeksWidth = arrangeBounds.Width - measureInfo.ScrollBarSize.Width;
            var weeksSize = new Size(weeksWidth, arrangeBounds.Height);
            var scrollBarPosition = new Point(weeksWidth, 0);
            monthsViewScrollBar.Arrange(new Rect(scrollBarPosition, measureInfo.ScrollBarSize));

            // Arrange calendar canvases
            var calendarSize = base.ArrangeOverride(weeksSize);

            //Calculate panel size
            var panelSize = new Size(
                calendarSize.Width + measureInfo.ScrollBarSize.Width,
                calendarSize.Height);

            return panelSize;
        }

        #endregion MeasureArrange
    }
}
