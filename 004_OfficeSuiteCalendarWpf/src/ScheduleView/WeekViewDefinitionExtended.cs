/*
 * Builds week view titles from the range start and adds a work-week view limited to the culture's
 * weekdays. WeekRange sets how many days the title covers: seven by default and five for the work
 * week. The work week runs from the first weekday after the preceding weekend up to the next
 * weekend day.
 */
using System;
using System.Globalization;
using System.Windows;
using Telerik.Windows.Controls;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ScheduleView.Extensions;

namespace OfficeSuite.Calendar.Wpf.ScheduleView
{
    public class WeekViewDefinitionExtended : WeekViewDefinition
    {
        public static readonly DependencyProperty LocalizationServiceProperty = DependencyProperty.Register("LocalizationService", typeof(ILocalizationService), typeof(WeekViewDefinitionExtended));

        /// <summary>
        /// Days covered by the title; subclasses set it in their constructors.
        /// </summary>
        protected int WeekRange;

        public ILocalizationService LocalizationService
        {
            get
            {
                return (ILocalizationService)(GetValue(LocalizationServiceProperty));
            }
            set
            {
                SetValue(LocalizationServiceProperty, value);
            }
        }

        public WeekViewDefinitionExtended()
        {
            WeekRange = 7;
        }

        protected override string FormatVisibleRangeText(IFormatProvider formatInfo, DateTime rangeStart, DateTime rangeEnd, DateTime currentDate)
        {
            // The title end is derived from the start and WeekRange, not from rangeEnd. With 7, a
            // start on day 3 gives "03 - 9" plus month and year, and a start on day 29 of a 30-day
            // month names both months.
            var rangeEndDate = rangeStart.AddDays(WeekRange - 1);

            if (rangeStart.Month != rangeEndDate.Month)
            {
                return rangeStart.ToString("d MMMM", formatInfo) + " - " + rangeEndDate.ToString("d MMMM yyyy", formatInfo);
            }

            return rangeStart.ToString("dd", formatInfo) + " - " + rangeEndDate.ToString("d MMMM yyyy", formatInfo);
        }
    }

    public class WorkWeekViewDefinition : WeekViewDefinitionExtended
    {
        public WorkWeekViewDefinition() : base()
        {
            WeekRange = 5;
        }

        /// <summary>
        /// Steps back over any weekend days, then back over weekdays until it reaches a weekend
        /// day, and returns the day after. With a Saturday–Sunday weekend, Wednesday steps back to
        /// Sunday and returns Monday. Sunday first steps back to Friday, then to the prior Sunday,
        /// and also returns that Monday. The loops end only if the culture marks at least one day
        /// as weekend and at least one as not.
        /// </summary>
        protected override DateTime GetVisibleRangeStart(DateTime dateTime, CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {

            var currentDate = dateTime;


            while (culture.IsWeekend(currentDate.DayOfWeek) == WeekendCultureInfoExtensions.WeekdayState.Weekend)
            {
                currentDate = currentDate.AddDays(-1);
            }

            while (culture.IsWeekend(currentDate.DayOfWeek) != WeekendCultureInfoExtensions.WeekdayState.Weekend)
            {
                currentDate = currentDate.AddDays(-1);
            }

            return currentDate.AddDays(1);
        }

        /// <summary>
        /// Moves back off any weekend day, then forward to the next weekend day, which becomes the
        /// range end. With a Saturday–Sunday weekend, Wednesday and Sunday both give the Saturday
        /// that follows their Monday start.
        /// </summary>
        protected override DateTime GetVisibleRangeEnd(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            var dateTime = currentDate;

            while (culture.IsWeekend(dateTime.DayOfWeek) == WeekendCultureInfoExtensions.WeekdayState.Weekend)
            {
                dateTime = dateTime.AddDays(-1);
            }

            while (culture.IsWeekend(dateTime.DayOfWeek) != WeekendCultureInfoExtensions.WeekdayState.Weekend)
            {
                dateTime = dateTime.AddDays(1);
            }
            return dateTime;
        }
    }
}
