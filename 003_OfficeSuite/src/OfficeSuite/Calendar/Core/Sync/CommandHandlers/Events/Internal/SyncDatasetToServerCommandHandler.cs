/*
 * Pushes one local event dataset to the server and decides what to do locally when the push fails.
 * Execute sends a protocol command carrying the dataset and its operation type through the command
 * bus. On Failure, the command's FaultStrategy either deletes the local dataset or recovers it by
 * dispatching a SyncDatasetFromServerCommand with the Recreate strategy. The handler holds only
 * injected collaborators and no per-call state.
 */
namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.Events.Internal
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using OfficeSuite.Organizer.Core.Sync;
    using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
    using OfficeSuite.Organizer.Core.Sync.Enums;
    using OfficeSuite.Organizer.Core.Sync.Execution;

    using Commands.Events;
    using Framework;

    using Calendar.Storage.Entities;
    using ProtocolCommands;
    using Services.Options;
    using Services.ServerToClient;


    /// <summary>
    /// Implements the logic for synchronizing a local dataset to the server.
    /// </summary>
    internal class SyncDatasetToServerCommandHandler : ICommandHandler<SyncDatasetToServerCommand, CommandExecutionContext, SyncOperationState>
    {
        private readonly IServerDatasetService datasetService;
        private readonly ICommandBus commandBus;
        private readonly ILogger logger;

        public SyncDatasetToServerCommandHandler(
            IServerDatasetService datasetService,
            ICommandBus commandBus,
            ILogger logger)
        {
            this.datasetService = datasetService;
            this.commandBus = commandBus;
            this.logger = logger;
        }

        /// <summary>
        /// The returned state is the push result alone, so a recovery that succeeds still reports
        /// Failure to the caller.
        /// </summary>
        public async Task<SyncOperationState> Execute(SyncDatasetToServerCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Guarded because both the protocol command and both fault paths use the dataset.
            if (command.Dataset == null)
            {
                throw new ArgumentNullException(nameof(command.Dataset));
            }

            // FirstOrDefault on an empty dataset gives null, so Summary and UID log as empty text
            // instead of throwing.
            this.logger.Log(LogType.Debug, "SyncDatasetToServerCommandHandler: Executed for dataset " + command?.Dataset?.FirstOrDefault()?.Summary 
            + " with UID " + command?.Dataset?.FirstOrDefault()?.UniqueIdentifier + ". \n" + string.Format("  Operation Type: {0} \n", command.OperationType) 
            + string.Format("  Fault Strategy: {0}", command.FaultStrategy));

            // OperationType travels with the dataset so the protocol layer knows which kind of
            // change to send.
            var syncOperationState = await this.commandBus.Execute<SyncDatasetToServerProtocolCommand, CommandExecutionContext, SyncOperationState>(new SyncDatasetToServerProtocolCommand(command.Dataset, command.OperationType), context);
            if (syncOperationState == SyncOperationState.Success)
            {
                this.logger.Log(LogType.Debug, "SyncDatasetToServerCommandHandler: Successfully synced TO server dataset " + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " + command?.Dataset?.UniqueIdentifier);
            }
            else if (syncOperationState == SyncOperationState.Failure)
            {
                this.logger.Log(LogType.Error, "SyncDatasetToServerCommandHandler: Failed to sync TO server dataset " + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " + command?.Dataset?.UniqueIdentifier);
                // Any FaultStrategy other than Delete or Recover leaves the local dataset
                // untouched after a failed push.
                if (command.FaultStrategy == SyncToServerFaultStrategy.Delete)
                {
                    this.logger.Log(LogType.Debug, "SyncDatasetToServerCommandHandler: Deleting dataset " + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " + command?.Dataset?.UniqueIdentifier);

                    // Drops the local copy the server rejected, without mail but with RaiseEvent
                    // set so the removal is announced.
                    this.datasetService.Delete(command.Dataset, new DeleteOptions
                    {
                        SendEmailOptions = SendEmailOptions.DontSend,
                        RaiseEvent = true
                    });
                }
                else if (command.FaultStrategy == SyncToServerFaultStrategy.Recover)
                {
                    this.logger.Log(LogType.Debug, "SyncDatasetToServerCommandHandler: Recovering FROM server dataset " + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " + command?.Dataset?.UniqueIdentifier);

                    // Re-enters the bus with the command type that
                    // SyncDatasetFromServerCommandHandler accepts, asking for a full Recreate from
                    // the server. Its returned state is discarded.
                    await this.commandBus.Execute<SyncDatasetFromServerCommand, CommandExecutionContext, SyncOperationState>(
                        new SyncDatasetFromServerCommand(command.Dataset, SyncFromServerStrategy.Recreate), context);
                }
            }

            this.logger.Log(LogType.Debug, "SyncDatasetToServerCommandHandler: Completed synchronization for dataset " 
            + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " +  command?.Dataset?.FirstOrDefault()?.UniqueIdentifier + ".");

            // States other than Success and Failure skip both branches and are returned unchanged.
            return syncOperationState;
        }
    }
}
