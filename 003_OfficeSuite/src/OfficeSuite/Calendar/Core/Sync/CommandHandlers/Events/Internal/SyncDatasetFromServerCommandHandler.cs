/*
 * Pulls one event dataset from the server and applies the outcome to local storage. Execute sends
 * a protocol command through the command bus and then acts on the result. It either writes the
 * server copy locally and publishes a completion notice to the observer, or deletes the local
 * dataset when the server reports failure. The handler keeps no state between calls; its four
 * collaborators are injected once and only read afterward. The caller gets back the state reported
 * by the protocol command, whatever local action followed.
 */
namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.Events.Internal
{
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Threading.Tasks;

    using OfficeSuite.Organizer.Core.Sync;
    using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
    using OfficeSuite.Organizer.Core.Sync.Enums;
    using OfficeSuite.Organizer.Core.Sync.Execution;

    using Data;
    using EventArguments;
    using Framework;

    using Calendar.Storage.Data;

    using ProtocolCommands;
    using Services.Options;
    using Services.ServerToClient;
    using Commands.Events;

    /// <summary>
    /// Implements the logic of synchronizing a server dataset to the client, deleting the local dataset
    /// when the synchronization fails.
    /// </summary>
    internal class SyncDatasetFromServerCommandHandler : ICommandHandler<SyncDatasetFromServerCommand, CommandExecutionContext, SyncOperationState>
    {
        /// <summary>
        /// Receives one notification per successful pull that returned data; nothing is pushed on
        /// failure or when the server copy is null.
        /// </summary>
        private readonly IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObserver;
        private readonly IServerDatasetService datasetService;
        private readonly ICommandBus commandBus;
        private readonly ILogger logger;

        public SyncDatasetFromServerCommandHandler(
            IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObserver,
            IServerDatasetService datasetService,
            ICommandBus commandBus,
            ILogger logger)
        {
            this.eventSynchronizationCompletedObserver = eventSynchronizationCompletedObserver;
            this.datasetService = datasetService;
            this.commandBus = commandBus;
            this.logger = logger;
        }

        /// <summary>
        /// Validates the inputs, pulls the server copy through the bus, then applies it. Exceptions
        /// thrown by the awaited bus call or by the dataset service propagate to the caller.
        /// </summary>
        public async Task<SyncOperationState> Execute(SyncDatasetFromServerCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Checked on its own because every later step, including the protocol command and the
            // delete, works on this collection.
            if (command.Dataset == null)
            {
                throw new ArgumentNullException(nameof(command.Dataset));
            }

            // On an empty dataset FirstOrDefault yields null, and the null-conditional chain makes
            // Summary and UID concatenate as empty text, so logging does not throw.
            this.logger.Log(LogType.Debug, "SyncDatasetFromServerCommandHandler: Executed for dataset " 
            + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " +  command?.Dataset?.FirstOrDefault()?.UniqueIdentifier + ". \n" + string.Format("  Strategy: {0}", command.Strategy));

            // The protocol result bundles the operation state with the server's copy of the
            // dataset, and Data is checked separately below.
            var syncOperationResult = await this.commandBus.Execute<SyncDatasetFromServerProtocolCommand, CommandExecutionContext, SyncOperationResult<EventDataset>>(
                new SyncDatasetFromServerProtocolCommand(command.Dataset), context);

            var syncOperationState = syncOperationResult.State;
            // Success with null Data falls through both branches, so nothing is written or
            // published, yet Success is still returned.
            if (syncOperationResult.State == SyncOperationState.Success && syncOperationResult.Data != null)
            {
                if (command.Strategy == SyncFromServerStrategy.Recreate)
                {
                    // Recreate overwrites local storage with the server copy outright, with mail
                    // sending off and reminder calculation disabled.
                    this.datasetService.Update(syncOperationResult.Data, new UpdateOptions
                    {
                        SendEmailOptions = SendEmailOptions.DontSend,
                        CalculateReminders = false
                    });
                }
                else if (command.Strategy == SyncFromServerStrategy.PatchOnly)
                {
                    // PatchOnly hands the service both the local dataset and the server copy, so
                    // the service can compare them before deciding whether to write.
                    this.datasetService.UpdateIfUnchanged(command.Dataset, syncOperationResult.Data, new UpdateOptions
                    {
                        SendEmailOptions = SendEmailOptions.DontSend,
                        CalculateReminders = false
                    });
                }

                // Published after either strategy, and also when Strategy matches neither, in
                // which case no local write happened; the UID is taken from the server copy.
                this.eventSynchronizationCompletedObserver.OnNext(new EventSynchronizationCompletedEventArgs
                {
                    SyncDate = DateTime.UtcNow,
                    UniqueIdentifier = syncOperationResult.Data.UniqueIdentifier
                });

                this.logger.Log(LogType.Debug, "SyncDatasetFromServerCommandHandler: Successfully synced FROM server dataset " 
                + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " +  command?.Dataset?.FirstOrDefault()?.UniqueIdentifier);
            }
            else if (syncOperationResult.State == SyncOperationState.Failure)
            {
                this.logger.Log(LogType.Error, "SyncDatasetFromServerCommandHandler: Failed to sync FROM server dataset " 
                + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " +  command?.Dataset?.FirstOrDefault()?.UniqueIdentifier + ". \n" + "Deleting dataset the failed dataset.");

                // The local dataset is removed rather than kept in a state the server could not
                // confirm. Mail stays off but RaiseEvent is set, so the deletion is reported as an
                // event.
                this.datasetService.Delete(command.Dataset, new DeleteOptions
                {
                    SendEmailOptions = SendEmailOptions.DontSend,
                    RaiseEvent = true
                });
            }

            this.logger.Log(LogType.Debug, "SyncDatasetFromServerCommandHandler: Completed synchronization for dataset " 
            + command?.Dataset?.FirstOrDefault()?.Summary + " with UID " +  command?.Dataset?.FirstOrDefault()?.UniqueIdentifier);

            // States other than Success and Failure reach this point with no local change.
            return syncOperationState;
        }
    }
}
