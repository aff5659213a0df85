/*
 * Calendar command dispatcher that can be activated synchronously or asynchronously. It raises
 * events for operation state changes and completed event synchronization. It also raises events
 * when cancel, request or update invitations are created.
 */
namespace OfficeSuite.Calendar.Core.Sync.Dispatching
{
    using System;
    using OfficeSuite.Calendar.Core.EventArguments;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core.Sync.Dispatching;

    public interface ICalendarCommandDispatcher :
        ICommandDispatcher,
        IActivatable,
        IAsyncActivatable
    {
        event EventHandler<CalendarOperationStateChangedEventArgs> StateChanged;

        event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;

        event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;

        event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;

        event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;
    }
}
