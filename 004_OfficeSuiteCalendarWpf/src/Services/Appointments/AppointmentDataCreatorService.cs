/*
 * Creates new calendar events in the storage of the account they belong to. Create resolves the
 * calendar account, gives the event a new component identifier and stores it as a one-event
 * dataset. CreateQuickEdit builds a CalendarEvent from a schedule-view occurrence, adds a default
 * reminder and passes it to Create. SaveState lets the creator act as a state saver by forwarding
 * to Create.
 */
namespace OfficeSuite.Calendar.Wpf.Services.Appointments;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Domain.Adapters.ToStorage;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

internal class AppointmentDataCreatorService : IAppointmentDataCreatorService, ICalendarEventStateSaver
{
    private readonly IApplication application;

    public AppointmentDataCreatorService(IApplication application)
    {
        this.application = application;
    }

    /// <summary>
    /// Returns false without touching storage when the account has no calendar account; otherwise
    /// the result is whatever CreateEvent reports. Any component identifier already on the event is
    /// replaced before saving.
    /// </summary>
    public bool Create(Account account, CalendarEvent calendarEvent)
    {
        bool result = false;
        var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
        if (calendarAccount is not null)
        {
            calendarEvent.ComponentIdentifier = Guid.NewGuid().ToString();
            var dataset = new EventDataset(new List<CalendarEvent>() { calendarEvent });

            result = calendarAccount.Events.CreateEvent(dataset, true);
        }

        return result;
    }

    /// <summary>
    /// Returns null when there is no active account or the create fails. On success it returns a
    /// copy of the occurrence whose Id combines the account with the event's Id and RecurrenceId as
    /// they stand after Create.
    /// </summary>
    public Occurrence? CreateQuickEdit(Occurrence occurrence, Account activeAccount, ulong activeFolder)
    {
        Occurrence? result = null;

        if (activeAccount != null)
        {
            var calendarEvent = new CalendarEvent();

            // All-day times are stored as raw ticks with no time-zone id. Timed events go through
            // FromLocalToUtcTimeZone and record the local zone id for both ends.
            if (occurrence.AllDayEvent)
            {
                calendarEvent.StartDate = occurrence.TimeSpan.Start.Ticks;
                calendarEvent.EndDate = occurrence.TimeSpan.End.Ticks;
            }
            else
            {
                calendarEvent.StartDate = occurrence.TimeSpan.Start.FromLocalToUtcTimeZone().Ticks;
                calendarEvent.EndDate = occurrence.TimeSpan.End.FromLocalToUtcTimeZone().Ticks;

                calendarEvent.StartDateTimeZoneId = TimeZoneInfo.Local.Id;
                calendarEvent.EndDateTimeZoneId = TimeZoneInfo.Local.Id;
            }

            calendarEvent.FolderId = activeFolder;
            calendarEvent.Summary = occurrence.Name;
            calendarEvent.Reminders.Add(AppointmentDataCreatorService.GetDefaultReminder(calendarEvent));
            calendarEvent.Transparency = occurrence.Transparency;

            var success = this.Create(activeAccount, calendarEvent);

            if (success)
            {
                result = occurrence with
                {
                    Id = new OccurrenceId(activeAccount, calendarEvent.Id, calendarEvent.RecurrenceId) { },
                };
            }
        }

        return result;
    }

    private static CalendarReminder GetDefaultReminder(CalendarEvent calendarEvent)
    {
        var timespan = AppointmentReminderViewModel.GetDefaultReminder(calendarEvent.IsAllDay);

        return timespan.ToReminderModel(calendarEvent.IsAllDay);
    }

    /// <summary>
    /// The email options and Create's result are not used.
    /// </summary>
    public void SaveState(Account account, CalendarEvent calendarEvent, OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions sendEmailOptions)
    {
        this.Create(account, calendarEvent);
    }
}
