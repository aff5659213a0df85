/*
 * A command dispatcher that can be activated synchronously or asynchronously, and raises events
 * when the operation state changes and when contacts synchronization completes.
 */
using System;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Contacts.Core.Sync.Dispatching
{
    public interface IContactsCommandDispatcher : ICommandDispatcher, IActivatable, IAsyncActivatable
    {
        event EventHandler<ContactsOperationStateChangedEventArgs> StateChanged;

        event EventHandler<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted;
    }
}
