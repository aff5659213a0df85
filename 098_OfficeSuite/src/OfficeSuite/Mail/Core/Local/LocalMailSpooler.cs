/*
 * Inbound spooler for a local account that has no server to talk to. Activation and deactivation
 * complete at once. Commands are accepted but not run, and generic commands yield
 * default(TResult). The spooler never raises its events or changes its status values. Only the
 * selected folder id is held with thread-safe access.
 */
#nullable enable
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Tasks;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Mail.Core.Local;

internal class LocalMailSpooler : IInboundSpooler
{
    /// <summary>
    /// Backing field for SelectedFolderId, read and written only through Interlocked.
    /// </summary>
    private int idleFolderId;

    public int SelectedFolderId
    {
        // Adding zero with Interlocked.Add reads the current value atomically without changing it.
        get => Interlocked.Add(ref idleFolderId, 0);
        set => Interlocked.Exchange(ref idleFolderId, value);
    }

    /// <summary>
    /// Plain auto-property, unlike SelectedFolderId, so it has no interlocked access.
    /// </summary>
    public int InboxFolderId { get; set; }

    /// <summary>
    /// Never assigned, so it keeps the enum's default value.
    /// </summary>
    public NetworkStatus NetworkStatus { get; }

    public OperationStatus OperationStatus { get; }


    /// <summary>
    /// None of these events is raised inside this class.
    /// </summary>
    public event EventHandler<AuthenticationErrorEventArgs>? AuthenticationError;
    public event EventHandler<CertificateValidationErrorEventArgs>? CertificateValidationError;
    public event EventHandler<SpoolerFolderSynchronizationCompleted>? FolderSynchronizationCompleted;
    public event EventHandler<CalendarItemReceivedEventArgs>? CalendarItemReceived;
    public event EventHandler<EventArgs>? NetworkStatusChanged;
    public event EventHandler<EventArgs>? OperationStatusChanged;
    public event EventHandler<SpoolerErrorEventArgs>? Error;

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Any thread is allowed, so VerifyAccess below has nothing to check.
    /// </summary>
    public bool CheckAccess()
    {
        return true;
    }

    public Task DeactivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs)
    {
    }

    public void VerifyAccess()
    {
    }

    /// <summary>
    /// The command is not run. The result is default(TResult): null for reference types, zero or
    /// empty values for value types.
    /// </summary>
    public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand<TResult>
    {
        return Task.FromResult((TResult)default!);
    }

    public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand
    {
        return Task.CompletedTask;
    }
}
