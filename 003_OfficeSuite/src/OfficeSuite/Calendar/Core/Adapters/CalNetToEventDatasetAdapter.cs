/*
 * Builds an EventDataset from a group of Ical.Net events: the event without a RECURRENCE-ID
 * becomes Root, and every other event becomes an overridden child. The constructor wraps each
 * event in a CalNetToEventAdapter. SetMainEventProps then fills the root's recurrence fields,
 * serializing EXDATEs, BY* lists and the overridden recurrence IDs into collection strings.
 * ToWeekDay and ToSingleDayOfWeekCollection turn Ical.Net BYDAY entries into the stored weekday
 * form. The root is handled before the children because each child copies the root's WeekStart
 * after SetMainEventProps has set it.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Adapters
{
    /// <summary>
    /// Adapts an Ical.Net.Calendar to an EventDataset (which is the model used in the api layer and UI layer).
    /// </summary>
    internal class CalNetToEventDatasetAdapter : EventDataset
    {
        /// <summary>
        /// The root and every child adapter get the same eTag, icsUri and folderId.
        /// </summary>
        internal CalNetToEventDatasetAdapter(
            ICalNetDescriptionFormatter descriptionFormatter,
            IEnumerable<CalendarEvent> events,
            string eTag,
            string icsUri,
            ulong folderId)
        {
            // SingleOrDefault throws if more than one event lacks a RecurrenceId, so the input may
            // hold at most one master event. If there is none, the dataset has no Root.
            var mainEventMetadata = events.SingleOrDefault(c => c.RecurrenceId == null);
            // When there is no master, mainEventMetadata is null and every event lands here as a
            // child.
            var overridenRecurrences = events.Where(c => c != mainEventMetadata);

            if (mainEventMetadata != null)
            {
                Root = new CalNetToEventAdapter(descriptionFormatter, mainEventMetadata, eTag, icsUri, folderId);
                // Each override is identified by its RecurrenceId in UTC ticks. The Select is lazy
                // and is only enumerated if the root turns out to be recurring.
                SetMainEventProps(mainEventMetadata, overridenRecurrences.Select(c => c.RecurrenceId.AsUtc.Ticks));
            }

            var childEvents = new List<Storage.Entities.CalendarEvent>();

            foreach (var overridenRecurrence in overridenRecurrences)
            {
                var childEvent = new CalNetToEventAdapter(descriptionFormatter, overridenRecurrence, eTag, icsUri, folderId);
                // Children are marked Overridden here, whatever type the adapter gave them.
                childEvent.RecurrenceType = EventRecurrenceType.Overridden;

                if (Root != null)
                {
                    // SetMainEventProps has already run, so this copies the WEEKST read from the
                    // master's rule. Without a root, the child keeps the value its adapter set.
                    childEvent.WeekStart = Root.WeekStart;
                }

                childEvents.Add(childEvent);
            }

            Children = childEvents;
        }


        /// <summary>
        /// Keeps the day and maps an absent offset to 0. For example, a plain TU becomes (Tuesday,
        /// 0) and -1FR becomes (Friday, -1).
        /// </summary>
        private WeekDay? ToWeekDay(Ical.Net.DataTypes.WeekDay? weekDay)
        {
            if (weekDay == null)
            {
                return null;
            }

            // Ical.Net library has a convention where if the weeday row in the RRULE is without an offset from its subset range
            // (the subset range is one of Day/Month/Year) then its value is null (minint in older versions), which is treated as 0
            // and the library throws an exception when trying to set an offset of 0, hence the ternary in the parameter "offset"
            return new WeekDay(weekDay.DayOfWeek, weekDay.Offset is null or int.MinValue ? 0 : weekDay.Offset.Value);
        }

        /// <summary>
        /// Converts an Ical.Net BYDAY list into the stored weekday collection, entry by entry
        /// through ToWeekDay. An empty list gives an empty collection.
        /// </summary>
        private SingleDayOfWeekCollection ToSingleDayOfWeekCollection(List<Ical.Net.DataTypes.WeekDay>? source)
        {
            var collection = new SingleDayOfWeekCollection();

            if (source != null && !source.Any())
            {
                return collection;
            }
            
            collection.AddRange(source.Select(ToWeekDay));

            return collection;
        }

        private void SetMainEventProps(CalendarEvent mainEventMetadata, IEnumerable<long> overridenRecurrences)
        {
            // The type is chosen by precedence: any RRULE makes it Recurring, otherwise a missing
            // RECURRENCE-ID makes it Single, else Occurrence. The constructor only passes the
            // event whose RecurrenceId is null, so from there the Occurrence branch is not
            // reached.
            if (mainEventMetadata.RecurrenceRules.Any())
            {
                Root.RecurrenceType = EventRecurrenceType.Recurring;
            }
            else if (mainEventMetadata.RecurrenceId == null)
            {
                Root.RecurrenceType = EventRecurrenceType.Single;
            }
            else
            {
                Root.RecurrenceType = EventRecurrenceType.Occurrence;
            }

            if (Root.RecurrenceType == EventRecurrenceType.Recurring)
            {
                // Duration is kept in ticks. For example, a one-hour event stores 36,000,000,000.
                Root.Duration = mainEventMetadata.EffectiveDuration.ToTimeSpanUnspecified().Ticks;
                // Only the first RRULE is read; any further rules are not stored.
                var recurrenceRule = mainEventMetadata.RecurrenceRules.FirstOrDefault();
                // EXDATEs are stored in UTC ticks when the series has a start time zone, and as
                // wall-clock ticks when it floats. The reverse adapter reads them the same way.
                var exceptionDatesAsLong = mainEventMetadata.ExceptionDates
                    .GetAllDates()
                    .Select(ed => 
                        Root.StartDateTimeZoneId != null ? ed.AsUtc.Ticks : ed.Value.Ticks);

                // With no EXDATEs, DeletedOcurrences is left as it was rather than cleared.
                if (exceptionDatesAsLong.Any())
                {
                    var deletedOccurrences = new SingleColumnLongCollection();
                    deletedOccurrences.AddRange(exceptionDatesAsLong);

                    if (deletedOccurrences.Count > 0)
                    {
                        Root.DeletedOcurrences = deletedOccurrences.SerializedValue;
                    }
                    else
                    {
                        Root.DeletedOcurrences = null;
                    }
                }

                // Ical.Net reports a missing COUNT as null, which is stored as 0,
                // meaning "no count". The reverse adapter maps 0 back to int.MinValue.
                Root.RecurrenceCount = Math.Max(0, recurrenceRule.Count ?? 0);
                Root.WeekStart = recurrenceRule.FirstDayOfWeek;
                // Frequency is mapped by member name, e.g. FrequencyType.Weekly becomes the
                // RecurrenceFrequency member named Weekly, with RecurrenceFrequency.None passed as
                // the fallback.
                Root.Frequency = Enum.GetName(typeof(FrequencyType), recurrenceRule.Frequency).ToEnum(RecurrenceFrequency.None);
                Root.RecurrenceInterval = recurrenceRule.Interval;

                // Each BY* list is serialized only when it has entries, so an empty or missing
                // list leaves the property unchanged.
                if (recurrenceRule.BySecond?.Count > 0)
                {
                    Root.BySecond = ((SingleColumnIntCollection)recurrenceRule.BySecond)?.SerializedValue;
                }

                if (recurrenceRule.ByMinute?.Count > 0)
                {
                    Root.ByMinute = ((SingleColumnIntCollection)recurrenceRule.ByMinute)?.SerializedValue;
                }

                if (recurrenceRule.ByHour?.Count > 0)
                {
                    Root.ByHour = ((SingleColumnIntCollection)recurrenceRule.ByHour)?.SerializedValue;
                }

                if (recurrenceRule.ByDay?.Count > 0)
                {
                    // BYDAY goes through ToSingleDayOfWeekCollection so that offsets are
                    // normalized to 0 where Ical.Net reports none.
                    Root.ByDay = ToSingleDayOfWeekCollection(recurrenceRule.ByDay)?.SerializedValue;
                }

                if (recurrenceRule.ByMonthDay?.Count > 0)
                {
                    Root.ByMonthDay = ((SingleColumnIntCollection)recurrenceRule.ByMonthDay)?.SerializedValue;
                }

                if (recurrenceRule.ByYearDay?.Count > 0)
                {
                    Root.ByYearDay = ((SingleColumnIntCollection)recurrenceRule.ByYearDay)?.SerializedValue;
                }

                if (recurrenceRule.ByWeekNo?.Count > 0)
                {
                    Root.ByWeekNo = ((SingleColumnIntCollection)recurrenceRule.ByWeekNo)?.SerializedValue;
                }

                if (recurrenceRule.ByMonth?.Count > 0)
                {
                    Root.ByMonth = ((SingleColumnIntCollection)recurrenceRule.ByMonth)?.SerializedValue;
                }

                if (recurrenceRule.BySetPosition?.Count > 0)
                {
                    Root.BySetPos = ((SingleColumnIntCollection)recurrenceRule.BySetPosition)?.SerializedValue;
                }

                // Until is stored as the ticks of its Value, and 0 means no UNTIL, which is the
                // value the reverse adapter tests for.
                Root.Until = recurrenceRule.Until?.Value.Ticks ?? 0;

                // Override IDs are written only for a recurring root that has at least one child
                // event.
                if (overridenRecurrences.Any())
                {
                    var overridenRecurrenceIds = new SingleColumnLongCollection();
                    overridenRecurrenceIds.AddRange(overridenRecurrences);
                    Root.OverridenRecurrenceIds = overridenRecurrenceIds.SerializedValue;
                }
            }
        }
    }
}
