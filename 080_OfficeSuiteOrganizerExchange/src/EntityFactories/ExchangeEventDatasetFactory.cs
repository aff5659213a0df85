/*
 * Turns the appointments that make up one Exchange calendar series into an EventDataset. Create
 * splits the input into at most one root (an appointment without an iCal recurrence id) and its
 * exceptions, and converts each one through the injected calendar event factory, passing the root
 * as context. It then marks the exceptions as Overridden, copies the root's WeekStart onto them,
 * and clears a Cancelled status when the summary lacks a cancellation prefix. SetMainEventProps
 * maps the root's EWS recurrence onto RRULE-style fields and stores deleted and modified
 * occurrence starts as serialized ticks. ToSingleDayOfWeekCollection expands EWS day groups into
 * lists of weekdays.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Storage.Collections;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Common;
using Recurrence = Microsoft.Exchange.WebServices.Data.Recurrence;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using SingleColumnIntCollection = OfficeSuite.Organizer.Common.SingleColumnIntCollection;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
    internal class ExchangeEventDatasetFactory : IExchangeEventDatasetFactory
    {
        private readonly ExchangeService exchangeService;
        private readonly IExchangeCalendarEventFactory calendarEventFactory;
        private readonly ILogger logger;

        public ExchangeEventDatasetFactory(ExchangeService exchangeService, IExchangeCalendarEventFactory calendarEventFactory, ILogger logger) 
        {
            this.exchangeService = exchangeService;
            this.calendarEventFactory = calendarEventFactory;
            this.logger = logger;
        }

        /// <summary>
        /// Logs and throws InvalidOperationException when a second appointment without
        /// ICalRecurrenceId appears. A series with no root is allowed: its exceptions are converted
        /// with a null root and no WeekStart is copied. An empty list yields an empty dataset.
        /// </summary>
        public EventDataset Create(Account account, ulong folderId, IReadOnlyList<Appointment> appointments)
        {
            Appointment root = null;
            // The total count is an upper bound, because every appointment goes either to root or
            // to this list.
            List<Appointment> exceptions = new List<Appointment>(appointments.Count);

            foreach (Appointment appointment in appointments)
            {
                if (appointment.ICalRecurrenceId == null)
                {
                    //probably an event's parent//root
                    if (root != null)
                    {
                        // The subject is read with TryGetProperty so that logging still works when
                        // Subject was not loaded. The RemoteId logged belongs to the first root
                        // found.
                        root.TryGetProperty(ItemSchema.Subject, out string subject);
                        logger.LogError($"{nameof(ExchangeEventDatasetFactory)}: There is more than 1 root appointment! RemoteId: {root.Id.UniqueId}; Name: {subject}");
                        throw new InvalidOperationException("There is more than 1 root appointment!");
                    }
                    else
                    {
                        root = appointment;
                    }
                }
                else
                {
                    //probably an event's instance/exception
                    exceptions.Add(appointment);
                }
            }

            var calendarEvents = new List<CalendarEvent>(appointments.Count);
            CalendarEvent rootEvent = null;
            if (root != null)
            {
                // The root appointment is passed both as the item to convert and as the series
                // root.
                rootEvent = calendarEventFactory.Create(account, folderId, root, root);
                // SetMainEventProps reads RecurrenceId, StartDate, EndDate and IsAllDay from
                // rootEvent, so it must run after the factory has filled them.
                SetMainEventProps(rootEvent, root);
                calendarEvents.Add(rootEvent);
            }
            
            foreach (Appointment ex in exceptions)
            {
                var exEvent = calendarEventFactory.Create(account, folderId, ex, root);
                // Every appointment that has a recurrence id is treated as an overridden instance,
                // whatever its content.
                exEvent.RecurrenceType = EventRecurrenceType.Overridden;
                //always set WeekStart for all CalendarEvents for comparisson in EventDataset
                if (rootEvent != null)
                {
                    // SetMainEventProps sets WeekStart only for weekly patterns. For other
                    // patterns, this copies whatever value the factory left on the root.
                    exEvent.WeekStart = rootEvent.WeekStart;
                }
                
                calendarEvents.Add(exEvent);
            }

            // This check runs after all events are built, so it covers the root and the exceptions
            // alike.
            foreach (var calendarEvent in calendarEvents)
            {
                if (calendarEvent.EventStatus == ParticipationStatus.Cancelled)
                {
                    // Both spellings are accepted, and the comparison is case-sensitive. A
                    // cancelled event titled "Canceled: Standup" stays Cancelled, while one titled
                    // "Standup" is reset to None.
                    if (!calendarEvent.Summary.StartsWith("Canceled: ") && !calendarEvent.Summary.StartsWith("Cancelled: "))
                    {
                        logger.LogWarn($"{nameof(ExchangeEventDatasetFactory)}.{nameof(Create)}: Event has status CANCELLED however Subject does not start with 'Canceled: ' so the Cancelled status was reset!");
                        calendarEvent.EventStatus = ParticipationStatus.None;
                    }
                }
            }

            return new EventDataset(calendarEvents);
        }

        /// <summary>
        /// Fills the recurrence fields of the root event from the EWS appointment's recurrence,
        /// deleted occurrences and modified occurrences. Recurrence types that none of the pattern
        /// branches handle leave Frequency, interval and the BY* fields untouched.
        /// </summary>
        private void SetMainEventProps(CalendarEvent root, Appointment appointment)
        {
            // Without a recurrence, RecurrenceId 0 means a standalone event and any other value
            // means a single occurrence. The method then returns before touching any recurrence
            // field.
            if (appointment.Recurrence == null)
            {
                if (root.RecurrenceId == 0)
                {
                    root.RecurrenceType = EventRecurrenceType.Single;
                }
                else
                {
                    root.RecurrenceType = EventRecurrenceType.Occurrence;
                }

                return;
            }

            root.RecurrenceType = EventRecurrenceType.Recurring;
            // Duration is the length of one occurrence. For example, a 10:00 start and an 11:30
            // end give 1h30m.
            root.Duration = root.EndDate - root.StartDate;

            if (appointment.DeletedOccurrences != null)
            {
                // For all-day events, the deleted occurrence's OriginalStart is converted from UTC
                // to the start time zone, so the stored ticks fall on local midnight. For example,
                // 22:00 UTC in a UTC+2 zone becomes 00:00 local. Other events keep the value as
                // returned.
                var deletedOcurrences = new SingleColumnLongCollection();
                foreach (DeletedOccurrenceInfo deletedOccurrence in appointment.DeletedOccurrences)
                {
                    var valTicks = deletedOccurrence.OriginalStart;
                    if (appointment.IsAllDayEvent)
                    {
                        valTicks = TimeZoneInfo.ConvertTimeFromUtc(deletedOccurrence.OriginalStart, appointment.StartTimeZone);
                    }
                        
                    deletedOcurrences.Add(valTicks.Ticks);
                }

                // An empty result is stored as null rather than as an empty serialized value. When
                // DeletedOccurrences itself is null, the field is left as it was.
                if (deletedOcurrences.Count > 0)
                {
                    root.DeletedOcurrences = deletedOcurrences.SerializedValue;
                }
                else
                {
                    root.DeletedOcurrences = null;
                }
            }

            if (appointment.ModifiedOccurrences != null)
            {
                var modifiedOcurrenceIds = new SingleColumnLongCollection();
                // Modified occurrences are stored as raw OriginalStart ticks, without the all-day
                // time-zone conversion used for deleted ones.
                modifiedOcurrenceIds.AddRange(appointment.ModifiedOccurrences.Select(x => x.OriginalStart.Ticks));
                if (modifiedOcurrenceIds.Count > 0)
                {
                    root.OverridenRecurrenceIds = modifiedOcurrenceIds.SerializedValue;
                }
                else
                {
                    root.OverridenRecurrenceIds = null;
                }
            }

            // Until has to be GMT Date (UTC) (https://icalendar.org/iCalendar-RFC-5545/3-3-10-recurrence-rule.html)
            if (appointment.Recurrence.HasEnd)
            {
                // For timed events, origStartDate's time of day is added to the local end date and
                // the sum is converted back to UTC, so Until lands at the start time of the last
                // day. All-day events keep the local end date unchanged.
                if (appointment.Recurrence.EndDate != null)
                {
                    DateTime origStartDate = TimeZoneInfo.ConvertTimeFromUtc(appointment.Start, appointment.StartTimeZone);
                    DateTime localEndDate = TimeZoneInfo.ConvertTimeFromUtc((DateTime)appointment.Recurrence.EndDate, appointment.StartTimeZone);
                    DateTime gmtEndDate;

                    if (root.IsAllDay)
                    { 
                        gmtEndDate = localEndDate;
                    }
                    else
                    {
                        gmtEndDate = TimeZoneInfo.ConvertTimeToUtc(localEndDate + origStartDate.TimeOfDay, appointment.StartTimeZone);
                    }

                    root.Until = gmtEndDate.Ticks;
                }
                // The count is checked independently of the end date, so both Until and
                // RecurrenceCount can be set.
                if (appointment.Recurrence.NumberOfOccurrences != null)
                {
                    root.RecurrenceCount = (int)appointment.Recurrence.NumberOfOccurrences;
                }
            }

            if (appointment.Recurrence is Recurrence.DailyPattern dailyPatern)
            {
                root.Frequency = RecurrenceFrequency.Daily;
                root.RecurrenceInterval = dailyPatern.Interval;
            }
            else if (appointment.Recurrence is Recurrence.WeeklyPattern weeklyPatern)
            {
                root.Frequency = RecurrenceFrequency.Weekly;
                root.RecurrenceInterval = weeklyPatern.Interval;

                // Each EWS day is cast directly to System.DayOfWeek with ordinal 0, meaning every
                // such weekday in the week. This relies on Sunday through Saturday having the same
                // numeric values in both enums.
                var byDay = new SingleDayOfWeekCollection();
                foreach (var dayOfWeek in weeklyPatern.DaysOfTheWeek)
                {
                    byDay.Add(new WeekDay((System.DayOfWeek)dayOfWeek, 0));
                }
                root.ByDay = byDay.SerializedValue;

                // This branch is the only place that sets WeekStart, and exceptions copy it from
                // here.
                root.WeekStart = weeklyPatern.FirstDayOfWeek;
            }
            else if (appointment.Recurrence is Recurrence.MonthlyPattern monthlyPatern)
            {
                root.Frequency = RecurrenceFrequency.Monthly;
                root.RecurrenceInterval = monthlyPatern.Interval;

                var monthDays = new SingleColumnIntCollection();
                // An absolute monthly pattern always yields exactly one BYMONTHDAY value.
                monthDays.Add(monthlyPatern.DayOfMonth);
                root.ByMonthDay = monthDays.SerializedValue;
            }
            else if (appointment.Recurrence is Recurrence.RelativeMonthlyPattern relativeMontlhyPattern)
            {
                root.Frequency = RecurrenceFrequency.Monthly;
                root.RecurrenceInterval = relativeMontlhyPattern.Interval;

                // The EWS index First to Fourth (0 to 3) becomes ordinal 1 to 4, and Last becomes
                // -1. For example, "third Tuesday" gives ordinal 3, which produces BYDAY 3TU.
                int recurrenceNr = relativeMontlhyPattern.DayOfTheWeekIndex == Microsoft.Exchange.WebServices.Data.DayOfTheWeekIndex.Last ? -1 : (int)relativeMontlhyPattern.DayOfTheWeekIndex + 1;
                var byDay = ToSingleDayOfWeekCollection(relativeMontlhyPattern.DayOfTheWeek, recurrenceNr);

                root.ByDay = byDay.SerializedValue;
            }
            else if (appointment.Recurrence is Recurrence.YearlyPattern yearlyPattern)
            {
                root.Frequency = RecurrenceFrequency.Yearly;
                // The interval is fixed at 1 in this branch, so the pattern's own interval is not
                // read here.
                root.RecurrenceInterval = 1;

                var monthDays = new SingleColumnIntCollection();
                monthDays.Add(yearlyPattern.DayOfMonth);
                root.ByMonthDay = monthDays.SerializedValue;

                var months = new SingleColumnIntCollection();
                // The EWS Month value is cast to int to serve as the BYMONTH number.
                months.Add((int)yearlyPattern.Month);
                root.ByMonth = months.SerializedValue;
            }
            else if (appointment.Recurrence is Recurrence.RelativeYearlyPattern relativeYearlyPattern)
            {
                // This uses the same ordinal mapping as the relative monthly pattern: First to
                // Fourth become 1 to 4, and Last becomes -1.
                int recurrenceNr = relativeYearlyPattern.DayOfTheWeekIndex == Microsoft.Exchange.WebServices.Data.DayOfTheWeekIndex.Last ? -1 : (int)relativeYearlyPattern.DayOfTheWeekIndex + 1;

                root.Frequency = RecurrenceFrequency.Yearly;
                root.RecurrenceInterval = 1;

                var byDay = ToSingleDayOfWeekCollection(relativeYearlyPattern.DayOfTheWeek, recurrenceNr);
                root.ByDay = byDay.SerializedValue;

                var months = new SingleColumnIntCollection();
                months.Add((int)relativeYearlyPattern.Month);
                root.ByMonth = months.SerializedValue;
            }
        }

        /// <summary>
        /// Expands an EWS day selector into weekdays that all share one ordinal. Day gives all
        /// seven days, Weekday gives Monday to Friday, WeekendDay gives Saturday and Sunday, and
        /// any other value gives one day. For example, Last combined with Weekday yields -1MO
        /// through -1FR.
        /// </summary>
        private SingleDayOfWeekCollection ToSingleDayOfWeekCollection(Microsoft.Exchange.WebServices.Data.DayOfTheWeek dayofTheWeek, int offset)
        {
            var singleDayOfWeekCollection = new SingleDayOfWeekCollection();
            if (dayofTheWeek == Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Day)
            {
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Sunday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Monday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Tuesday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Wednesday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Thursday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Friday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Saturday, offset));
            }
            else if (dayofTheWeek == Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Weekday)
            {
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Monday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Tuesday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Wednesday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Thursday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Friday, offset));
            }
            else if (dayofTheWeek == Microsoft.Exchange.WebServices.Data.DayOfTheWeek.WeekendDay)
            {
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Saturday, offset));
                singleDayOfWeekCollection.Add(new WeekDay(System.DayOfWeek.Sunday, offset));
            }
            else
            {
                // The cast relies on the EWS values for Sunday through Saturday matching
                // System.DayOfWeek's values 0 to 6.
                singleDayOfWeekCollection.Add(new WeekDay((System.DayOfWeek)dayofTheWeek, offset));
            }
            return singleDayOfWeekCollection;
        }
    }
}
