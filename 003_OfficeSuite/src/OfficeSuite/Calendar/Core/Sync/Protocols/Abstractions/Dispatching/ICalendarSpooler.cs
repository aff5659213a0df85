/*
 * Extends the spooler and async-activation contracts with a check for whether a given command
 * instance is still pending. It adds events raised when cancel, request and update invitations are
 * created and when event synchronization completes.
 */
using System;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;

public interface ICalendarSpooler : ISpooler, IAsyncActivatable
{
    bool IsCommandPending<TCommand>(TCommand command) where TCommand : class, ICommand;

    event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;
    event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;
    event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;
    event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;
}
