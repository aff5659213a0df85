/*
 * Turns date-times and durations into localized relative phrases such as yesterday, tomorrow,
 * after N days or N hours M minutes. GetRelativeTimeOfRange reads the clock once, classifies each
 * endpoint through GetRelativeDateTime as now, before or after, and lets the two Convert prefix
 * helpers choose a calendar-day phrase. GetRelativeTimeRemainingToDate instead measures the span
 * to a date and passes it to GetRelativeTime, which picks a unit by the span's size. Every word in
 * the output comes from a Localize key on the injected service.
 */
using System;
using OfficeSuite.Organizer.Core.Models;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using ILocalizationService = OfficeSuite.Organizer.Wpf.ServiceInterfaces.ILocalizationService;

namespace OfficeSuite.Organizer.Core.Services
{
    /// <summary>
    /// Implements both the Core interface and the same-named interface in the Wpf namespace, so one
    /// instance can serve callers of either.
    /// </summary>
    public class DateTimeFormatterService : IDateTimeFormatterService, OfficeSuite.Organizer.Wpf.ServiceInterfaces.IDateTimeFormatterService
    {
        /// <summary>
        /// Supplies every unit and phrase in the output; numbers are formatted here, words come
        /// only from its fixed keys.
        /// </summary>
        private readonly ILocalizationService localizationService;

        public DateTimeFormatterService(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        public string GetRelativeTimeOfRange(DateTime start, DateTime end)
        {
            // Read once so both endpoints are classified against the same instant; two reads could
            // straddle a minute or midnight and disagree.
            var currentTime = DateTime.Now;
            var startDate = GetRelativeDateTime(start, currentTime);
            var endDate = GetRelativeDateTime(end, currentTime);

            // A start inside the current minute collapses the whole range to the single now
            // phrase, whatever the end is.
            if(startDate.Type == Enums.RelativeDateTimeResultType.Now)
            {
                return startDate.Prefix.Value;
            }
            else if(start.Year == end.Year && start.Month == end.Month && start.Day == end.Day)
            {
                // Same calendar day: the end's prefix is left out, so the day phrase appears once,
                // before the start time.
                return $"{startDate.Prefix.Value}: {startDate.FormatedTime} - {endDate.FormatedTime}";
            }
            else
            {
                // Different days: each endpoint carries its own phrase, for example a start
                // yesterday and an end tomorrow.
                return $"{startDate.Prefix.Value}: {startDate.FormatedTime} - {endDate.Prefix.Value}: {endDate.FormatedTime}";
            }
        }

        public string GetRelativeTimeRemainingToDate(DateTime value)
        {
            var currentTime = DateTime.Now;
            // Negative when value is already past; GetRelativeTime uses the absolute duration, so
            // only the overdue suffix below marks a past date.
            var timeSpan = value - currentTime;

            if(value < currentTime)
            {
                return $"{GetRelativeTime(timeSpan)} {localizationService.Localize("OSM_Calendar_Alarm_Overdue")}";
            }
            else
            {
                // A value equal to now gives a zero span, which GetRelativeTime renders through
                // its last branch as 0 days.
                return $"{GetRelativeTime(timeSpan)}";
            }
        }

        public string GetRelativeTime(TimeSpan value)
        {
            // Duration() drops the sign so past and future spans use the same thresholds.
            TimeSpan absoluteDate = value.Duration();
            string result;

            //1 minute
            if (absoluteDate > new TimeSpan(0, 0, 0, 0) && absoluteDate < new TimeSpan(0, 0, 2, 0))
            {
                // Anything from just above zero to under two minutes, e.g. 90 seconds, reads as 1
                // minute; seconds never appear.
                result = $"1 {localizationService.Localize("OSM_Calendar_Alarm_Minute")}";
            }
            // n minute
            else if (absoluteDate >= new TimeSpan(0, 0, 2, 0) && absoluteDate < new TimeSpan(0, 1, 0, 0))
            {
                // %m is the minutes component, not total minutes; below an hour they match, so 45
                // minutes 10 seconds gives 45.
                result = $"{absoluteDate:%m} {localizationService.Localize("OSM_Calendar_Alarm_Minutes")}";
            }
            // 1 hour
            else if (absoluteDate.Hours == 1 && absoluteDate <= new TimeSpan(1, 0, 0, 0))
            {
                // Spans from 1 hour to just under 2; the one-day limit keeps out 25 hours, whose
                // Hours component is also 1. Example: 1:20 gives 1 hour 20 minutes.
                result = $"1 {localizationService.Localize("OSM_Calendar_Alarm_Hour")} {absoluteDate:%m} {localizationService.Localize("OSM_Calendar_Alarm_Minutes")}";
            }
            //between 1 hour and 1 day
            else if (absoluteDate.Hours > 1 && absoluteDate <= new TimeSpan(1, 0, 0, 0))
            {
                // Hours component 2 to 23, e.g. 5:07 gives 5 hours 7 minutes; a span of exactly
                // one day has Hours 0 and falls to the last branch.
                result = $"{absoluteDate:%h} {localizationService.Localize("OSM_Calendar_Alarm_Hours")} {absoluteDate:%m} {localizationService.Localize("OSM_Calendar_Alarm_Minutes")}";
            }
            // between 1 day and 2 day
            else if (absoluteDate > new TimeSpan(1, 0, 0, 0) && absoluteDate <= new TimeSpan(2, 0, 0, 0))
            {
                // Above one and up to two days, using the day and hour components: 1 day 5 hours
                // gives 1 and 5, exactly 2 days gives 2 and 0.
                result = $"{absoluteDate:%d} {localizationService.Localize("OSM_Calendar_Alarm_Day")} {absoluteDate:%h} {localizationService.Localize("OSM_Calendar_Alarm_Hours")}";
            }
            //over 2 days
            else
            {
                // Beyond two days only whole days are shown, so 3 days 4 hours gives 3.
                result = $"{absoluteDate:%d} {localizationService.Localize("OSM_Calendar_Alarm_Days")}";
            }
            return result;
        }

        private RelativeDateTimeResult GetRelativeDateTime(DateTime value, DateTime currentTime)
        {
            var result = new RelativeDateTimeResult(value);

            //now with minute precision
            if (currentTime.Year == value.Year && currentTime.Month == value.Month && currentTime.Day == value.Day && currentTime.Hour == value.Hour && currentTime.Minute == value.Minute)
            {
                // Matching every field down to the minute means a value earlier within the same
                // minute still counts as now, not before.
                result.Prefix = new RelativeDateTimePrefix
                {
                    Type = Enums.RelativeDateTimePrefixType.None,
                    Value = localizationService.Localize("OSM_Calendar_Alarm_Now")
                };

                result.Type = Enums.RelativeDateTimeResultType.Now;
            }
            //earlier time
            else if (value < currentTime)
            {
                // Strictly earlier and outside the current minute.
                result.Prefix = ConvertTimeBeforeNowPrefix(value, currentTime);
                result.Type = Enums.RelativeDateTimeResultType.Before;
            }
            //later time
            else
            {
                // value is later than now here, so the date difference in
                // ConvertTimeAfterNowPrefix is never negative.
                result.Prefix = ConvertTimeAfterNowPrefix(value, currentTime);
                result.Type = Enums.RelativeDateTimeResultType.After;
            }

            return result;
        }

        private RelativeDateTimePrefix ConvertTimeBeforeNowPrefix(DateTime value, DateTime currentTime)
        {
            // Days counts calendar dates, not elapsed 24-hour periods. So 22:00 on the previous
            // date is Days 1 (yesterday) even when it is only a few hours back.
            var diff = currentTime.Date - value.Date;
            var result = new RelativeDateTimePrefix();

            //before 1 month or more
            if (diff.Days >= 30)
            {
                // Integer division into 30-day blocks: 65 days gives 2 months, and anything from
                // 30 to 59 days reads as 1 month.
                var months = diff.Days / 30;
                var monthString = months == 1 ? localizationService.Localize("OSM_Calendar_Alarm_Month") : localizationService.Localize("OSM_Calendar_Alarm_Months");
                
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Before")} {months} {monthString}";
                result.Type = Enums.RelativeDateTimePrefixType.Years;
            }
            //before 30 days
            else if (diff.Days > 1 && diff.Days < 30)
            {
                // Two to 29 calendar dates back, e.g. five dates earlier gives the before phrase
                // with 5 days.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Before")} {diff.Days} {localizationService.Localize("OSM_Calendar_Alarm_Days")}";
                result.Type = Enums.RelativeDateTimePrefixType.Days;
                result.Format = "HH:mm";
            }
            //before 24 hours
            else if (diff.Days == 1)
            {
                // Exactly one calendar date back, however few hours that is.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Yesterday")}";
                result.Type = Enums.RelativeDateTimePrefixType.Days;
                result.Format = "HH:mm";
            }
            //today, but earlier time
            else
            {
                // Same date as now but earlier than the current minute.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Today")} ";
                result.Type = Enums.RelativeDateTimePrefixType.None;
                result.Format = "HH:mm";
            }

            return result;
        }

        private RelativeDateTimePrefix ConvertTimeAfterNowPrefix(DateTime value, DateTime currentTime)
        {
            // Mirror of the before case with the subtraction reversed; it also counts calendar
            // dates, so 01:00 on the next date is tomorrow even when only hours away.
            var diff = value.Date - currentTime.Date;
            var result = new RelativeDateTimePrefix();

            //after 1 month or more
            if (diff.Days >= 30)
            {
                // Same 30-day integer division as the before case, e.g. 95 days ahead gives 3
                // months.
                var months = diff.Days / 30;
                var monthString = months == 1 ? localizationService.Localize("OSM_Calendar_Alarm_Month") : localizationService.Localize("OSM_Calendar_Alarm_Months");

                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_After")} {months} {monthString}";
                result.Type = Enums.RelativeDateTimePrefixType.Years;
            }
            //after 30 days
            else if (diff.Days > 1 && diff.Days < 30)
            {
                // Two to 29 calendar dates ahead, e.g. ten dates later gives the after phrase with
                // 10 days.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_After")} {diff.Days} {localizationService.Localize("OSM_Calendar_Alarm_Days")}";
                result.Type = Enums.RelativeDateTimePrefixType.Days;
                result.Format = "HH:mm";
            }
            //after 24 hours
            else if (diff.Days == 1)
            {
                // Exactly one calendar date ahead.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Tomorrow")}";
                result.Type = Enums.RelativeDateTimePrefixType.Days;
                result.Format = "HH:mm";
            }
            //today, but later time
            else
            {
                // Same date as now but later than the current minute.
                result.Value = $"{localizationService.Localize("OSM_Calendar_Alarm_Today")} ";
                result.Type = Enums.RelativeDateTimePrefixType.None;
                result.Format = "HH:mm";
            }

            return result;
        }
    }
}
