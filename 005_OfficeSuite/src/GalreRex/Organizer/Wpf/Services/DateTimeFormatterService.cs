/*
 * Turns absolute times into localized relative phrases for calendar and alarm display.
 * GetRelativeTimeOfRange classifies both ends of a range against one reading of the clock through
 * GetRelativeDateTime. That method picks a prefix from the before-now or after-now converter,
 * which count whole calendar days. GetRelativeTimeRemainingToDate and GetRelativeTime instead
 * render a duration in minutes, hours or days, and add the overdue word for past dates.
 */
using GalreRex.Localization.Resources;
using GalreRex.Organizer.Core.Enums;
using GalreRex.Organizer.Core.Models;
using GalreRex.Organizer.Wpf.ServiceInterfaces;
using System;

namespace GalreRex.Organizer.Wpf.Services
{
    public class DateTimeFormatterService : IDateTimeFormatterService
    {
        private readonly ILocalizationService localizationService;

        public DateTimeFormatterService(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        public string GetRelativeTimeOfRange(DateTime start, DateTime end)
        {
            // The clock is read once, so both ends of the range are judged against the same
            // instant and a minute boundary cannot pass between them.
            var currentTime = DateTime.Now;
            var relativeStart = GetRelativeDateTime(start, currentTime);
            var relativeEnd = GetRelativeDateTime(end, currentTime);
            string range;
            // Only the current-minute case yields Default. The range then becomes the bare "Now"
            // text with no times, even when the end lies later.
            if (relativeStart.Type == RelativeDateTimeResultType.Default)
            {
                range = relativeStart.Prefix.Value;
            }
            else if (start.Year == end.Year && start.Month == end.Month && start.Day == end.Day)
            {
                range = $"{relativeStart.Prefix.Value}: {relativeStart.FormatedTime} - {relativeEnd.FormatedTime}";
            }
            else
            {
                // On different days, each end carries its own prefix, so a range from yesterday to
                // tomorrow shows both day labels.
                range = $"{relativeStart.Prefix.Value}: {relativeStart.FormatedTime} - {relativeEnd.Prefix.Value}: {relativeEnd.FormatedTime}";
            }

            return range;
        }

        public string GetRelativeTimeRemainingToDate(DateTime value)
        {
            var currentTime = DateTime.Now;
            // This value is negative when the date has passed. GetRelativeTime uses the absolute
            // value, so only the overdue suffix below shows the sign.
            var remaining = value - currentTime;
            string result;

            if (value < currentTime)
                result = GetRelativeTime(remaining) + " " + OfficeStrings.OSM_Calendar_Alarm_Overdue;
            else
                result = GetRelativeTime(remaining);

            return result;
        }

        public string GetRelativeTime(TimeSpan value)
        {
            // Rounds the absolute length up to whole minutes: 90 seconds becomes 2 minutes and 10
            // seconds becomes 1 minute. The branches below therefore never see seconds.
            var roundedTimeSpan = TimeSpan.FromMinutes(Math.Ceiling(value.Duration().TotalMinutes));
            var timespan = roundedTimeSpan.Duration();
            string result;

            if (timespan > new TimeSpan(0, 0, 0, 0) && timespan < new TimeSpan(0, 0, 2, 0))
                result = $"1 {OfficeStrings.OSM_Calendar_Alarm_Minute}";
            else if (timespan >= new TimeSpan(0, 0, 2, 0) && timespan < new TimeSpan(0, 1, 0, 0))
                result = $"{timespan:%m} {OfficeStrings.OSM_Calendar_Alarm_Minutes}";
            else if (timespan.Hours == 1 && timespan <= new TimeSpan(1, 0, 0, 0))
                result = $"1 {OfficeStrings.OSM_Calendar_Alarm_Hour} {timespan:%m} {OfficeStrings.OSM_Calendar_Alarm_Minutes}";
            else if (timespan.Hours > 1 && timespan <= new TimeSpan(1, 0, 0, 0))
                result = $"{timespan:%h} {OfficeStrings.OSM_Calendar_Alarm_Hours} {timespan:%m} {OfficeStrings.OSM_Calendar_Alarm_Minutes}";
            else if (timespan > new TimeSpan(1, 0, 0, 0) && timespan <= new TimeSpan(2, 0, 0, 0))
                result = $"{timespan:%d} {OfficeStrings.OSM_Calendar_Alarm_Day} {timespan:%h} {OfficeStrings.OSM_Calendar_Alarm_Hours}";
            else
                result = $"{timespan:%d} {OfficeStrings.OSM_Calendar_Alarm_Days}";

            return result;
        }

        private RelativeDateTimeResult GetRelativeDateTime(DateTime value, DateTime currentTime)
        {
            // Exactly one of the three branches below fills in the result's Prefix and Type.
            var relativeDateTime = new RelativeDateTimeResult(value);

            // for the current minute we return value "Now"
            if (currentTime.Year == value.Year &&
                currentTime.Month == value.Month &&
                currentTime.Day == value.Day &&
                currentTime.Hour == value.Hour &&
                currentTime.Minute == value.Minute)
            {
                relativeDateTime.Prefix = new RelativeDateTimePrefix
                {
                    Type = RelativeDateTimePrefixType.Explicit,
                    Value = OfficeStrings.OSM_Calendar_Alarm_Now,
                };

                // Default marks the current-minute case, which GetRelativeTimeOfRange shows
                // without any times.
                relativeDateTime.Type = RelativeDateTimeResultType.Default;
            }
            else if (value < currentTime)
            {
                relativeDateTime.Prefix = ConvertTimeBeforeNowPrefix(value, currentTime);
                relativeDateTime.Type = RelativeDateTimeResultType.BeforeNow;
            }
            else
            {
                relativeDateTime.Prefix = ConvertTimeAfterNowPrefix(value, currentTime);
                relativeDateTime.Type = RelativeDateTimeResultType.AfterNow;
            }

            return relativeDateTime;
        }

        private RelativeDateTimePrefix ConvertTimeBeforeNowPrefix(DateTime value, DateTime currentTime)
        {
            // The difference is taken between midnights, not exact times. So 23:50 yesterday
            // against 00:10 today counts as one day and takes the yesterday branch.
            var diffTime = currentTime.Date - value.Date;
            var prefix = new RelativeDateTimePrefix();
            if (diffTime.Days >= 30)
            {
                // Months are counted as 30-day blocks using integer division. For example, 75 days
                // gives 2, and 59 days gives 1 with the singular word.
                var months = diffTime.Days / 30;
                var monthDisplay = months == 1 ? OfficeStrings.OSM_Calendar_Alarm_Month : OfficeStrings.OSM_Calendar_Alarm_Months;

                prefix.Value = $"{OfficeStrings.OSM_Calendar_Alarm_Before} {months} {monthDisplay}";
                // This branch leaves Format unset, while each of the other branches sets HH:mm.
                prefix.Type = RelativeDateTimePrefixType.Approximate;
            }
            else if (diffTime.Days > 1 && diffTime.Days < 30)
            {
                // Covers 2 to 29 days back. For example, 5 days gives the before word, "5" and the
                // days word.
                prefix.Value = $"{OfficeStrings.OSM_Calendar_Alarm_Before} {diffTime.Days} {OfficeStrings.OSM_Calendar_Alarm_Days}";
                prefix.Type = RelativeDateTimePrefixType.Relative;
                prefix.Format = "HH:mm";
            }
            else if (diffTime.Days == 1)
            {
                prefix.Value = OfficeStrings.OSM_Calendar_Alarm_Yesterday ?? "";
                prefix.Type = RelativeDateTimePrefixType.Relative;
                prefix.Format = "HH:mm";
            }
            else
            {
                // Zero days means the value falls on today's date, earlier than the current
                // minute.
                prefix.Value = OfficeStrings.OSM_Calendar_Alarm_Today + " ";
                prefix.Type = RelativeDateTimePrefixType.Explicit;
                prefix.Format = "HH:mm";
            }

            return prefix;
        }

        private RelativeDateTimePrefix ConvertTimeAfterNowPrefix(DateTime value, DateTime currentTime)
        {
            // Mirrors the before-now converter with the subtraction reversed, so the day count is
            // never negative for a future value.
            var diffTime = value.Date - currentTime.Date;
            var prefix = new RelativeDateTimePrefix();
            if (diffTime.Days >= 30)
            {
                var months = diffTime.Days / 30;
                var monthDisplay = months == 1 ? OfficeStrings.OSM_Calendar_Alarm_Month : OfficeStrings.OSM_Calendar_Alarm_Months;

                prefix.Value = $"{OfficeStrings.OSM_Calendar_Alarm_After} {months} {monthDisplay}";
                prefix.Type = RelativeDateTimePrefixType.Approximate;
            }
            else if (diffTime.Days > 1 && diffTime.Days < 30)
            {
                prefix.Value = $"{OfficeStrings.OSM_Calendar_Alarm_After} {diffTime.Days} {OfficeStrings.OSM_Calendar_Alarm_Days}";
                prefix.Type = RelativeDateTimePrefixType.Relative;
                prefix.Format = "HH:mm";
            }
            else if (diffTime.Days == 1)
            {
                prefix.Value = OfficeStrings.OSM_Calendar_Alarm_Tomorrow ?? "";
                prefix.Type = RelativeDateTimePrefixType.Relative;
                prefix.Format = "HH:mm";
            }
            else
            {
                prefix.Value = OfficeStrings.OSM_Calendar_Alarm_Today + " ";
                prefix.Type = RelativeDateTimePrefixType.Explicit;
                prefix.Format = "HH:mm";
            }

            return prefix;
        }
    }
}
