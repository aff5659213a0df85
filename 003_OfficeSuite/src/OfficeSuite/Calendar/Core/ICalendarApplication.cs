/*
 * Application-level contract layered on IApplication. It raises calendar events when operations
 * succeed, when calendars and calendar folders finish synchronizing, and when alarms are
 * triggered, updated or removed.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Calendar.Core;

public interface ICalendarApplication : IApplication
{
    event EventHandler<CalendarOperationSuccessfullyExecutedEventArgs>? CalendarOperationSuccessfullyExecuted;
    event EventHandler<CalendarSynchronizationCompletedAction>? CalendarSynchronizationCompleted;
    event EventHandler<AccountFolderSynchronizationCompletedEventArgs>? CalendarFolderSynchronizationCompleted;
    event EventHandler<CalendarAlarmsTriggeredAction>? AlarmsTriggered;
    event EventHandler<CalendarAlarmsUpdatedEventArgs>? AlarmsUpdated;
    event EventHandler<CalendarAlarmsRemovedEventArgs>? AlarmsRemoved;
}
