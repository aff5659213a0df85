/*
 * Turns relative date keywords into concrete time ranges and widens those ranges for comparison
 * operators. GetDateEnumPeriod yields an inclusive range from the start of a period to its last
 * tick. AdjustPeriodToOperator then opens one side to DateTime.MinValue or MaxValue, and for
 * strict comparisons shifts by one period using the step that DateEnumPeriodMap gives. OperatorMap
 * turns operator text into the Operator value that picks the adjustment.
 */
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.QueryLanguage.Utils;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal static class QueryLanguageHelper
    {
        /// <summary>
        /// Weeks and days are computed from today, and months and years from now. A DateEnum not
        /// listed in the switch leaves both ends equal to now.
        /// </summary>
        public static (DateTime startPeriod, DateTime endPeriod) GetDateEnumPeriod(DateEnum dateEnum, DateTime now, DateTime today, DayOfWeek firstDayOfWeek)
        {
            var startPeriod = now;
            var endPeriod = now;

            switch (dateEnum)
            {
                case DateEnum.LastWeek:
                {
                    // The week start follows the passed firstDayOfWeek, not the current culture.
                    // Each end is one tick before the next period begins, which makes the range
                    // inclusive.
                    startPeriod = DateUtils.StartOfWeek(today, firstDayOfWeek).AddDays(-7);
                    endPeriod = startPeriod.AddDays(7).AddTicks(-1);
                    break;
                }
                case DateEnum.ThisWeek:
                {
                    startPeriod = DateUtils.StartOfWeek(today, firstDayOfWeek);
                    endPeriod = startPeriod.AddDays(7).AddTicks(-1);
                    break;
                }
                case DateEnum.NextWeek:
                {
                    startPeriod = DateUtils.StartOfWeek(today, firstDayOfWeek).AddDays(7);
                    endPeriod = startPeriod.AddDays(7).AddTicks(-1);
                    break;
                }
                case DateEnum.LastMonth:
                {
                    // Stepping back with AddMonths rolls January into December of the previous
                    // year, which now.Month - 1 would not do. Only the year and month are kept, so
                    // the day clamping that AddMonths does has no effect.
                    var lastMonth = now.AddMonths(-1);
                    startPeriod = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                    endPeriod = startPeriod.AddMonths(1).AddTicks(-1);
                    break;
                }
                case DateEnum.ThisMonth:
                {
                    startPeriod = new DateTime(now.Year, now.Month, 1);
                    endPeriod = startPeriod.AddMonths(1).AddTicks(-1);
                    break;
                }
                case DateEnum.NextMonth:
                {
                    var nextMonth = now.AddMonths(1);
                    startPeriod = new DateTime(nextMonth.Year, nextMonth.Month, 1);
                    endPeriod = startPeriod.AddMonths(1).AddTicks(-1);
                    break;
                }
                case DateEnum.LastYear:
                {
                    startPeriod = new DateTime(now.Year - 1, 1, 1);
                    endPeriod = startPeriod.AddYears(1).AddTicks(-1);
                    break;
                }
                case DateEnum.ThisYear:
                {
                    startPeriod = new DateTime(now.Year, 1, 1);
                    endPeriod = startPeriod.AddYears(1).AddTicks(-1);
                    break;
                }
                case DateEnum.NextYear:
                {
                    startPeriod = new DateTime(now.Year + 1, 1, 1);
                    endPeriod = startPeriod.AddYears(1).AddTicks(-1);
                    break;
                }
                case DateEnum.Yesterday:
                {
                    // today is used as given, so these day ranges begin at midnight only if today
                    // has no time part.
                    startPeriod = today.AddDays(-1);
                    endPeriod = startPeriod.AddDays(1).AddTicks(-1);
                    break; 
                }
                case DateEnum.Today:
                {
                    startPeriod = today;
                    endPeriod = startPeriod.AddDays(1).AddTicks(-1);
                    break;
                }
                case DateEnum.Tomorrow:
                {
                    startPeriod = today.AddDays(1);
                    endPeriod = startPeriod.AddDays(1).AddTicks(-1);
                    break;
                }
            }

            return (startPeriod, endPeriod);
        }

        /// <summary>
        /// Equals, Space and any other operator leave the range unchanged.
        /// </summary>
        public static (DateTime startPeriod, DateTime endPeriod) AdjustPeriodToOperator(DateTime start, DateTime end, Period period, Operator operatorType)
        {
            // Moves date one period forward or back. An unlisted Period returns date unchanged,
            // and a result outside the DateTime range throws ArgumentOutOfRangeException.
            DateTime getNextPeriodDate(DateTime date, bool forward)
            {
                DateTime result = date;
                int forwardVal = forward ? 1 : -1;

                if (period == Period.Week)
                {
                    result = date.AddDays(7 * forwardVal);
                }
                else if (period == Period.Month)
                {
                    result = date.AddMonths(1 * forwardVal);
                }
                else if (period == Period.Year)
                {
                    result = date.AddYears(1 * forwardVal);
                }
                else if (period == Period.Day)
                {
                    result = date.AddDays(1 * forwardVal);
                }

                return result;
            }

            if (operatorType == Operator.HigherThanOrEquals) 
            {
                end = DateTime.MaxValue;
            }
            else if (operatorType == Operator.LessThanOrEquals)
            {
                start = DateTime.MinValue;
            }
            else if (operatorType == Operator.HigherThan)
            {
                // A strict > skips the whole named period. For ThisMonth, start moves from the
                // first of this month to the first of next month.
                start = getNextPeriodDate(start, true);
                end = DateTime.MaxValue;
            } 
            else if (operatorType == Operator.LessThan)
            {
                // Adding a tick first puts end on the next period's start. Stepping back then
                // reaches this period's start, and subtracting a tick gives the last tick of the
                // period before. Without the added tick, unequal month lengths break the result:
                // the last tick of February moved back a month lands on the 28th of January, not
                // on its end.
                end = getNextPeriodDate(end.AddTicks(1), false).AddTicks(-1);
                start = DateTime.MinValue;
            }

            return (start, end);
        }

        /// <summary>
        /// Gives AdjustPeriodToOperator its step for each of the twelve keywords the switch
        /// handles. Indexing any other key throws KeyNotFoundException.
        /// </summary>
        public static IReadOnlyDictionary<DateEnum, Period> DateEnumPeriodMap = new Dictionary<DateEnum, Period>()
        {
            [DateEnum.LastMonth] = Period.Month,
            [DateEnum.NextMonth] = Period.Month,
            [DateEnum.ThisMonth] = Period.Month,
            [DateEnum.LastYear] = Period.Year,
            [DateEnum.NextYear] = Period.Year,
            [DateEnum.ThisYear] = Period.Year,
            [DateEnum.LastWeek] = Period.Week,
            [DateEnum.NextWeek] = Period.Week,
            [DateEnum.ThisWeek] = Period.Week,
            [DateEnum.Today] = Period.Day,
            [DateEnum.Tomorrow] = Period.Day,
            [DateEnum.Yesterday] = Period.Day
        };

        /// <summary>
        /// Lookup is by exact text. A single space maps to Space, and any string not listed here is
        /// absent.
        /// </summary>
        public static IReadOnlyDictionary<string, Operator> OperatorMap = new Dictionary<string, Operator>()
        {
            [" "] = Operator.Space,
            ["="] = Operator.Equals,
            ["<"] = Operator.LessThan,
            ["<="] = Operator.LessThanOrEquals,
            [">"] = Operator.HigherThan,
            [">="] = Operator.HigherThanOrEquals,
        };
    }
}
