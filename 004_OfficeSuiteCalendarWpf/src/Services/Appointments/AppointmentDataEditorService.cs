/*
 * Saves changes to existing calendar events, either to one occurrence of a series or to a whole
 * series, and writes the result to the account's storage through UpdateEvents. Edit loads the
 * event's dataset by component identifier and folder, then passes it to EditInternal, which picks
 * the occurrence or series path. QuickEdit applies only new times and a title from a schedule-view
 * occurrence. Quick edits requested through Edit go to the creator service instead. Every write
 * goes through UpdateDataset, which skips null or empty datasets.
 */
namespace OfficeSuite.Calendar.Wpf.Services.Appointments;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Framework;

internal class AppointmentDataEditorService : IAppointmentDataEditorService, ICalendarEventStateSaver
{
    private readonly ICalendarApplication calendarApplication;
    private readonly IAppointmentDataCreatorService appointmentCreatorService;
    private readonly ILogger logger;
    private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;

    public AppointmentDataEditorService(ICalendarApplication calendarApplication, IAppointmentDataCreatorService appointmentCreatorService,
        ILogger logger, IEventToRecurrenceFactory eventToRecurrenceFactory)
    {
        this.calendarApplication = calendarApplication;
        this.appointmentCreatorService = appointmentCreatorService;
        this.eventToRecurrenceFactory = eventToRecurrenceFactory;
        this.logger = logger;
    }

    private void EditInternal(ICalendarAccount calendarAccount, EventDataset dataset, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
    {
        // User requests to save changes for an occurrence.
        if (calendarEvent.RecurrenceId != 0)
        {
            // A non-zero RecurrenceId means a single occurrence is being saved, and it is stored
            // as a single event with its recurrence id in UTC. A stored child with the same
            // RecurrenceId is updated in place. If there is no such child, the occurrence is added
            // only while the root is still recurring. A root that is no longer recurring saves
            // nothing and only logs a warning.
            calendarEvent.RecurrenceIdTimeZoneId = TimeZoneInfo.Utc.Id;
            calendarEvent.RecurrenceType = EventRecurrenceType.Single;
            var caEvent = dataset.FirstOrDefault(e => e.RecurrenceId == calendarEvent.RecurrenceId);

            if (caEvent is not null)
            {
                dataset.UpdateOccurrence(caEvent, calendarEvent);
                this.UpdateDataset(calendarAccount, dataset, sendEmailOptions);
            }
            else if (dataset.Root?.RecurrenceType == EventRecurrenceType.Recurring)
            {
                dataset.AddOccurrence(calendarEvent);
                this.UpdateDataset(calendarAccount, dataset, sendEmailOptions);
            }
            else
            {
                this.logger.LogWarn($"Cannot save changes for event {calendarEvent.Summary} with component ID: {calendarEvent.ComponentIdentifier} because the underlying recurrence was transormed to a non-recurring event");
            }
        }
        // User requests to save changes for a full series.
        else
        {
            // The saved dataset holds the edited event plus only the children kept below. Children
            // left out are not part of the dataset passed to UpdateEvents.
            List<CalendarEvent> events = new List<CalendarEvent>
            {
                calendarEvent,
            };

            if (calendarEvent.RecurrenceType == EventRecurrenceType.Recurring)
            {
                var occurrences = this.eventToRecurrenceFactory.CreateRecurrence(calendarEvent.ToRecurrencePattern(), true);
                // An Until of 0 means the series has no end, so the search runs up to
                // DateTime.MaxValue.
                var until = calendarEvent.Until == 0 ? DateTime.MaxValue : calendarEvent.UntilDateTime;
                // Moves the series start and end to the first occurrence the pattern yields from
                // the current start onward. For example, a start that does not itself match the
                // pattern is replaced by the first one that does. If there is none, the dates stay
                // as they were.
                var firstOccurremce = occurrences.GetOccurrences(calendarEvent.StartDateTime, until).FirstOrDefault();
                if (firstOccurremce is not null)
                {
                    calendarEvent.StartDate = firstOccurremce.Start.Ticks;
                    calendarEvent.EndDate = firstOccurremce.End.Ticks;
                }

                SingleColumnLongCollection overridenRecurrenceIdCollection = new();

                foreach (var calEvent in dataset.Children)
                {
                    // Children with the Recurrent sync flag are kept unchanged and are not counted
                    // as overrides.
                    if (calEvent.SyncFlag.HasFlag(SyncFlag.Recurrent))
                    {
                        events.Add(calEvent);

                        continue;
                    }

                    // A child is kept only if the pattern still produces an occurrence in the
                    // one-tick range starting at its recurrence id, that is, exactly at that
                    // instant. Its RecurrenceId is then recorded as overridden.
                    if (occurrences.GetOccurrences(calEvent.RecurrenceIdDateTime, calEvent.RecurrenceIdDateTime.AddTicks(1)).FirstOrDefault() is not null)
                    {
                        events.Add(calEvent);

                        overridenRecurrenceIdCollection.Add(calEvent.RecurrenceId);
                    }
                }

                // With no matching overrides, the field is set to null rather than to an empty
                // serialized collection.
                if (overridenRecurrenceIdCollection.Count > 0)
                    calendarEvent.OverridenRecurrenceIds = overridenRecurrenceIdCollection.SerializedValue;
                else
                    calendarEvent.OverridenRecurrenceIds = null;
            }

            EventDataset combinedDataset = new EventDataset(events);
            this.UpdateDataset(calendarAccount, combinedDataset, sendEmailOptions);
        }
    }

    /// <summary>
    /// A quick edit is stored through Create and does not update a loaded dataset. A missing
    /// calendar account ends silently. A null or empty dataset is logged as deleted before saving.
    /// </summary>
    public void Edit(Account account, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions, bool isQuickEdit)
    {
        if (isQuickEdit)
        {
            this.appointmentCreatorService.Create(account, calendarEvent);

            return;
        }

        var calendarAccount = this.calendarApplication.GetAccount<ICalendarAccount>(account);
        if (calendarAccount is not null)
        {
            var dataset = calendarAccount.Events.GetEventDataset(calendarEvent.ComponentIdentifier, calendarEvent.FolderId);
            if (dataset is not null && dataset.Any())
            {
                this.EditInternal(calendarAccount, dataset, calendarEvent, sendEmailOptions);
                return;
            }

            this.logger.LogWarn($"Cannot save changes for event {calendarEvent.Summary} with component ID: {calendarEvent.ComponentIdentifier} because the event was deleted before the changes were saved.");
        }
    }

    /// <summary>
    /// Returns true only when an update was sent, and no emails are sent. Only start, end, their
    /// zone ids and the summary change.
    /// </summary>
    public bool QuickEdit(Occurrence occurrence)
    {
        var result = false;
        var calendarAccount = this.calendarApplication.GetAccount<ICalendarAccount>(occurrence.Id.Account);
        if (calendarAccount is not null)
        {
            var dataset = calendarAccount.Events.GetEventDataset(occurrence.Id.Id);

            // All-day times keep their raw ticks and clear both zone ids. Timed ones go through
            // FromLocalToUtcTimeZone and take the local zone id.
            void UpdateEntity(CalendarEvent calendarEvent, Occurrence k)
            {
                if (k.AllDayEvent)
                {
                    calendarEvent.StartDate = k.TimeSpan.Start.Ticks;
                    calendarEvent.EndDate = k.TimeSpan.End.Ticks;
                    calendarEvent.StartDateTimeZoneId = null;
                    calendarEvent.EndDateTimeZoneId = null;
                }
                else
                {
                    calendarEvent.StartDate = k.TimeSpan.Start.FromLocalToUtcTimeZone().Ticks;
                    calendarEvent.EndDate = k.TimeSpan.End.FromLocalToUtcTimeZone().Ticks;

                    calendarEvent.StartDateTimeZoneId = TimeZoneInfo.Local.Id;
                    calendarEvent.EndDateTimeZoneId = TimeZoneInfo.Local.Id;
                }

                calendarEvent.Summary = k.Name;
            }

            if (dataset.Any())
            {
                var calendarEvent = dataset.FirstOrDefault(x => x.RecurrenceId == occurrence.Id.RecurrenceId);

                if (calendarEvent is not null)
                {
                    UpdateEntity(calendarEvent, occurrence);
                    this.UpdateDataset(calendarAccount, dataset, SendEmailOptions.DontSend);
                    result = true;
                }
                else if (dataset.Root?.RecurrenceType == EventRecurrenceType.Recurring)
                {
                    // When there is no stored child for this recurrence id but the root is
                    // recurring, a new child is created and added. The account setting decides
                    // whether that child shares the root's remote id.
                    calendarEvent = dataset.CreateOccurrence(occurrence.Id.RecurrenceId, calendarAccount.Settings.RecurrenceChildrenHasSameRemoteIdAsRoot);
                    UpdateEntity(calendarEvent, occurrence);

                    dataset.AddOccurrence(calendarEvent);
                    this.UpdateDataset(calendarAccount, dataset, SendEmailOptions.DontSend);
                    result = true;
                }
                else
                {
                    this.logger.LogWarn($"Cannot save changes for event {occurrence.Name} with component ID: {dataset.Root?.ComponentIdentifier} because the underlying recurrence was transormed to a non-recurring event");
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Saves a dataset built by the caller as it is. Nothing happens when the account has no
    /// calendar account.
    /// </summary>
    public void Edit(Account account, EventDataset dataset, SendEmailOptions sendEmailOptions)
    {
        if (this.calendarApplication.GetAccount<ICalendarAccount>(account) is { } calendarAccount)
        {
            this.UpdateDataset(calendarAccount, dataset, sendEmailOptions);
        }
    }

    public void SaveState(Account account, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
    {
        this.Edit(account, calendarEvent, sendEmailOptions, false);
    }

    /// <summary>
    /// The guard keeps storage from being asked to update a null or empty dataset.
    /// </summary>
    private void UpdateDataset(ICalendarAccount calendarAccount, EventDataset dataset, SendEmailOptions sendEmailOptions)
    {
        if (dataset is not null && dataset.Any())
        {
            calendarAccount.Events.UpdateEvents(dataset, sendEmailOptions);
        }
    }
}
