/*
 * Exposes popup display properties for one occurrence, finding its calendar event through the
 * occurrence's account on first use. Recurrence frequency, reminders and the join URL all come
 * from that event, and fall back to None, no reminders or an empty string when the event is not
 * found.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.Popups.ViewModels;

public class OccurrencePopupViewModel : BindableBase
{
    private readonly IApplication application;
    private CalendarEvent? calendarEvent;

    public OccurrencePopupViewModel(IApplication application, Occurrence occurrence)
    {
        this.application = application;
        this.Occurrence = occurrence;
    }

    public Occurrence Occurrence { get; }

    public bool IsRecurrence => Occurrence.OccurrenceType == OccurrenceType.Recurring;
    /// <summary>
    /// IsRecurrence is true only for Recurring, while IsOccurrence also covers Overridden.
    /// </summary>
    public bool IsOccurrence => Occurrence.OccurrenceType == OccurrenceType.Recurring || Occurrence.OccurrenceType == OccurrenceType.Overridden;

    private CalendarEvent? GetCalendarEvent()
    {
        // Only a found event is cached, so a null account or a null event lookup makes the next
        // property access search again.
        if (calendarEvent is null)
        {
            var calendarAccount = application.GetAccount<ICalendarAccount>(Occurrence.Id.Account);
            if (calendarAccount is not null)
            {
                calendarEvent = calendarAccount.Events.GetCalendarEvent(Occurrence.Id.Id);
            }
        }

        return calendarEvent;
    }

    public Domain.RecurrenceFrequency RecurrenceFrequency => GetCalendarEvent()?.Frequency ?? Domain.RecurrenceFrequency.None;

    private IEnumerable<CalendarReminder> GetReminders()
    {
        // Keeps only reminders that are not flagged Deleted and have a trigger duration.
        // HasReminders and RemindersCount each rebuild this query.
        return GetCalendarEvent()?.Reminders.Where(r => !r.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted))
                                           .Where(r => r.TriggerDuration.HasValue)
            ?? Enumerable.Empty<CalendarReminder>();
    }

    public bool HasReminders => GetReminders().Any();

    public int RemindersCount => GetReminders().Count();

    public string OnlineMeetingJoinUrl => GetCalendarEvent()?.OnlineMeetingJoinUrl ?? string.Empty;
}
