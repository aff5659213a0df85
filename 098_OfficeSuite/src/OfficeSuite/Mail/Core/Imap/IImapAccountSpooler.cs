/*
 * Contract for a per-account IMAP command spooler. Callers queue commands at a priority, either
 * with no result or with a typed TResult. A processing loop runs them until a shutdown token
 * fires. The spooler raises events for authentication and certificate errors and for network and
 * operation status changes. The selected and inbox folder ids are write-only inputs, and
 * StartAsync and DestroyAsync bracket its lifetime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IImapAccountSpooler
{
    Task AddCommandToQueue<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand;
    Task<TResult> AddCommandToQueue<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand<TResult>;
    Task StartProcessingCommands(CancellationToken shutdownToken);

    event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
    event EventHandler<EventArgs> NetworkStatusChanged;
    event EventHandler<EventArgs> OperationStatusChanged;

    NetworkStatus NetworkStatus { get; }
    OperationStatus OperationStatus { get; }
    int SelectedFolderId { set; }
    int InboxFolderId { set; }

    Task StartAsync();
    Task DestroyAsync();
}
