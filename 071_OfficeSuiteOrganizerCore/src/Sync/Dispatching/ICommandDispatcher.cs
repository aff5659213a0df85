/*
 * Contract for posting sync commands with an ExecutionPriority and getting back a task: one
 * PostAsync overload yields a TResult and the other yields no value. It also takes on IActivatable
 * and IAsyncActivatable and raises AuthenticationError.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching
{
    public interface ICommandDispatcher : IActivatable, IAsyncActivatable
    {
        Task<TResult> PostAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : ICommand<TResult>;
        Task PostAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : ICommand;

        event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    }
}
