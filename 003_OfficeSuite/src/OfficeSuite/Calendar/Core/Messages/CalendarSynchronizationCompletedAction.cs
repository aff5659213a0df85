/*
 * Synchronization-completed event data, extended with the Account whose synchronization finished.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages;

public class CalendarSynchronizationCompletedAction : SynchronizationCompletedEventArgs
{
    public Account Account { get; set; }
}
