/*
 * Builds an EventDataset from every component sharing one resource: one master becomes Root and
 * the others become Children as single overridden occurrences. The constructor maps the master
 * with CalNetEventToEntityEventAdapter, then SetMainEventProps fills Root's recurrence fields.
 * Next, CalculateNextReminder finds Root's next alarm while skipping overridden occurrences, and
 * each child then gets its own reminder. The order matters: children copy Root.WeekStart, which
 * only SetMainEventProps sets. The master reminder step also changes Until and HasTime on the
 * parsed event after the recurrence fields have already been read.
 */
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using WeekDay = OfficeSuite.Calendar.Domain.WeekDay;
using SingleDayOfWeekCollection = OfficeSuite.Calendar.Storage.Collections.SingleDayOfWeekCollection;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Adapters
{
    internal class CalNetEventToEventSetAdapter : EventDataset
    {
        public CalNetEventToEventSetAdapter(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events, string eTag, string icsUri, int folderId, bool useTruePollAlarms = false)
        {
            // The master is the single component without a RecurrenceId, or the first component if
            // none lacks one. SingleOrDefault throws if more than one lacks it, and First throws
            // on an empty sequence.
            var mainEventMetadata = events.SingleOrDefault(c => c.RecurrenceId == null) ?? events.First();
            // Children are every component other than the chosen master, compared by reference.
            // The query is lazy and is enumerated again by each use below.
            var childEvents = events.Where(c => c != mainEventMetadata);

            Root = new CalNetEventToEntityEventAdapter(mainEventMetadata, eTag, icsUri, folderId);

            var childEventEntities = new List<CalendarEvent>();

            // Overridden occurrences are identified by the UTC ticks of each child's RecurrenceId.
            SetMainEventProps(mainEventMetadata, childEvents.Select(c => c.RecurrenceId.AsUtc.Ticks));

            CalculateNextReminder(mainEventMetadata, childEvents.Select(c => c.RecurrenceId.AsUtc.Ticks), useTruePollAlarms);

            foreach (var childCalNetEvent in childEvents)
            {
                var childEventEntity = new CalNetEventToEntityEventAdapter(childCalNetEvent, eTag, icsUri, folderId);

                // A child is always one occurrence and shares the master's week start.
                childEventEntity.RecurrenceType = EventRecurrenceType.SingleOccurence;
                childEventEntity.WeekStart = Root.WeekStart;
                CalculateNextReminder(childEventEntity, childCalNetEvent, useTruePollAlarms);

                childEventEntities.Add(childEventEntity);
            }

            Children = childEventEntities;
        }

        private WeekDay ToWeekDay(Ical.Net.DataTypes.WeekDay weekDay)
        {
            if (weekDay == null)
                return null;
            return new WeekDay(weekDay.DayOfWeek, weekDay.Offset);
        }

        /// <summary>
        /// An empty day list yields null rather than an empty collection. Otherwise each day keeps
        /// its offset, so -1FR becomes WeekDay(Friday, -1).
        /// </summary>
        private SingleDayOfWeekCollection ToSingleDayOfWeekCollection(List<Ical.Net.DataTypes.WeekDay> source)
        {
            if (source != null && !source.Any())
                return null;

            var collection = new SingleDayOfWeekCollection();
            collection.AddRange(source.Select(ToWeekDay));
            return collection;
        }

        private void SetMainEventProps(Ical.Net.CalendarComponents.CalendarEvent mainEventMetadata, IEnumerable<long> overridenRecurrences)
        {
            if (mainEventMetadata.RecurrenceRules.Any())
            {
                Root.RecurrenceType = EventRecurrenceType.Recurrent;
            }
            else
            {
                Root.RecurrenceType = EventRecurrenceType.NoRecurrence;
            }

            // Recurrence fields are filled only for a recurrent master, and only from its first
            // rule.
            if (Root.RecurrenceType == EventRecurrenceType.Recurrent)
            {
                Root.Duration = mainEventMetadata.Duration.Ticks;

                var recurrencePattern = mainEventMetadata.RecurrenceRules.FirstOrDefault();

                // Every date of each exception date list is taken. Ticks use the same
                // UTC-or-floating rule as StartDate, so the values compare directly.
                var deletedOccurrences = mainEventMetadata.ExceptionDates.SelectMany(pl => pl.Select(p => p.StartTime))
                    .Select(ed => Root.StartDateTimeZoneId != null ? ed.AsUtc.Ticks : ed.Ticks);

                if (deletedOccurrences.Any())
                {
                    Root.DeletedOcurrences = new SingleColumnLongCollection();
                    Root.DeletedOcurrences.AddRange(deletedOccurrences);
                }

                // A negative Count is stored as 0.
                Root.RecurrenceCount = Math.Max(0, recurrencePattern.Count);
                Root.WeekStart = recurrencePattern.FirstDayOfWeek;
                // Frequency is converted through its enum name, so Weekly passes as "Weekly" into
                // RecurrenceFrequency, with None as the default.
                Root.Frequency = Enum.GetName(typeof(Ical.Net.FrequencyType), recurrencePattern.Frequency).ToEnum(RecurrenceFrequency.None);
                Root.RecurrenceInterval = recurrencePattern.Interval;
                Root.BySecond = recurrencePattern.BySecond;
                Root.ByMinute = recurrencePattern.ByMinute;
                Root.ByHour = recurrencePattern.ByHour;
                Root.ByDay = ToSingleDayOfWeekCollection(recurrencePattern.ByDay);
                Root.ByMonthDay = recurrencePattern.ByMonthDay;
                Root.ByYearDay = recurrencePattern.ByYearDay;
                Root.ByWeekNo = recurrencePattern.ByWeekNo;
                Root.ByMonth = recurrencePattern.ByMonth;
                Root.BySetPos = recurrencePattern.BySetPosition;
                // Until is stored as its raw ticks, with no UTC conversion.
                Root.Until = recurrencePattern.Until.Ticks;

                if (overridenRecurrences.Any())
                {
                    Root.OverridenRecurrenceIds = new SingleColumnLongCollection();
                    Root.OverridenRecurrenceIds.AddRange(overridenRecurrences);
                }
            }
        }

        /// <summary>
        /// Alarms are searched from now to ten years ahead, with both bounds moved into the event's
        /// start and end zones. A floating start or end gets HasTime set to true, and each
        /// non-default Until is shifted from UTC into the start zone. Both of these change the
        /// parsed event itself before polling.
        /// </summary>
        private void CalculateNextReminder(Ical.Net.CalendarComponents.CalendarEvent mainEvent, IEnumerable<long> overridenRecurrences, bool useTruePollAlarms=false)
        {
            IDateTime clampedStart = new CalDateTime(DateTime.UtcNow);
            if (mainEvent.DtStart.TimeZoneName != null)
            {
                clampedStart = clampedStart.ToTimeZone(mainEvent.DtStart.TimeZoneName);
            }
            else
            {
                mainEvent.DtStart.HasTime = true;
            }

            IDateTime clampedEnd = new CalDateTime(DateTime.UtcNow.AddYears(10));
            if (mainEvent.DtEnd.TimeZoneName != null)
            {
                clampedEnd = clampedEnd.ToTimeZone(mainEvent.DtEnd.TimeZoneName);
            }
            else
            {
                mainEvent.DtEnd.HasTime = true;
            }


            if (mainEvent.RecurrenceRules != null)
            {
                foreach (var pattern in mainEvent.RecurrenceRules)
                {
                    if (pattern.Until != default)
                        pattern.Until = pattern.Until.FromUtc(mainEvent.DtStart.TimeZoneName);
                }
            }
            IList<AlarmOccurrence> alarmOccurrences;
            if (!useTruePollAlarms)
                alarmOccurrences = mainEvent.PollAlarms(clampedStart, clampedEnd).OrderBy(a=>a).ToList();
            else
                alarmOccurrences = mainEvent.TruePollAlarms(clampedStart, clampedEnd);
            // Each alarm is paired with the ticks of the occurrence it belongs to, found by
            // undoing the trigger offset. For example, a 09:45 alarm with a -900 second trigger
            // maps back to 10:00. Alarms whose occurrence is overridden are dropped, because each
            // child computes its own reminder.
            var filteredAlarmOccurrences = alarmOccurrences.Select
                (a => new Tuple<AlarmOccurrence, long>(a, a.Alarm?.Trigger?.Duration != null ? a.DateTime.AddSeconds(-(int)a.Alarm.Trigger.Duration.Value.TotalSeconds).AsUtc.Ticks : a.DateTime.AsUtc.Ticks)).ToList()
                .Where(a => !overridenRecurrences.Contains(a.Item2)).ToList();

            // Takes the first remaining alarm as a UTC value, or null when none is left.
            Root.NextReminderDateTime = filteredAlarmOccurrences.FirstOrDefault()?.Item1.DateTime.AsUtc;
        }

        /// <summary>
        /// Does the same for one child, but without changing HasTime or Until and without
        /// filtering. The result is stored on the child entity, not on Root.
        /// </summary>
        private void CalculateNextReminder(CalendarEvent childEventEntity, Ical.Net.CalendarComponents.CalendarEvent childCalNetEvent, bool useTruePollAlarms= false)
        {
            IDateTime clampedStart = new CalDateTime(DateTime.UtcNow);
            if (childCalNetEvent.DtStart.TimeZoneName != null)
            {
                clampedStart = clampedStart.ToTimeZone(childCalNetEvent.DtStart.TimeZoneName);
            }

            IDateTime clampedEnd = new CalDateTime(DateTime.UtcNow.AddYears(10));
            if (childCalNetEvent.DtEnd.TimeZoneName != null)
            {
                clampedEnd = clampedEnd.ToTimeZone(childCalNetEvent.DtEnd.TimeZoneName);
            }
            IList<AlarmOccurrence> alarmOccurrences;
            if (!useTruePollAlarms)
                alarmOccurrences = childCalNetEvent.PollAlarms(clampedStart, clampedEnd).OrderBy(a => a).ToList();
            else
                alarmOccurrences = childCalNetEvent.TruePollAlarms(clampedStart, clampedEnd);
                childEventEntity.NextReminderDateTime = alarmOccurrences.FirstOrDefault()?.DateTime.AsUtc;
        }
    }
}
