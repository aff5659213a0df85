/*
 * Describes one monthly recurrence choice, either a fixed day of the month or the nth or last
 * weekday, and renders it as localized text. Equality compares only the four recurrence fields, so
 * instances holding different name lists still count as equal.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    public class MonthlyRecurrence : IEquatable<MonthlyRecurrence>
    {
        protected ILocalizationService localization;
        /// <summary>
        /// Indexed by (int)DayOfWeek, so the list must hold day names starting with Sunday at index
        /// 0.
        /// </summary>
        protected List<string> dayOfWeekNames;

        public MonthlyRecurrence(ILocalizationService localization, List<string> dayOfWeekNames)
        {
            this.localization = localization;
            this.dayOfWeekNames = dayOfWeekNames;
        }

        public MonthlyRecurrenceType RecurrenceType { get; set; }

        public int DayOfMonth { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// A value of 1 to 4 selects that week of the month and null means the last week.
        /// DisplayText throws for any other value, such as 5 or 0.
        /// </summary>
        public int? NumberOfWeek { get; set; }

        public virtual string DisplayText
        {
            get
            {
                if (RecurrenceType == MonthlyRecurrenceType.DayOfMonth)
                {
                    // The day-of-month text ignores DayOfWeek and NumberOfWeek. For example,
                    // DayOfMonth 15 is formatted with 15 alone.
                    return string.Format(OfficeStrings.OSM_CalendarDayOfMonthRecurrence, DayOfMonth);
                }
                else
                {
                    var dayOfWeek = dayOfWeekNames[(int)DayOfWeek];

                    switch (NumberOfWeek)
                    {
                        // Each week number has its own format string, which receives both the
                        // number and the localized day name.
                        case 1:
                            return string.Format(OfficeStrings.OSM_CalendarDayOfWeek1Recurrence, NumberOfWeek, dayOfWeek);
                        case 2:
                            return string.Format(OfficeStrings.OSM_CalendarDayOfWeek2Recurrence, NumberOfWeek, dayOfWeek);
                        case 3:
                            return string.Format(OfficeStrings.OSM_CalendarDayOfWeek3Recurrence, NumberOfWeek, dayOfWeek);
                        case 4:
                            return string.Format(OfficeStrings.OSM_CalendarDayOfWeek4Recurrence, NumberOfWeek, dayOfWeek);
                        case null:
                            // The last-week text takes only the day name, because there is no
                            // number to show.
                            return string.Format(OfficeStrings.OSM_CalendarDayOfWeekLastRecurrence, dayOfWeek);
                        default:
                            throw new SwitchExpressionException(NumberOfWeek);
                    }
                }
            }
        }

        public bool Equals(MonthlyRecurrence other)
        {
            // The localization service and the day name list are left out of the comparison.
            if (other != null && other.RecurrenceType == RecurrenceType && other.DayOfMonth == DayOfMonth && other.DayOfWeek == DayOfWeek && other.NumberOfWeek == NumberOfWeek)
            {
                return true;
            }

            return false;
        }
    }
}
