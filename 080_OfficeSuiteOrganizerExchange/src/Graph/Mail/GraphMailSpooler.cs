using System;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Graph.Mail;

/// <summary>
/// A Microsoft 365 account's one mail spooler, inbound and outbound, as the Exchange account's: its commands run on the
/// spooler's own thread through the Graph handlers that the account's map names; a refused token (the Graph client's 401) is
/// the account's authentication error, and the spooler signs in again (its AuthenticateCommand) before it goes on.
/// </summary>
internal class GraphMailSpooler(ILogger logger, ITelemetry telemetry, ICommandBus commandBus, IThreadExecutionContext executionContext, IStatelessConnectionTester connectionTester)
    : OrganizerSpoolerBase(logger, telemetry, commandBus, executionContext, connectionTester), IGraphMailSpooler
{
    private volatile int selectedFolderId;

    public event EventHandler<CalendarItemReceivedEventArgs> CalendarItemReceived;

    public event EventHandler<MessageSentEventArgs> MessageSent;

    public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;

    /// <summary>
    /// The folder that the user opened is read from the server at once.
    /// </summary>
    public int SelectedFolderId
    {
        get => selectedFolderId;
        set
        {
            selectedFolderId = value;
            ExecuteCommandAsync(new SyncFolderServerToClientCommand(value, uiTriggered: false), ExecutionPriority.Foreground).Forget(logger);
        }
    }

    public int InboxFolderId { get; set; }

    public void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs) => CalendarItemReceived?.Invoke(this, eventArgs);

    protected override OperationStatus GetOperationStatus(ICommand command) => command switch
    {
        SyncFolderTreeCommand or SyncFolderServerToClientCommand or OpenFolderCommand or SyncFolderClientToServerCommand
            or ExecuteDependentQueueCommand or MoveMessageCommand or AuthenticateCommand => OperationStatus.Working,
        _ => OperationStatus.None,
    };

    protected override void OnCommandExecuted(ICommand command, CommandExecutionContext context)
    {
        base.OnCommandExecuted(command, context);
        if (command is SyncFolderServerToClientCommand or OpenFolderCommand)
            RaiseFolderSynchronizationCompleted((ulong)((FolderCommand)command).FolderId, null);
    }
}

/// <summary>
/// The one spooler of both directions, under which its scope keeps it.
/// </summary>
internal interface IGraphMailSpooler : IInboundSpooler, IOutboundSpooler
{
}
