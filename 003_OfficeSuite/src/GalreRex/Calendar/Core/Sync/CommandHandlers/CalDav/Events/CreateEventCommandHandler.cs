/*
 * Handles a create-event command by pushing a locally stored event dataset to the server and then
 * pulling the server's version back. The dataset is found by the command's protocol id; a missing
 * dataset is logged and the command ends without error. Only the part returned by the
 * synchronizable provider is sent, with an abort-on-fault strategy, and the pull runs only if the
 * push succeeded. When the pull also succeeds and the dataset carries the OSM_INVITE sync flag, an
 * invitation request is published with the full dataset.
 */
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;

using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Core.Domain;
using OfficeSuite.Calendar.Core.Sync.Services.ClientToServer;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ResultTypes;
using OfficeSuite.Calendar.Core.EventArguments;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Events
{
    internal class CreateEventCommandHandler : ICommandHandler<CreateEventCommand, CommandExecutionContext>
    {
        private readonly ILogger logger;
        private readonly IObserver<RequestInvitationEventArgs> requestInvitationObserver;
        private readonly ICommandBus commandBus;
        private readonly ISynchronizableDatasetProvider synchronizableDatasetProvider;
        private readonly IDatasetProvider datasetProvider;

        public CreateEventCommandHandler(ILogger logger, IObserver<RequestInvitationEventArgs> requestInvitationObserver, IDatasetProvider datasetProvider, ICommandBus commandBus, ISynchronizableDatasetProvider synchronizableDatasetProvider)
        {
            this.logger = logger;
            this.requestInvitationObserver = requestInvitationObserver;
            this.datasetProvider = datasetProvider;
            this.commandBus = commandBus;
            this.synchronizableDatasetProvider = synchronizableDatasetProvider;
        }

        public async Task Execute(CreateEventCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // An empty protocol id is rejected with ArgumentNullException, just like a null one.
            if (string.IsNullOrEmpty(command.EventProtocolId))
            {
                throw new ArgumentNullException(nameof(command.EventProtocolId));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // A dataset missing from the database is logged as an error and the method returns
            // normally, so callers see ordinary completion.
            var hasDataset = datasetProvider.TryGetByUniqueIdentifier(command.EventProtocolId, out var dataset);
            if (!hasDataset)
            {
                logger.Log(LogType.ERROR, $"{nameof(CreateEventCommandHandler)}: Can't create event {command.EventProtocolId} because it no longer exists in the database.");
                return;
            }

            // The dataset is enumerable; logging uses its first item, and the null-conditional
            // operators leave both values blank for an empty dataset.
            logger.Log(LogType.DEBUG, $"{nameof(CreateEventCommandHandler)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");

            // When no synchronizable dataset can be produced, nothing is sent or pulled and no
            // invitation is raised; only the abort log and the completion log run.
            var isAbleToSync = synchronizableDatasetProvider.TryGetSynchronizableDataset(dataset, out var datasetToSync);

            if (isAbleToSync)
            {
                logger.Log(LogType.DEBUG, $"{nameof(CreateEventCommandHandler)}: Syncing event to server");

                // Uses the Abort fault strategy with the Create operation type; the returned state
                // decides whether the follow-up pull happens.
                var syncTo = await commandBus.Execute<SyncDatasetToServerCommand, CommandExecutionContext, SyncOperationState>(
                    new SyncDatasetToServerCommand(datasetToSync, SyncToServerFaultStrategy.Abort, SyncToServerOperationType.Create),
                    context);

                if (syncTo == SyncOperationState.Success)
                {
                    logger.Log(LogType.DEBUG, $"{nameof(CreateEventCommandHandler)}.{nameof(Execute)}: dataset {dataset?.UniqueIdentifier} successfully synced TO server");

                    logger.Log(LogType.DEBUG, $"{nameof(CreateEventCommandHandler)}: Syncing event from server");

                    // Pulls into the same filtered dataset that was pushed, using
                    // MaterializeLocal.
                    var syncFrom = await commandBus.Execute<SyncDatasetFromServerCommand, CommandExecutionContext, SyncOperationState>(
                       new SyncDatasetFromServerCommand(datasetToSync, SyncFromServerStrategy.MaterializeLocal),
                       context);

                    // The invitation flag is read from the full dataset, not the filtered one, and
                    // a failed pull suppresses the invitation even though the push to the server
                    // already succeeded.
                    if (syncFrom == SyncOperationState.Success && dataset.HasSyncFlag(SyncFlag.OSM_INVITE))
                    {
                        requestInvitationObserver.OnNext(new RequestInvitationEventArgs()
                        {
                            Dataset = dataset 
                        });
                    }
                }
            }
            else
            {
                logger.Log($"{nameof(CreateEventCommandHandler)}: dataset {dataset?.UniqueIdentifier} aborting sync operation");
            }

            logger.Log(LogType.DEBUG, $"{nameof(CreateEventCommandHandler)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");
        }
    }
}
