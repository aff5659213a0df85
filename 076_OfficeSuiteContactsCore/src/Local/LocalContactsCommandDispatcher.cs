/*
 * Stands in for a command dispatcher without doing any work. Activation and deactivation are
 * empty, and both PostAsync overloads finish at once without running the command. A caller
 * awaiting the generic overload gets default(TResult), which is null for reference types and the
 * zero value for value types.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Local
{
    public class LocalContactsCommandDispatcher : IContactsCommandDispatcher
    {
        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// Returns tasks that are already complete, so async callers continue at once.
        /// </summary>
        public Task ActivateAsync() => Task.CompletedTask;

        public Task DeactivateAsync() => Task.CompletedTask;

        public Task<TResult> PostAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
            where TCommand : ICommand<TResult> => Task.FromResult<TResult>(default);

        public Task PostAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
            where TCommand : ICommand => Task.CompletedTask;

        public event EventHandler<Organizer.Common.EventArguments.AuthenticationErrorEventArgs> AuthenticationError;
        public event EventHandler<ContactsOperationStateChangedEventArgs> StateChanged;
        public event EventHandler<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted;
    }
}
