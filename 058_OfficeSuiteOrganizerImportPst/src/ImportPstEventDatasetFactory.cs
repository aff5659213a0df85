/*
 * Turns one PST appointment into an EventDataset: a root CalendarEvent followed by one event for
 * each non-null exception entry in its recurrence pattern. Create parses the pattern only for
 * recurring appointments, then SetMainEventProps fills in the root's recurrence rule, deleted
 * occurrences and overridden IDs, and CreateExceptions builds the exception events. Every
 * recurrence ID and deletion time is stored as ticks, in UTC for timed events and as local
 * wall-clock time for all-day events. Because the root and its exceptions both use
 * GetRecurrenceId, the IDs listed on the root match the RecurrenceId of each exception event.
 */
#nullable enable
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using SingleColumnIntCollection = OfficeSuite.Organizer.Common.SingleColumnIntCollection;
using OfficeSuite.Storage.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

/// <summary>
/// Builds calendar events from PST appointments; the injected event factory supplies the base event
/// that each root or exception event starts from.
/// </summary>
internal class ImportPstEventDatasetFactory(
        IImportPstCalendarEventFactory importPstCalendarEventFactory,
        ICalendarLoader calendarLoader) : IImportPstEventDatasetFactory
{
    private readonly IImportPstCalendarEventFactory importPstCalendarEventFactory = importPstCalendarEventFactory;
    private readonly ICalendarLoader calendarLoader = calendarLoader;

    /// <summary>
    /// The root event always comes first in the dataset and its exceptions follow in pattern order;
    /// a non-recurring appointment yields a dataset with a single event.
    /// </summary>
    public EventDataset Create(PstAppointment pstAppointment)
    {
        List<CalendarEvent> events = [];

        RecurrencePatternStructure? recurrencePattern = null;
        if (pstAppointment.Recurring)
        {
            recurrencePattern = RecurrenceHelper.ParseRecurrencePattern(pstAppointment);
        }

        CalendarEvent root = this.importPstCalendarEventFactory.Create(pstAppointment);
        this.SetMainEventProps(root, pstAppointment, recurrencePattern);
        events.Add(root);

        if (recurrencePattern != null)
        {
            List<CalendarEvent> exceptions = this.CreateExceptions(pstAppointment, recurrencePattern);
            events.AddRange(exceptions);
        }

        return new EventDataset(events);
    }

    /// <summary>
    /// Fills in the recurrence data of the root event. The null-forgiving use of recurrencePattern
    /// below relies on Create having parsed a pattern for every appointment whose Recurrence is
    /// non-null.
    /// </summary>
    private void SetMainEventProps(
        CalendarEvent root,
        PstAppointment pstAppointment,
        RecurrencePatternStructure? recurrencePattern)
    {
        // Non-recurring path: the event is Single or Overridden based on the RecurrenceId the
        // factory set, and an appointment flagged as an exception may then get its RecurrenceId
        // rebuilt from its own properties.
        if (pstAppointment.Recurrence == null)
        {
            if (root.RecurrenceId == 0)
            {
                // root event
                root.RecurrenceType = EventRecurrenceType.Single;
            }
            else
            {
                // exception
                root.RecurrenceType = EventRecurrenceType.Overridden;
            }

            if (pstAppointment.IsException)
            {
                // If neither lookup succeeds, the RecurrenceId and type chosen just above are
                // kept.
                if (TryGetRecurrenceIdFromAppointment(pstAppointment, out long recurrenceId))
                {
                    root.RecurrenceId = recurrenceId;
                    root.RecurrenceType = EventRecurrenceType.Overridden;
                }
                else if (TryGetRecurrenceIdFromAttachment(pstAppointment, out recurrenceId))
                {
                    root.RecurrenceId = recurrenceId;
                    root.RecurrenceType = EventRecurrenceType.Overridden;
                }
            }
            return;
        }

        root.RecurrenceType = EventRecurrenceType.Recurring;
        // The rule stores one occurrence length, and later occurrences are placed from the rule,
        // so the root's own span is kept as the duration.
        root.Duration = root.EndDate - root.StartDate;

        if (recurrencePattern!.DeletedDates != null)
        {
            SingleColumnLongCollection deletedDates = [];

            // Each deleted date carries only the day. StartTimeOffset, in minutes from midnight,
            // adds the start time: with an offset of 540 the entry becomes 09:00 local, which for
            // a timed event is then converted to UTC in the appointment's zone.
            foreach (DateTime deletedDate in recurrencePattern.DeletedDates)
            {
                // convert deletion guid date to utc event start time.
                DateTime startApptDate = deletedDate.AddMinutes(recurrencePattern.StartTimeOffset);
                DateTime deletionDateTimeUtc = startApptDate;
                if (!pstAppointment.IsAllDayEvent)
                {
                    deletionDateTimeUtc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(startApptDate, DateTimeKind.Unspecified), pstAppointment.GetTimeZoneInfo());
                }

                deletedDates.Add(deletionDateTimeUtc.Ticks);
            }

            // An empty list is stored as null so the event never holds an empty serialized
            // collection.
            if (deletedDates.Count > 0)
            {
                root.DeletedOcurrences = deletedDates.SerializedValue;
            }
            else
            {
                root.DeletedOcurrences = null;
            }
        }

        if (recurrencePattern.ExceptionInfos != null)
        {
            // Uses the same GetRecurrenceId conversion as CreateException, so each ID listed here
            // equals the RecurrenceId of one of the exception events built later.
            SingleColumnLongCollection overriddedRecurrenceIds = [];
            overriddedRecurrenceIds.AddRange(
                    recurrencePattern.ExceptionInfos.Where(x => x != null).Select(x => this.GetRecurrenceId(pstAppointment, x!)));
            if (overriddedRecurrenceIds.Count > 0)
            {
                root.OverridenRecurrenceIds = overriddedRecurrenceIds.SerializedValue;
            }
            else
            {
                root.OverridenRecurrenceIds = null;
            }
        }

        // NEVER_END and unknown end types leave RecurrenceCount and Until untouched.
        switch (recurrencePattern.EndType)
        {
            case EndType.NEVER_END:
                break;
            case EndType.END_AFTER_N_OCCURRENCES:
                root.RecurrenceCount = recurrencePattern.OccurrenceCount;
                break;
            case EndType.END_BY_DATE:
                // Until is the pattern's end date at the same time of day the series starts, taken
                // in the appointment's zone; for a 09:30 start it is the end date at 09:30 local,
                // converted to UTC. All-day series keep the bare end date.
                if (recurrencePattern.EndDate != null)
                {
                    DateTime startTime = pstAppointment.StartDateTime;
                    DateTime startTimeUtc = TimeZoneInfo.ConvertTimeFromUtc(startTime.ToUniversalTime(), pstAppointment.GetTimeZoneInfo());
                    DateTime endDate = DateTime.SpecifyKind(recurrencePattern.EndDate.Value, DateTimeKind.Unspecified);
                    DateTime untilTmp;
                    if (root.IsAllDay)
                    {
                        untilTmp = endDate;
                    }
                    else
                    {
                        untilTmp = TimeZoneInfo.ConvertTimeToUtc(endDate + startTimeUtc.TimeOfDay, pstAppointment.GetTimeZoneInfo());
                    }
                    root.Until = untilTmp.Ticks;
                }
                break;
            default:
                break;
        }

        switch (recurrencePattern.RecurFrequency)
        {
            case RecurFrequency.Daily:
                root.Frequency = RecurrenceFrequency.Daily;
                root.RecurrenceInterval = recurrencePattern.Period;
                break;
            case RecurFrequency.Weekly:
                root.Frequency = RecurrenceFrequency.Weekly;
                root.RecurrenceInterval = recurrencePattern.Period;
                SingleDayOfWeekCollection weekDays = [];
                // The day-of-week bitmask is expanded to individual weekdays with no occurrence
                // number, so every listed weekday recurs in each active week.
                weekDays.AddRange(Helper.GetWeekDaysFromMask(recurrencePattern.SpecificDayOfWeek));
                root.ByDay = weekDays.SerializedValue;
                root.WeekStart = recurrencePattern.FirstDayOfWeek;
                break;
            case RecurFrequency.Monthly:
                root.Frequency = RecurrenceFrequency.Monthly;
                root.RecurrenceInterval = recurrencePattern.Period;

                // A non-zero day of month means a fixed-date monthly rule; zero means an "nth
                // weekday" rule built from the weekday mask and occurrence type.
                if (recurrencePattern.SpecificDayOfMonth != 0)
                {
                    SingleColumnIntCollection days = [];

                    days.Add(recurrencePattern.SpecificDayOfMonth);

                    root.ByMonthDay = days.SerializedValue;
                }
                else
                {
                    SingleDayOfWeekCollection days = [];
                    // OccurFifth is passed as -1 while every other occurrence type passes its
                    // numeric enum value.
                    int occurrenceNumber = recurrencePattern.SpecificOccurrenceType == OccurrenceType.OccurFifth ? -1 : (int)recurrencePattern.SpecificOccurrenceType;

                    days.AddRange(Helper.GetWeekDaysFromMask(recurrencePattern.SpecificDayOfWeek, occurrenceNumber));

                    root.ByDay = days.SerializedValue;
                }
                break;
            case RecurFrequency.Yearly:
                root.Frequency = RecurrenceFrequency.Yearly;
                root.RecurrenceInterval = recurrencePattern.Period;

                if (recurrencePattern.SpecificDayOfMonth != 0)
                {
                    SingleColumnIntCollection days = [];

                    days.Add(recurrencePattern.SpecificDayOfMonth);

                    root.ByMonthDay = days.SerializedValue;
                }
                else
                {
                    SingleDayOfWeekCollection weekdays = [];
                    int occurrenceNumber = recurrencePattern.SpecificOccurrenceType == OccurrenceType.OccurFifth ? -1 : (int)recurrencePattern.SpecificOccurrenceType;

                    weekdays.AddRange(Helper.GetWeekDaysFromMask(recurrencePattern.SpecificDayOfWeek, occurrenceNumber));

                    root.ByDay = weekdays.SerializedValue;
                }

                // Yearly rules also need a month, and the pattern itself gives none here, so the
                // month of the series start in the appointment's zone is used.
                SingleColumnIntCollection months = [];

                DateTime startDateTime = pstAppointment.StartDateTime;
                DateTime startTime = TimeZoneInfo.ConvertTimeFromUtc(startDateTime.ToUniversalTime(), pstAppointment.GetTimeZoneInfo());
                months.Add(startTime.Month);
                root.ByMonth = months.SerializedValue;

                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Skips null entries in ExceptionInfos, matching the null filter used when the root's
    /// overridden IDs are collected, so both lists have the same length.
    /// </summary>
    private List<CalendarEvent> CreateExceptions(
            PstAppointment rootPstAppointment,
            RecurrencePatternStructure recurrencePattern)
    {
        List<CalendarEvent> events = [];

        if (recurrencePattern.ExceptionInfos != null)
        {
            foreach (ExceptionInfoStructure? exceptionInfo in recurrencePattern.ExceptionInfos)
            {
                if (exceptionInfo != null)
                {
                    CalendarEvent exceptionEvent = this.CreateException(rootPstAppointment, exceptionInfo);
                    events.Add(exceptionEvent);
                }
            }
        }

        return events;
    }

    /// <summary>
    /// Each exception starts as a full copy built from the root appointment by the factory, and
    /// only the values the exception info marks as modified are then overwritten.
    /// </summary>
    private CalendarEvent CreateException(
        PstAppointment rootPstAppointment,
        ExceptionInfoStructure exceptionInfo)
    {
        TimeZoneInfo timeZoneInfo = rootPstAppointment.GetTimeZoneInfo();
        CalendarEvent calendarEvent = this.importPstCalendarEventFactory.Create(rootPstAppointment);

        calendarEvent.RecurrenceId = this.GetRecurrenceId(rootPstAppointment, exceptionInfo);

        bool isAllDayEvent = rootPstAppointment.IsAllDayEvent;
        // An exception can change the all-day flag, and the chosen value decides whether its times
        // are converted from the appointment's zone or kept as local ticks.
        if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.ExceptionAllDayEvent))
        {
            isAllDayEvent = (int)exceptionInfo.ModifiedValues[ModifiedItemType.ExceptionAllDayEvent] != 0;
        }
        if (isAllDayEvent)
        {
            calendarEvent.StartDate = exceptionInfo.StartDateTime.Ticks;
            calendarEvent.EndDate = exceptionInfo.EndDateTime.Ticks;
            calendarEvent.StartDateTimeZoneId = null;
            calendarEvent.EndDateTimeZoneId = null;
        }
        else
        {
            calendarEvent.StartDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(exceptionInfo.StartDateTime, DateTimeKind.Unspecified), timeZoneInfo).Ticks;
            calendarEvent.EndDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(exceptionInfo.EndDateTime, DateTimeKind.Unspecified), timeZoneInfo).Ticks;

            // The display time zone structures are used first; if either is missing or yields no
            // zone, the appointment's own zone ID is used.
            calendarEvent.StartDateTimeZoneId = rootPstAppointment.GetTimeZoneDefinitionStartDisplayStructure()?.GetTimeZoneInfo()?.Id ?? timeZoneInfo.Id;
            calendarEvent.EndDateTimeZoneId = rootPstAppointment.GetTimeZoneDefinitionEndDisplayStructure()?.GetTimeZoneInfo()?.Id ?? timeZoneInfo.Id;
        }

        if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.Subject))
        {
            calendarEvent.Summary = exceptionInfo.ModifiedValues[ModifiedItemType.Subject].ToString();
        }
        // Descriptions and per-exception attendees are not in the exception info itself; they come
        // from the hidden invitation message attached for this occurrence, matched by its original
        // start time.
        if (exceptionInfo.OverrideFlags.HasFlag(ModifiedItemType.ConferencingCheck) || rootPstAppointment.HasExceptionalAttendees)
        {
            // Only the first matching attachment is used; if none matches or it cannot be opened,
            // the copied root description and attendees stay.
            Attachment? attachment = rootPstAppointment.Attachments
                    .Where(x => x.AttachMethod == AttachMethods.Mshidden &&
                                x.Flags == AttachmentFlags.InvitationMessage &&
                                x.ExceptionReplaceDateTime == exceptionInfo.OriginalStartDateTime)
                    .FirstOrDefault();

            if (attachment != null &&
                attachment.TryOpenAttachedMessage(rootPstAppointment, out PstMessage? invitationMessage))
            {
                if (exceptionInfo.OverrideFlags.HasFlag(ModifiedItemType.ConferencingCheck))
                {
                    calendarEvent.Description = invitationMessage.Body;
                }

                if (rootPstAppointment.HasExceptionalAttendees)
                {
                    List<CalendarAttendee> exceptionAttendees = new List<CalendarAttendee>();

                    foreach (Recipient r in invitationMessage.Recipients)
                    {
                        CalendarAttendee? attendee = Helper.TryCreateAttendee(r);
                        if (attendee != null)
                        {
                            exceptionAttendees.Add(attendee);
                        }
                    }

                    // The exception's attendee list is fully replaced rather than merged, so root
                    // attendees missing from the invitation message are dropped.
                    calendarEvent.Attendees.Clear();
                    calendarEvent.Attendees.AddRange(exceptionAttendees);
                }
            }
        }

        if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.Location))
        {
            calendarEvent.Location = exceptionInfo.ModifiedValues[ModifiedItemType.Location].ToString();
        }

        // The exception may override whether a reminder is set; turning it off removes every
        // reminder copied from the root.
        bool isReminderSet = rootPstAppointment.IsReminderSet;
        if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.ReminderSet))
        {
            isReminderSet = (bool)exceptionInfo.ModifiedValues[ModifiedItemType.ReminderSet];
        }
        if (!isReminderSet)
        {
            calendarEvent.Reminders.Clear();
        }
        else
        {
            if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.ReminderDelta))
            {
                int reminderDelta = (int)exceptionInfo.ModifiedValues[ModifiedItemType.ReminderDelta];

                CalendarReminder reminder;
                // Only the first reminder is adjusted; a new one is added when the root had none.
                if (!calendarEvent.Reminders.Any())
                {
                    reminder = new CalendarReminder();
                    calendarEvent.Reminders.Add(reminder);
                }
                else
                {
                    reminder = calendarEvent.Reminders.First();
                }

                reminder.Action = "DISPLAY";
                // ReminderDelta is in minutes before the start, so a delta of 15 gives a trigger
                // of -900 seconds.
                reminder.TriggerDuration = (int)TimeSpan.FromMinutes(-reminderDelta).TotalSeconds;
            }
        }

        if (exceptionInfo.ModifiedValues.ContainsKey(ModifiedItemType.BusyStatus))
        {
            BusyStatus busyStatus = (BusyStatus)exceptionInfo.ModifiedValues[ModifiedItemType.BusyStatus];

            calendarEvent.Transparency = Helper.BusyStatusToScheduleTransparency(busyStatus);
        }

        return calendarEvent;
    }

    /// <summary>
    /// Recurrence ID is the occurrence's original start, not its modified one: local ticks for
    /// all-day series, UTC ticks otherwise.
    /// </summary>
    private long GetRecurrenceId(PstAppointment pstAppointment, ExceptionInfoStructure exceptionInfo)
    {
        long timestampUtc;
        if (pstAppointment.IsAllDayEvent)
        {
            timestampUtc = exceptionInfo.OriginalStartDateTime.Ticks;
        }
        else
        {
            timestampUtc = TimeZoneInfo.ConvertTimeToUtc(
                DateTime.SpecifyKind(exceptionInfo.OriginalStartDateTime, DateTimeKind.Unspecified),
                pstAppointment.GetTimeZoneInfo()).Ticks;
        }

        return timestampUtc;
    }

    private bool TryGetRecurrenceIdFromAttachment(PstAppointment rootPstAppointment, out long recurrenceId)
    {
        bool res = false;
        recurrenceId = 0;

        return res;
    }

    /// <summary>
    /// Rebuilds a recurrence ID for a standalone exception appointment. ExceptionReplaceDateTime is
    /// used first, and the GlobalObjectId plus StartRecurrenceTime combination is the fallback.
    /// </summary>
    private bool TryGetRecurrenceIdFromAppointment(PstAppointment pstAppointment, out long recurrenceId)
    {
        bool res = false;
        recurrenceId = 0;
        if (pstAppointment.ExceptionReplaceDateTime.HasValue)
        {
            if (pstAppointment.IsAllDayEvent)
            {
                recurrenceId = pstAppointment.ExceptionReplaceDateTime.Value.Ticks;
            }
            else
            {
                recurrenceId = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(pstAppointment.ExceptionReplaceDateTime.Value, DateTimeKind.Unspecified), pstAppointment.GetTimeZoneInfo()).Ticks;
            }
            res = true;
        }
        else if (pstAppointment.GlobalObjectId != null)
        {
            // MS-OXOCAL 2.2.8.4.2

            if (pstAppointment.StartRecurrenceTime.HasValue)
            {
                // A value of zero or less, like a missing value, leaves res false and recurrenceId
                // 0.
                if (pstAppointment.StartRecurrenceTime.Value > 0)
                {
                    try
                    {
                        // Bytes 16 and 17 form the year with byte 16 as the high byte, and bytes
                        // 18 and 19 give month and day.
                        int year = pstAppointment.GlobalObjectId[17] | pstAppointment.GlobalObjectId[16] << 8;
                        byte month = pstAppointment.GlobalObjectId[18];
                        byte day = pstAppointment.GlobalObjectId[19];

                        // Bit fields of StartRecurrenceTime: bits 0 to 5, bits 6 to 11 and bits 12
                        // to 16. For a value of 754 the first field is 50 and the second is 11.
                        int minutes = (int)UintFromBits(pstAppointment.StartRecurrenceTime.Value, 0, 6);
                        int hour = (int)UintFromBits(pstAppointment.StartRecurrenceTime.Value, 6, 6);
                        int day2 = (int)UintFromBits(pstAppointment.StartRecurrenceTime.Value, 12, 5);

                        // A GlobalObjectId shorter than 20 bytes or field values that form no
                        // valid DateTime throw here. The empty catch then leaves res false and
                        // recurrenceId 0.
                        DateTime recID = new DateTime(year, month, day, day2, hour, minutes);

                        if (pstAppointment.IsAllDayEvent)
                        {
                            recurrenceId = recID.Ticks;
                        }
                        else
                        {
                            recurrenceId = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(recID, DateTimeKind.Unspecified), pstAppointment.GetTimeZoneInfo()).Ticks;
                        }
                        res = true;
                    }
                    catch
                    { }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Extracts bitsCount bits starting at offset: the input is shifted right and masked with
    /// 2^bitsCount - 1, so offset 6 and count 6 gives (input &gt;&gt; 6) &amp; 63.
    /// </summary>
    private uint UintFromBits(uint input, int offset, uint bitsCount)
    {
        return (input >> offset) & ((uint)Math.Pow(2, bitsCount) - 1);
    }
}
