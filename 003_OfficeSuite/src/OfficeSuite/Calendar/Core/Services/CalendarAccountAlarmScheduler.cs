using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Storage.Enums;
using CalendarAlarm = OfficeSuite.Calendar.Core.Alarms.CalendarAlarm;

namespace OfficeSuite.Calendar.Core.Services;

/// <summary>
/// The calendar account's alarm clock. While active it reads the account's reminder metadata (the last, next and
/// snoozed reminders that the reminders service keeps) once a minute and whenever an event changes, and raises the
/// alarms that have come due and were not raised yet; the first batch after activation is the initial one. A changed
/// event's alarm is reported as updated and a deleted event's alarms as removed.
/// </summary>
internal class CalendarAccountAlarmScheduler : ICalendarAccountAlarmScheduler
{
    private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);

    private readonly ICalendarAccountDbContext dbContext;
    private readonly IObservable<EventDatasetArgs> eventsObservable;
    private readonly ILogger logger;
    private readonly object sync = new();
    // The alarm time last raised for each event, so that one due alarm is raised once.
    private readonly Dictionary<ulong, DateTime> raisedAlarms = new();
    private Timer timer;
    private IDisposable subscription;
    private bool isInitial;

    public event EventHandler<CalendarAlarmsEventArgs>? AlarmsTriggered;
    public event EventHandler<CalendarAlarmsUpdatedEventArgs>? AlarmsUpdated;
    public event EventHandler<CalendarAlarmsRemovedEventArgs>? AlarmsRemoved;

    public CalendarAccountAlarmScheduler(ICalendarAccountDbContext dbContext, IObservable<EventDatasetArgs> eventsObservable, ILogger logger)
    {
        this.dbContext = dbContext;
        this.eventsObservable = eventsObservable;
        this.logger = logger;
    }

    public void Activate()
    {
        lock (sync)
        {
            if (timer != null)
            {
                return;
            }

            isInitial = true;
            subscription = eventsObservable.Subscribe(OnEventDatasetChanged);
            timer = new Timer(_ => CheckAlarms(), null, TimeSpan.Zero, CheckInterval);
        }
    }

    public void Deactivate()
    {
        lock (sync)
        {
            timer?.Dispose();
            timer = null;
            subscription?.Dispose();
            subscription = null;
            raisedAlarms.Clear();
        }
    }

    public Task ActivateAsync() => Task.Run(Activate);

    public Task DeactivateAsync() => Task.Run(Deactivate);

    private void OnEventDatasetChanged(EventDatasetArgs args)
    {
        if (args.Type == DatasetArgsType.Deleted)
        {
            var events = args.Dataset?.ToList() ?? [];
            lock (sync)
            {
                events.ForEach(e => raisedAlarms.Remove(e.Id));
            }

            AlarmsRemoved?.Invoke(this, new CalendarAlarmsRemovedEventArgs
            {
                AlarmIdentifiers = events.Select(e => new CalendarAlarmIdentifier(e.ComponentIdentifier, e.FolderId, e.Id)).ToList()
            });
            return;
        }

        if (args.Type == DatasetArgsType.Updated && args.Dataset != null)
        {
            AlarmsUpdated?.Invoke(this, new CalendarAlarmsUpdatedEventArgs
            {
                Alarms = args.Dataset.Select(e => new UpdatedCalendarAlarmOccurrence
                {
                    EventId = e.Id,
                    FolderId = e.FolderId,
                    ComponentIdentifier = e.ComponentIdentifier,
                    EventSummary = e.Summary
                }).ToList()
            });
        }

        CheckAlarms();
    }

    private void CheckAlarms()
    {
        try
        {
            var dueAlarms = new List<Alarms.CalendarAlarmOccurrence>();
            bool initial;
            lock (sync)
            {
                if (timer == null)
                {
                    return;
                }

                initial = isInitial;
                isInitial = false;
                foreach (var pair in dbContext.GetEventsWithLastReminderNextReminderOrSnoozed())
                {
                    var alarm = CalendarAlarm.FromCalendarEvent(pair.Key, pair.Value);
                    // All-day events keep their reminders in local time, the others in UTC.
                    var dueAlarm = alarm.GetFirstDueAlarm(alarm.IsAllDay ? DateTime.Now : DateTime.UtcNow);
                    if (dueAlarm == null)
                    {
                        raisedAlarms.Remove(alarm.EventId);
                    }
                    else if (!raisedAlarms.TryGetValue(alarm.EventId, out var raisedAt) || raisedAt != dueAlarm.AlarmDateTime)
                    {
                        raisedAlarms[alarm.EventId] = dueAlarm.AlarmDateTime;
                        dueAlarms.Add(dueAlarm);
                    }
                }
            }

            if (dueAlarms.Count > 0 || initial)
            {
                AlarmsTriggered?.Invoke(this, new CalendarAlarmsEventArgs { IsInitial = initial, Alarms = dueAlarms });
            }
        }
        catch (Exception ex)
        {
            logger.LogError($"{nameof(CalendarAccountAlarmScheduler)}: checking the account's alarms failed", ex);
        }
    }
}
