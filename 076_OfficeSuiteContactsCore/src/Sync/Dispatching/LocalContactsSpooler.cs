/*
 * Implements the contacts spooler without doing any work. Activation and deactivation finish at
 * once, posted commands return a default result without running, and the result-less execute
 * completes immediately. Reading either status property, or executing a command that has a result,
 * throws NotSupportedException. None of the declared events is raised here.
 */
using QuareFen.Core.Contracts;
using QuareFen.Telemetry;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Dispatching;

public class LocalContactsSpooler : IContactsSpooler
{
    /// <summary>
    /// Any read throws, so code that polls status cannot use this spooler.
    /// </summary>
    public NetworkStatus NetworkStatus => throw new NotSupportedException();

    public OperationStatus OperationStatus => throw new NotSupportedException();

    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

    public event EventHandler<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted;

    public event EventHandler<EventArgs> NetworkStatusChanged;

    public event EventHandler<EventArgs> OperationStatusChanged;

    public event EventHandler<SpoolerErrorEventArgs> Error;

    public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task DeactivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns default(TResult), which is null for reference types and zero or false for value
    /// types; the command is never inspected.
    /// </summary>
    public Task<TResult> PostAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : class, ICommand<TResult>
    {
        return Task.FromResult<TResult>(default);
    }

    /// <summary>
    /// Unlike the result-less overload below, this explicit implementation throws instead of
    /// completing.
    /// </summary>
    Task<TResult> ISpooler.ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    Task ISpooler.ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
