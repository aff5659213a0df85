/*
 * Turns an occurrence's start time into its one-based position in a recurring series, given the
 * series start and pattern. Daily, weekly, monthly and yearly patterns are counted by arithmetic,
 * and any other pattern type throws NotSupportedException.
 */
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
    internal class ExchangeOccurrenceNumberCalculator : IExchangeOccurrenceNumberCalculator
    {
        public int CalculateOccurrenceNumber(DateTime start, Recurrence recurrence, DateTime recurrenceId)
        {
            if (recurrenceId == start)
            {
                return 1;
            }

            if (recurrenceId == recurrence.StartDate && start != recurrence.StartDate)
            {
                return 2;
            }

            if (recurrence is Recurrence.DailyPattern daily)
            {
                // Example: a start of Jan 1, an interval of 2 and an id of Jan 5 give 4 days / 2 +
                // 1 = 3.
                return (int)((recurrenceId - start).TotalDays / daily.Interval) + 1;
            }

            if (recurrence is Recurrence.WeeklyPattern weekly)
            {
                var divider = 7 * weekly.Interval;
                // Integer division drops partial cycles. Each full cycle adds one occurrence per
                // selected weekday, and the loop then counts matching days up to the id. Example:
                // a Monday start, weekly on Mon and Wed, with the id on the second Wednesday,
                // gives 9 / 7 = 1 cycle and 2 counted; Mon and Wed of week two add 2, for a result
                // of 4.
                var totalWeeks = (int)(recurrenceId - start).TotalDays / divider;
                var result = totalWeeks * weekly.DaysOfTheWeek.Count;
                var current = start.AddDays(totalWeeks * divider);

                if (current.AddDays(7) < recurrenceId)
                {
                    current = current.AddDays(divider - 7);
                }

                for (var currentDate = current; currentDate <= recurrenceId; currentDate = currentDate.AddDays(1))
                {
                    if (weekly.DaysOfTheWeek.Contains((DayOfTheWeek)currentDate.DayOfWeek))
                    {
                        result++;
                    }
                }

                return result;
            }

            // Months and years count from 1 when the pattern starts on the series start date, and
            // from 2 otherwise.
            int add = recurrence.StartDate == start.Date ? 1 : 2;

            if (recurrence is Recurrence.IntervalPattern ip)
            {
                if (recurrence is Recurrence.MonthlyPattern || recurrence is Recurrence.RelativeMonthlyPattern)
                {
                    return (Math.Abs(12 * (start.Year - recurrenceId.Year) + start.Month - recurrenceId.Month) / ip.Interval) + add;
                }
            }

            if (recurrence is Recurrence.YearlyPattern || recurrence is Recurrence.RelativeYearlyPattern)
            {
                return ((recurrenceId.Year - start.Year) + add);
            }

            throw new NotSupportedException();
        }
    }
}
