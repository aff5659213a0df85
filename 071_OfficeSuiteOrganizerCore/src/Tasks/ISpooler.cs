/*
 * Accepts commands for asynchronous execution at a given ExecutionPriority, with an optional
 * caller token, and returns either the command's result or its completion. Events report
 * authentication errors, spooler errors, finished folder synchronizations, and network or
 * operation status changes. The current status can also be read from properties, and activation is
 * asynchronous through IAsyncActivatable.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.Commands;
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Tasks
{
    public interface ISpooler : IAsyncActivatable
    {
        /// <summary>
        /// TResult cannot be inferred from the arguments, so callers must name both type arguments,
        /// and TCommand must be a reference type.
        /// </summary>
        Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken = default)
            where TCommand : class, ICommand<TResult>;

        Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken = default)
            where TCommand : class, ICommand;

        event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
        event EventHandler<EventArgs> NetworkStatusChanged;
        event EventHandler<EventArgs> OperationStatusChanged;
        event EventHandler<SpoolerErrorEventArgs> Error;
        event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;
        NetworkStatus NetworkStatus { get; }
        OperationStatus OperationStatus { get; }
    }
}
