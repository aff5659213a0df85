using System;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Calendar.Core.Spooling
{
    /// <summary>
    ///     An organization mechanism to schedule tasks for synchronization to happen at a later date.
    /// </summary>
    public interface ICalendarSpooler : ISpooler
    {
        /// <summary>
        ///     Raised when the state of the spooler has changed.
        /// </summary>
        event EventHandler<CalendarOperationStateChangedEventArgs> StateChanged;

        /// <summary>
        ///     Raised when the synchronization of all accounts has completed.
        /// </summary>
        event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;
    }
}
