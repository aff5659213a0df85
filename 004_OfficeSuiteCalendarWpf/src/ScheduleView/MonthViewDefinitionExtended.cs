/*
 * Extends the month view so its visible range can move by whole weeks and titles that range with
 * one or two month names. Start and end are shifted together by PreviousPositionDelta, rounded to
 * whole weeks. This happens when a range longer than 28 days is already visible and either
 * ManualMove is set or the range starts mid-month. Otherwise the base month calculation applies.
 * DoesMonthEndWithinOneWeek reads LocalizationService and helps decide both the range and the
 * title, so the service must be set before those paths run.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.ScheduleView
{
    public class MonthViewDefinitionExtended : MonthViewDefinition
    {
        public static readonly DependencyProperty VisibleRangeProperty;
        public static readonly DependencyProperty CurrentDateProperty;

        public static readonly DependencyProperty PreviousPositionDeltaProperty;

        public static readonly DependencyProperty LocalizationServiceProperty;

        static MonthViewDefinitionExtended()
        {
            VisibleRangeProperty = DependencyProperty.Register("VisibleRange", typeof(DateSpan), typeof(MonthViewDefinitionExtended));
            CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(MonthViewDefinitionExtended));
            PreviousPositionDeltaProperty = DependencyProperty.Register("PreviousPositionDelta", typeof(int), typeof(MonthViewDefinitionExtended));
            LocalizationServiceProperty = DependencyProperty.Register("LocalizationService", typeof(ILocalizationService), typeof(MonthViewDefinitionExtended));

            // Raises the MinTimeRulerExtent default to 400 for this view type only.
            ViewDefinitionBase.MinTimeRulerExtentProperty.OverrideMetadata(typeof(MonthViewDefinitionExtended), new FrameworkPropertyMetadata(400d));
        }

        /// <summary>
        /// Date seen on the last read of Direction; it is compared with CurrentDate on the next
        /// read.
        /// </summary>
        private DateTime previousDateTime;

        /// <summary>
        /// Last Previous or Next result; GetDayDiff falls back to it when the current direction is
        /// neither.
        /// </summary>
        private Direction previousDirection;

        /// <summary>
        /// Reading this has side effects. It compares CurrentDate with the date seen on the last
        /// read and stores CurrentDate for the next read. It also records any Previous or Next
        /// result. An unchanged date gives None and keeps the recorded direction.
        /// </summary>
        protected Direction Direction
        {
            get
            {
                DateTime dateTime = this.CurrentDate;

                Direction result;

                if (previousDateTime > dateTime)
                {
                    result = Direction.Previous;

                    previousDirection = result;
                }
                else if (previousDateTime < dateTime)
                {
                    result = Direction.Next;

                    previousDirection = result;
                }
                else
                {
                    result = Direction.None;
                }

                previousDateTime = dateTime;

                return result;
            }
        }

        public ILocalizationService LocalizationService
        {
            get
            {
                return (ILocalizationService)GetValue(LocalizationServiceProperty);
            }
            set
            {
                SetValue(LocalizationServiceProperty, value);
            }
        }

        public DateSpan VisibleRange
        {
            get
            {
                return (DateSpan)GetValue(VisibleRangeProperty);
            }
            set
            {
                SetValue(VisibleRangeProperty, value);
            }
        }

        public int PreviousPositionDelta
        {
            get
            {
                return (int)GetValue(PreviousPositionDeltaProperty);
            }
            set
            {
                SetValue(PreviousPositionDeltaProperty, value);
            }
        }

        public DateTime CurrentDate
        {
            get
            {
                return (DateTime)GetValue(CurrentDateProperty);
            }
            set
            {
                this.SetValue(CurrentDateProperty, value);
            }
        }

        /// <summary>
        /// Gives 7 for Next and -7 for Previous; for any other value it repeats the lookup with the
        /// last recorded direction.
        /// </summary>
        private int GetDayDiff(Direction direction)
        {
            if (direction == Direction.Next)
            {
                return 7;
            }

            if (direction == Direction.Previous)
            {
                return -7;
            }

            return GetDayDiff(this.previousDirection);
        }

        protected override DateTime GetVisibleRangeStart(DateTime dateTime, System.Globalization.CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            // The base month layout is used when no range exists yet, when the range is 28 days or
            // shorter, or when the move is not manual and the range starts on day 1 or in its
            // month's last week.
            if (VisibleRange == null ||
                VisibleRange.Duration() <= TimeSpan.FromDays(28) ||
                (!ManualMove && (VisibleRange.Start.Day == 1 || DoesMonthEndWithinOneWeek(VisibleRange.Start))))
            {
                return base.GetVisibleRangeStart(dateTime, culture, firstDayOfWeek);
            }

            // The delta is rounded toward zero to whole weeks, because C# % keeps the dividend's
            // sign. For example, 10 gives 7, -10 gives -7, and 6 gives 0, which leaves the start
            // unchanged.
            return VisibleRange.Start.AddDays(PreviousPositionDelta - (PreviousPositionDelta % 7));

        }

        protected override DateTime GetVisibleRangeEnd(DateTime dateTime, System.Globalization.CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            if (VisibleRange == null ||
                VisibleRange.Duration() <= TimeSpan.FromDays(28) ||
                (!ManualMove &&
                    (VisibleRange.Start.Day == 1 || DoesMonthEndWithinOneWeek(VisibleRange.Start))))
            {
                return base.GetVisibleRangeEnd(dateTime, culture, firstDayOfWeek);
            }

            // The end moves by the same whole-week amount as the start, so the range keeps its
            // length.
            return VisibleRange.End.AddDays(PreviousPositionDelta - (PreviousPositionDelta % 7));

        }

        /// <summary>
        /// True when the date plus six days falls in the next month, counted with the localization
        /// culture's calendar. In a 30-day month, day 25 gives 31 &gt; 30 (true), while day 24
        /// gives 30 (false).
        /// </summary>
        private bool DoesMonthEndWithinOneWeek(DateTime date)
        {
            var month = LocalizationService.CultureInfo.Calendar.GetMonth(date);
            var year = LocalizationService.CultureInfo.Calendar.GetYear(date);
            var dayOfMonth = LocalizationService.CultureInfo.Calendar.GetDayOfMonth(date);
            var daysInMonth = LocalizationService.CultureInfo.Calendar.GetDaysInMonth(year, month);

            return (dayOfMonth + 6) > daysInMonth;
        }

        protected override string FormatVisibleRangeText(IFormatProvider formatInfo, DateTime rangeStart, DateTime rangeEnd, DateTime currentDate)
        {
            // A range starting on day 1 is titled with that month and year.
            if (rangeStart.Day == 1)
            {
                return rangeStart.ToString("MMMM yyyy", formatInfo);
            }
            else if (DoesMonthEndWithinOneWeek(rangeStart))
            {
                // A start in the last week of its month names only the following month; for
                // example, a start on day 26 of a 31-day month is titled with the next month.
                return rangeStart.AddMonths(1).ToString("MMMM yyyy", formatInfo);
            }

            // Otherwise both months are named, with the year taken from the second one; a
            // mid-December start shows December, then January with the following year.
            return rangeStart.ToString("MMMM", formatInfo) + " - " + rangeStart.AddMonths(1).ToString("MMMM yyyy", formatInfo);
        }
    }
}
