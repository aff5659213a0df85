/*
 * Builds an Ical.Net calendar from stored events, either from whole EventDatasets or from one
 * stored event. For datasets, GetMainEventProps builds each root through
 * EventToCalNetAdapterBuilder and then rebuilds its RRULE and EXDATEs from the stored recurrence
 * fields. Each child is produced by the builder alone. Every produced event is recorded in
 * IdEventMap under its stored Id. The time zone names used by DTSTART and DTEND are collected,
 * then added to the calendar once each after all events are in place. The encodings read here
 * match those written by CalNetToEventDatasetAdapter.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Storage.Collections;
using SingleColumnIntCollection = OfficeSuite.Organizer.Common.SingleColumnIntCollection;

namespace OfficeSuite.Calendar.Core.Adapters
{
    /// <summary>
    /// Adapts a layered EventDataset object to an Ical.Net.Calendar
    /// </summary>
    internal class EventDatasetToCalNetAdapter : Ical.Net.Calendar
    {
        /// <summary>
        /// Passed on to every builder that GetMainEventProps creates.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Maps each stored event Id to the Ical.Net event produced from it. A later event with the
        /// same Id replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<ulong, CalendarEvent> idEventMap = [];
        public IReadOnlyDictionary<ulong, CalendarEvent> IdEventMap => idEventMap;

        /// <summary>
        /// The options callback is applied to every builder before Build, for roots and children
        /// alike.
        /// </summary>
        public EventDatasetToCalNetAdapter(
            IHtmlToTextConverter htmlToTextConverter,
            IEnumerable<EventDataset> datasets,
            Action<IEventToCalNetAdapterBuilder> options,
            ILogger logger)
        {
            this.logger = logger;

            ProductId = "Sample Mailer - https://mailer.example/app";

            // Zone names are gathered across all events and deduplicated at the end, so a zone
            // shared by many events is added once.
            var timeZoneIds = new List<string>();

            foreach (var dataset in datasets)
            {
                if (dataset.HasRoot)
                {
                    var adaptedMainEvent = GetMainEventProps(dataset.Root, options, htmlToTextConverter);
                    timeZoneIds.AddRange(GetTimeZones(adaptedMainEvent));
                    this.Events.Add(adaptedMainEvent);
                    idEventMap[dataset.Root.Id] = adaptedMainEvent;
                }

                foreach (var entityChildEvent in dataset.Children)
                {
                    // Children are built like the root, but no RRULE or EXDATE handling is applied
                    // to them here.
                    var eventBuilder = new EventToCalNetAdapterBuilder(entityChildEvent, this, htmlToTextConverter, logger);
                    options(eventBuilder);
                    var adaptedChildEvent = eventBuilder.Build();

                    this.Events.Add(adaptedChildEvent);
                    idEventMap[entityChildEvent.Id] = adaptedChildEvent;
                    timeZoneIds.AddRange(GetTimeZones(adaptedChildEvent));
                }
            }

            foreach (var timeZoneId in timeZoneIds.Distinct())
            {
                AddTimeZone(timeZoneId);
            }
        }

        /// <summary>
        /// Adapts one stored event directly with EventToCalNetAdapter, without builder options and
        /// without the recurrence handling of GetMainEventProps.
        /// </summary>
        public EventDatasetToCalNetAdapter(
            IHtmlToTextConverter htmlToTextConverter,
            Storage.Entities.CalendarEvent calendarEvent,
            ILogger logger)
        {
            var calendarEventAdapter = new EventToCalNetAdapter(calendarEvent, this, htmlToTextConverter, logger);
            Events.Add(calendarEventAdapter);
            idEventMap[calendarEvent.Id] = calendarEventAdapter;

            foreach (var timeZoneId in GetTimeZones(calendarEventAdapter).Distinct())
            {
                AddTimeZone(timeZoneId);
            }
        }

        /// <summary>
        /// Yields DTSTART's zone name, then DTEND's. A time without a zone name yields nothing, and
        /// the two names may repeat, so callers apply Distinct.
        /// </summary>
        private IEnumerable<string> GetTimeZones(CalendarEvent calendarEvent)
        {
            if (calendarEvent.DtStart.TimeZoneName is not null)
            {
                yield return calendarEvent.DtStart.TimeZoneName;
            }

            if (calendarEvent.DtEnd.TimeZoneName is not null)
            {
                yield return calendarEvent.DtEnd.TimeZoneName;
            }
        }

        /// <summary>
        /// Builds the event through the configured builder, then adds EXDATEs and one RRULE only
        /// when the stored root is Recurring. Single and other types are returned as built.
        /// </summary>
        private CalendarEvent GetMainEventProps(
            Storage.Entities.CalendarEvent entityRootEvent,
            Action<IEventToCalNetAdapterBuilder> options,
            IHtmlToTextConverter htmlToTextConverter)
        {
            var eventBuilder = new EventToCalNetAdapterBuilder(entityRootEvent, this, htmlToTextConverter, logger);
            options(eventBuilder);
            var adaptedMainEvent = eventBuilder.Build();

            if (entityRootEvent.RecurrenceType == EventRecurrenceType.Recurring)
            {
                // Occurrences of the series keep their length through DTEND (Ical.Net 5 takes DURATION or DTEND, not both).

                var recurrenceRule = new Ical.Net.DataTypes.RecurrencePattern();

                // Each deleted occurrence becomes its own EXDATE property holding a single date.
                // The reading side takes every entry of each list, so this reads back the same.
                foreach (var deletedOccurrence in (SingleColumnLongCollection)entityRootEvent.DeletedOcurrences)
                {
                    // With a start zone, stored ticks are UTC and are converted into that zone for
                    // output. Otherwise the series is all day, and they are written as a date with
                    // no time, like its DTSTART.
                    if (entityRootEvent.StartDateTimeZoneId != null)
                    {
                        var deletedOccurenceAsDateTime = new DateTime(deletedOccurrence, DateTimeKind.Utc).FromUtc(entityRootEvent.StartDateTimeZoneId);
                    
                        // The UTC instant is converted into the series' start zone. For example,
                        // stored ticks for 14:00 UTC with a start zone of Europe/Berlin in summer
                        // are written as 16:00 in that zone.
                        var asCalDateTimeTimeZoned = new CalDateTime(new DateTime(deletedOccurrence, DateTimeKind.Utc))
                            .ToTimeZone(entityRootEvent.StartDateTimeZoneId);
                        
                        adaptedMainEvent.ExceptionDates.Add(asCalDateTimeTimeZoned);
                    }
                    else
                    {
                        // The null zone and the false argument give a date-only value taken from
                        // the stored ticks as they are.
                        adaptedMainEvent.ExceptionDates.Add(new CalDateTime(new DateTime(deletedOccurrence, DateTimeKind.Utc), null, false));
                    }
                }

                // A stored 0 means no COUNT, so it does not emit COUNT=0.
                recurrenceRule.Count = entityRootEvent.RecurrenceCount > 0 ? entityRootEvent.RecurrenceCount : null;
                recurrenceRule.FirstDayOfWeek = entityRootEvent.WeekStart;
                // Mapped by member name, the reverse of the RecurrenceFrequency mapping used when
                // reading.
                recurrenceRule.Frequency = Enum.GetName(typeof(RecurrenceFrequency), entityRootEvent.Frequency).ToEnum<FrequencyType>();
                recurrenceRule.Interval = entityRootEvent.RecurrenceInterval;

                // A null stored value gives a null list, so that BY part is left out of the rule.
                recurrenceRule.BySecond = ((SingleColumnIntCollection)entityRootEvent.BySecond)?.ToList();
                recurrenceRule.ByMinute = ((SingleColumnIntCollection)entityRootEvent.ByMinute)?.ToList();
                recurrenceRule.ByHour = ((SingleColumnIntCollection)entityRootEvent.ByHour)?.ToList();
                // A stored offset of 0 means a plain weekday. Ical.Net rejects an offset of 0, so a
                // plain MO is written as MO, not 0MO.
                recurrenceRule.ByDay = ((SingleDayOfWeekCollection)entityRootEvent.ByDay)?.Select(d => 
                    d.Offset == 0 ? new Ical.Net.DataTypes.WeekDay(d.DayOfWeek) : new Ical.Net.DataTypes.WeekDay(d.DayOfWeek, d.Offset)).ToList();
                recurrenceRule.ByMonthDay = ((SingleColumnIntCollection)entityRootEvent.ByMonthDay)?.ToList();
                recurrenceRule.ByYearDay = ((SingleColumnIntCollection)entityRootEvent.ByYearDay)?.ToList();
                recurrenceRule.ByWeekNo = ((SingleColumnIntCollection)entityRootEvent.ByWeekNo)?.ToList();
                recurrenceRule.ByMonth = ((SingleColumnIntCollection)entityRootEvent.ByMonth)?.ToList();
                recurrenceRule.BySetPosition = ((SingleColumnIntCollection)entityRootEvent.BySetPos)?.ToList();
                // Stored Until ticks are treated as UTC; 0 means no UNTIL.
                recurrenceRule.Until = entityRootEvent.Until > 0 ? new CalDateTime(new DateTime(entityRootEvent.Until, DateTimeKind.Utc)) : null;

                // The rule is attached only after all its parts are set, and it is the only RRULE
                // this method adds.
                adaptedMainEvent.RecurrenceRules.Add(recurrenceRule);
            }

            return adaptedMainEvent;
        }
    }
}
