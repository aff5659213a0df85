/*
 * Alarm scheduler for an account that reports triggered, updated and removed alarms through
 * events. It is switched on and off by sync or async Activate and Deactivate.
 */
using OfficeSuite.Calendar.Core.EventArguments;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface ICalendarAccountAlarmScheduler
{
    event EventHandler<CalendarAlarmsEventArgs>? AlarmsTriggered;
    event EventHandler<CalendarAlarmsUpdatedEventArgs>? AlarmsUpdated;
    event EventHandler<CalendarAlarmsRemovedEventArgs>? AlarmsRemoved;
    void Activate();
    void Deactivate();
    Task ActivateAsync();
    Task DeactivateAsync();
}
