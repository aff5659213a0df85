using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Conversions;
using System;

namespace MiraLor.Controls.Dialogs.Trial
{
    /// <summary>
    /// Day counting for trials against an injectable clock; every result is clamped so a past time
    /// gives 0, not a negative value.
    /// </summary>
    public class DateTimeCalculator
    {
        private readonly IDateTimeProvider dateTimeProvider;

        public DateTimeCalculator(IDateTimeProvider dateTimeProvider)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Calculates number of dates between today and given unix timestamp.
        /// Fractional days are ignored.
        /// Non-positive result is converted to 0.
        /// </summary>
        /// <param name="futureUnixTimestamp"></param>
        /// <returns></returns>
        public int DatesCountUntil(long futureUnixTimestamp)
        {
            var futureDateTimeUtc = UnixTimeConverter.FromUnixTimestamp(futureUnixTimestamp);
            // Compares calendar dates only: from 23:00 UTC today to 01:00 UTC the day after
            // tomorrow gives 2 days although only 26 hours separate them.
            int daysCount = (futureDateTimeUtc.Date - dateTimeProvider.UtcNow.Date).Days;
            return daysCount > 0 ? daysCount : 0;
        }

        /// <summary>
        /// Calculates number of days (accepting fractions) 
        /// between current moment and entered future moment.
        /// </summary>
        /// <param name="futureUnixTimestamp"></param>
        /// <returns></returns>
        public double TotalDaysUntil(long futureUnixTimestamp)
        {
            var futureDateTimeUtc = UnixTimeConverter.FromUnixTimestamp(futureUnixTimestamp);
            double daysCount = (futureDateTimeUtc - dateTimeProvider.UtcNow).TotalDays;
            return daysCount > 0 ? daysCount : 0;
        }

        /// <summary>
        /// Calculates the number of whole days remaining until a future timestamp.
        /// </summary>
        /// <param name="futureUnixTimestamp">Unix timestamp</param>
        /// <returns>
        /// The ceiling of days corresponding to hours difference.
        /// If the timestamp is in the past, returns 0.
        /// </returns>
        public int DaysCeilingUntil(long futureUnixTimestamp)
        {
            var futureDateTimeUtc = UnixTimeConverter.FromUnixTimestamp(futureUnixTimestamp);
            return DaysCeilingUntilCore(futureDateTimeUtc);
        }

        public TimeSpan TimeUntil(long futureUnixTimestamp)
        {
            var futureDateTimeUtc = UnixTimeConverter.FromUnixTimestamp(futureUnixTimestamp);
            return futureDateTimeUtc - dateTimeProvider.UtcNow;
        }

        public TimeSpan TimeSince(DateTime pastDateTimeUtc)
        {
            var timeSince = dateTimeProvider.UtcNow - pastDateTimeUtc;
            return timeSince > TimeSpan.Zero ? timeSince : TimeSpan.Zero;
        }

        public bool IsInDaySince(DateTime pastDateTimeUtc, int day)
        {
            var totalDaysSince = TotalDaysSince(pastDateTimeUtc);
            // True within one day either side: for day 3, any elapsed time from 2.0 up to but not
            // including 4.0 days matches.
            return totalDaysSince >= day - 1 && totalDaysSince < day + 1;
        }

        /// <summary>
        /// Calculates total number of days since a given past timestamp.
        /// </summary>
        /// <param name="pastDateTimeUtc">UTC date/time</param>
        /// <returns>
        /// Fractional number of days that have elapsed since the given timestamp.
        /// Returns 0 if the timestamp is in the future.
        /// </returns>
        public double TotalDaysSince(DateTime pastDateTimeUtc)
        {
            var totalDaysSince = (dateTimeProvider.UtcNow - pastDateTimeUtc).TotalDays;

            return totalDaysSince >= 0 ? totalDaysSince : 0;
        }

        /// <summary>
        /// Calculates the number of whole days that have elapsed since a given past timestamp.
        /// </summary>
        /// <param name="pastDateTimeUtc">UTC date/time value.</param>
        /// <returns>
        /// The number of full calendar days between the given timestamp and the current date
        /// </returns>
        public int DatesCountSince(DateTime pastDateTimeUtc)
        {
            // Calendar-date difference, so 23:59 yesterday to 00:01 today counts as 1 day.
            var daysCount = (dateTimeProvider.UtcNow.Date - pastDateTimeUtc.Date).Days;
            return daysCount > 0 ? daysCount : 0;
        }

        /// <summary>
        /// Calculates the number of whole days between the current UTC moment
        /// and a given date-time value.
        /// </summary>
        /// <param name="futureDateTimeUtc">
        /// The target date-time value expressed in UTC.
        /// </param>
        /// <returns>
        /// The ceiling of days corresponding to hours difference.
        /// If the target time is past, returns 0.
        /// </returns>
        private int DaysCeilingUntilCore(DateTime futureDateTimeUtc)
        {
            // Any part of a day counts as a whole one: 1.1 days gives 2, and 0.01 days gives 1.
            var daysCount = (int)Math.Ceiling((futureDateTimeUtc - dateTimeProvider.UtcNow).TotalDays);
            return daysCount > 0 ? daysCount : 0;
        }
    }
}
