/*
 * Turns a stored event dataset into Ical.Net calendar events. The root comes first, as series
 * master with its recurrence rule and exception dates, followed by one event per stored child.
 * Root and children share SetCommonProperties. It copies times with their stored zones, the text
 * fields, upper-cased enum names for class, status and transparency, the recurrence id and the
 * organizer. ParseMainEvent then clears the root's recurrence id and adds a rule only when the
 * root is recurring.
 */
namespace OfficeSuite.Calendar.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ical.Net.CalendarComponents;
    using Ical.Net.DataTypes;
    using OfficeSuite.Calendar.Domain;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Storage.Collections;
    using CalendarEvent = Ical.Net.CalendarComponents.CalendarEvent;
    using Organizer = Ical.Net.DataTypes.Organizer;
    using WeekDay = Ical.Net.DataTypes.WeekDay;
    
    public static class CalNetConvertor
    {
        private static IEnumerable<CalendarEvent> ParseChildEvents(EventDataset eventDataSet)
        {
            var list = new List<CalendarEvent>();
            // Children get only the common properties and no recurrence rule, so each stays a
            // single occurrence.
            foreach (Storage.Entities.CalendarEvent dbRoot in eventDataSet.Children)
            {
                var root = new CalendarEvent();
                SetCommonProperties(dbRoot, root);
                list.Add(root);
            }

            return list;
        }

        private static CalendarEvent ParseMainEvent(EventDataset eventDataSet)
        {
            var result = new CalendarEvent();
            SetCommonProperties(eventDataSet.Root, result);
            // The root is the series master, so it carries no recurrence id.
            result.RecurrenceId = null;
            if (eventDataSet.Root.RecurrenceType == EventRecurrenceType.Recurring)
            {
                SetReccurence(eventDataSet.Root, result);
            }
            
            return result;
        }
        
        private static void SetCommonProperties(OfficeSuite.Calendar.Storage.Entities.CalendarEvent source, CalendarEvent target)
        {
            target.Created = new CalDateTime(source.CreationDateTime);
            // Start and end each go through ToTimeZone with their own stored zone id, so the two
            // zones can differ.
            target.Start = new CalDateTime(source.StartDateTime).ToTimeZone(source.StartDateTimeZoneId);
            target.End = new CalDateTime(source.EndDateTime).ToTimeZone(source.EndDateTimeZoneId);
            target.Summary = source.Summary;
            target.Uid = source.ComponentIdentifier;
            target.Description = source.Description;
            target.Location = source.Location;
            // Default gives an empty string. Any other member becomes its enum member name in
            // upper case, which is how iCalendar spells these property values.
            target.Class = source.ScheduleType == EventScheduleType.Default
                                   ? string.Empty
                                   : Enum.GetName(typeof(EventScheduleType), source.ScheduleType).ToUpper();
            // Unlike class and transparency, a default status gives null rather than an empty
            // string.
            target.Status = source.EventStatus == ParticipationStatus.Default
                                    ? null
                                    : Enum.GetName(typeof(ParticipationStatus), source.EventStatus).ToUpper();
            target.Transparency = source.Transparency == EventTransparency.Default
                                          ? string.Empty
                                          : Enum.GetName(typeof(EventTransparency), source.Transparency).ToUpper();
            // RecurrenceId is always set here; ParseMainEvent clears it for the root event.
            target.RecurrenceId = new CalDateTime(source.RecurrenceIdDateTime, source.RecurrenceIdTimeZoneId);
            target.LastModified = new CalDateTime(source.ComponentLastModifiedDateTime);
            target.Sequence = source.ComponentSequence;
            // The organizer is set only when an address is stored. The Uri constructor throws if
            // that address is not an absolute URI.
            if (!string.IsNullOrEmpty(source.OrganizerAddress))
            {
                target.Organizer = new Organizer
                {
                    Value = new Uri(source.OrganizerAddress),
                    CommonName = source.OrganizerDisplayName
                };
            }
        }

        public static IEnumerable<CalendarEvent> FromEventDataSet(EventDataset eventDataSet)
        {
            // The root comes first, then the children in dataset order.
            var result = new List<CalendarEvent>{ParseMainEvent(eventDataSet)};
            result.AddRange(ParseChildEvents(eventDataSet));
            return result;
        }

        /// <summary>
        /// Sets the reccurence data of the target object base on the source (dto) object
        /// </summary>
        public static void SetReccurence(OfficeSuite.Calendar.Storage.Entities.CalendarEvent source, CalendarEvent target)
        {
            var recurrencePattern = new RecurrencePattern();

            // Until, Count and Interval are copied as stored with no check; only the By lists
            // below are guarded.
            recurrencePattern.Frequency = source.Frequency;
            recurrencePattern.Until = source.UntilDateTime;
            recurrencePattern.Count = source.RecurrenceCount;
            recurrencePattern.Interval = source.RecurrenceInterval;
            // Each By list is copied only when it is non-null and has items, so a null list is
            // skipped rather than dereferenced.
            if (source.BySecond?.Any() == true)
            {
                recurrencePattern.BySecond.AddRange(source.BySecond);
            }
            
            if (source.ByMinute?.Any() == true)
            {
                recurrencePattern.ByMinute.AddRange(source.ByMinute);
            }
            
            if (source.ByHour?.Any() == true)
            {
                recurrencePattern.ByHour.AddRange(source.ByHour);
            }
            
            if (source.ByDay?.Any() == true)
            {
                // Each stored day becomes a WeekDay whose offset is cast straight to
                // FrequencyOccurrence, so stored offsets must use that enum's numbering.
                recurrencePattern.ByDay.AddRange(source.ByDay.Select(bd => new WeekDay(bd.DayOfWeek, (Ical.Net.FrequencyOccurrence)bd.Offset)));
            }
            
            if (source.ByMonthDay?.Any() == true)
            {
                recurrencePattern.ByMonthDay.AddRange(source.ByMonthDay);
            }

            if (source.ByYearDay?.Any() == true)
            {
                recurrencePattern.ByYearDay.AddRange(source.ByYearDay);
            }
            
            if (source.ByWeekNo?.Any() == true)
            {
                recurrencePattern.ByWeekNo.AddRange(source.ByWeekNo);
            }

            if (source.ByMonth?.Any() == true)
            {
                recurrencePattern.ByMonth.AddRange(source.ByMonth);
            }

            if (source.BySetPos?.Any() == true)
            {
                recurrencePattern.BySetPosition.AddRange(source.BySetPos);
            }

            // Each deleted occurrence is stored as ticks. The ticks are read as UTC and added to
            // ExceptionDates as a PeriodList of its own with one date.
            if (source.DeletedOcurrences?.Any() == true)
            {
                foreach (var deletedDate in source.DeletedOcurrences)
                {
                    var excp = new PeriodList
                    {
                        new CalDateTime(new DateTime(deletedDate, DateTimeKind.Utc))
                    };
                    target.ExceptionDates.Add(excp);
                }
            }

            // The pattern is added once, after all of its lists are filled.
            target.RecurrenceRules.Add(recurrencePattern);
        }
    }
}
