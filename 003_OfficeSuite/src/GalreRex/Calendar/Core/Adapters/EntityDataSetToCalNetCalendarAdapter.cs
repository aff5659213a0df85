/*
 * Builds an iCalendar document from a stored event dataset. The root event goes through
 * GetMainEventProps, which adds a recurrence rule and exception dates when the root recurs. Each
 * child goes through EntityEventToCalNetEventAdapter with this calendar passed as its parent. Time
 * zone names from every event's start and end are gathered and deduplicated, and one time zone is
 * added per name. The calendar is then serialized once into Content at the end of the constructor,
 * so later changes to the instance do not change Content.
 */
using System.Collections.Generic;
using System.Linq;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using TimeZone = Ical.Net.CalendarComponents.TimeZone;

namespace OfficeSuite.Calendar.Core.Adapters
{
    class EntityDataSetToCalNetCalendarAdapter : Ical.Net.Calendar
    {
        /// <summary>
        /// Used only by the constructor's final serialization.
        /// </summary>
        private readonly CalendarSerializer serializer = new CalendarSerializer();

        public EntityDataSetToCalNetCalendarAdapter(EventDataset eventSet)
        {
            // May hold the same zone name several times; duplicates are removed before time zones
            // are added.
            var timeZones = new List<string>();
            // The root is converted and added before any child, so it is the first event in the
            // output.
            var rootEvent = GetMainEventProps(eventSet.Root);
            
            timeZones.AddRange(GetTimeZones(rootEvent));
            Events.Add(rootEvent);

            foreach (var subEvent in eventSet.Children)
            {
                EntityEventToCalNetEventAdapter eventAdapter = new EntityEventToCalNetEventAdapter(subEvent, this);
                Events.Add(eventAdapter);

                timeZones.AddRange(GetTimeZones(eventAdapter));
            }

            // METHOD is taken from the root event only, whatever the children hold.
            Method = eventSet.Root.Method;
            
            // Distinct keeps one entry per name: three events that all start and end in
            // "Europe/Berlin" yield six entries but one AddTimeZone call.
            foreach (var timeZone in timeZones.Distinct())
            {
                AddTimeZone(timeZone);
            }

            // Serialization runs last so the text includes the events, the method and the time
            // zones added above.
            Content = serializer.SerializeToString(this);
        }

        public string Content { get; private set; }

        /// <summary>
        /// Yields zero, one or two names; a start or end without a zone name, as on all-day events,
        /// adds nothing.
        /// </summary>
        private IEnumerable<string> GetTimeZones(CalendarEvent calendarEvent)
        {
            if (calendarEvent.DtStart.TimeZoneName != null)
            {
                yield return calendarEvent.DtStart.TimeZoneName;
            }

            if (calendarEvent.DtEnd.TimeZoneName != null)
            {
                yield return calendarEvent.DtEnd.TimeZoneName;
            }
        }

        /// <summary>
        /// A non-recurring entity is returned as the plain adapter, with no duration, rule or
        /// exception dates.
        /// </summary>
        private CalendarEvent GetMainEventProps(Storage.Entities.CalendarEvent entityRootEvent)
        {
            var rootEvent = new EntityEventToCalNetEventAdapter(entityRootEvent, this);
            if (entityRootEvent.RecurrenceType == EventRecurrenceType.Recurring)
            {
                // The stored duration is passed to the TimeSpan constructor as ticks.
                rootEvent.Duration = new System.TimeSpan(entityRootEvent.Duration);

                var rootEventRecurRule = new RecurrencePattern();
                // Each deleted occurrence becomes its own exception-date list holding one date.
                foreach (var deleted in entityRootEvent.DeletedOcurrences)
                {
                    var exDate = new PeriodList
                    {
                        TzId = entityRootEvent.StartDateTimeZoneId,
                    };

                    // Timed events convert the stored UTC ticks into the start zone, so the
                    // exception date is expressed in the same zone as DTSTART.
                    if (entityRootEvent.StartDateTimeZoneId != null)
                    {
                        new System.DateTime(deleted, System.DateTimeKind.Utc).FromUtc(entityRootEvent.StartDateTimeZoneId);

                        var newDate = new CalDateTime(new System.DateTime(deleted, System.DateTimeKind.Utc));
                        var withNewTimeZone = newDate.ToTimeZone(entityRootEvent.StartDateTimeZoneId);


                        exDate.Add(withNewTimeZone);
                    }
                    else
                    {
                        // All day event
                        var newDate = new CalDateTime(new System.DateTime(deleted, System.DateTimeKind.Utc));
                        // All-day branch: the date is written as a bare date with no zone and no
                        // time part.
                        newDate.TzId = null;
                        newDate.HasTime = false;
                        exDate.Add(newDate);
                    }

                    rootEvent.ExceptionDates.Add(exDate);
                }

                // A count of 0 or -1 becomes int.MinValue; a positive count such as 5 is copied
                // unchanged.
                rootEventRecurRule.Count = entityRootEvent.RecurrenceCount <= 0 ? int.MinValue : entityRootEvent.RecurrenceCount;
                rootEventRecurRule.FirstDayOfWeek = entityRootEvent.WeekStart;
                // The frequency is mapped by enum member name, so both enums must share member
                // names; FrequencyType.None is passed as the default.
                rootEventRecurRule.Frequency =
                    System.Enum.GetName(typeof (RecurrenceFrequency), entityRootEvent.Frequency).ToEnum(
                        FrequencyType.None);
                rootEventRecurRule.Interval = entityRootEvent.RecurrenceInterval;

                rootEventRecurRule.BySecond = entityRootEvent.BySecond.ToList();
                rootEventRecurRule.ByMinute = entityRootEvent.ByMinute.ToList();
                rootEventRecurRule.ByHour = entityRootEvent.ByHour.ToList();
                // Each day keeps its offset, so Monday with offset 1 is the first Monday of the
                // period (BYDAY=1MO).
                rootEventRecurRule.ByDay = entityRootEvent.ByDay.Select(d => new Ical.Net.DataTypes.WeekDay(d.DayOfWeek, d.Offset)).ToList();
                rootEventRecurRule.ByMonthDay = entityRootEvent.ByMonthDay.ToList();
                rootEventRecurRule.ByYearDay = entityRootEvent.ByYearDay.ToList();
                rootEventRecurRule.ByWeekNo = entityRootEvent.ByWeekNo.ToList();
                rootEventRecurRule.ByMonth = entityRootEvent.ByMonth.ToList();
                rootEventRecurRule.BySetPosition = entityRootEvent.BySetPos.ToList();
                rootEventRecurRule.Until = new System.DateTime(entityRootEvent.Until);

                rootEvent.RecurrenceRules.Add(rootEventRecurRule);
            }

            return rootEvent;
        }

    }
}
