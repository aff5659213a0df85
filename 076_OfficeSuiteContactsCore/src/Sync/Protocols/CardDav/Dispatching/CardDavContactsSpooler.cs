/*
 * Adapts the shared organizer spooler to CardDAV contacts. It maps each command type this protocol
 * uses to an operation status. After a folder's server-to-client sync command executes, it also
 * raises the folder-synchronization-completed notification. The constructor only forwards its
 * dependencies to OrganizerSpoolerBase.
 */
using System;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using QuareFen.Telemetry;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Dispatching;

internal class CardDavContactsSpooler : OrganizerSpoolerBase, IContactsSpooler
{
    public CardDavContactsSpooler(ILogger logger, ITelemetry telemetry, ICommandBus commandBus, IThreadExecutionContext executionContext, IStatelessConnectionTester connectionTester) 
        : base(logger, telemetry, commandBus, executionContext, connectionTester)
    {

    }

    protected override OperationStatus GetOperationStatus(ICommand command)
    {
        // The three sync commands map to SyncingData and authentication maps to Working. Any other
        // type, including null, throws. A new command type must be added here, or the status
        // lookup for it fails.
        return command switch
        {
            SyncFolderTreeCommand => OperationStatus.SyncingData,
            SyncFolderServerToClientCommand => OperationStatus.SyncingData,
            SyncClientToServerCommand => OperationStatus.SyncingData,
            AuthenticateCommand => OperationStatus.Working,
            _ => throw new InvalidOperationException("Command of type " + command?.GetType()?.Name + " is not defined"),
        };
    }

    protected override void OnCommandExecuted(ICommand command, CommandExecutionContext context)
    {
        // Base handling runs first. After it, a folder server-to-client command reports completion
        // for its FolderId, with null as the second argument.
        base.OnCommandExecuted(command, context);

        if (command is SyncFolderServerToClientCommand folderServerToClientCommand)
        {
            RaiseFolderSynchronizationCompleted(folderServerToClientCommand.FolderId, null);
        }
    }
}
