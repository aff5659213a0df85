/*
 * Handles a delete-event command by deleting the event on the server first. Only after that
 * succeeds does it remove the local dataset and raise a cancellation for invited events. The
 * dataset is located by protocol id; if it is gone, the command logs an error and returns
 * normally. The whole dataset is sent, without the synchronizable filtering that the create and
 * update handlers apply, and the abort fault strategy is used.
 */
using OfficeSuite.Calendar.Core.EventArguments;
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
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Core.ResultTypes;
using OfficeSuite.Calendar.Core.DataProviders;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Events
{
    internal class DeleteEventCommandHandler : ICommandHandler<DeleteEventCommand, CommandExecutionContext>
    {
        private readonly ILogger logger;
        private readonly IObserver<CancelInvitationEventArgs> cancelInvitationObserver;
        private readonly IServerDatasetService datasetService;
        private readonly IDatasetProvider datasetProvider;
        private readonly ICommandBus commandBus;

        public DeleteEventCommandHandler(ILogger logger, IObserver<CancelInvitationEventArgs> cancelInvitationObserver, IServerDatasetService serverDatasetService, IDatasetProvider datasetProvider, ICommandBus commandBus)
        {
            this.logger = logger;
            this.cancelInvitationObserver = cancelInvitationObserver;
            this.datasetService = serverDatasetService;
            this.datasetProvider = datasetProvider;
            this.commandBus = commandBus;
        }

        public async Task Execute(DeleteEventCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (string.IsNullOrEmpty(command.EventProtocolId))
            {
                throw new ArgumentNullException(nameof(command.EventProtocolId));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var hasDataset = datasetProvider.TryGetByUniqueIdentifier(command.EventProtocolId, out var dataset);
            if (!hasDataset)
            {
                logger.Log(LogType.ERROR, $"{nameof(DeleteEventCommandHandler)}: Can't delete event {command.EventProtocolId} because it no longer exists in the database.");
                return;
            }

            logger.Log(LogType.DEBUG, $"{nameof(DeleteEventCommandHandler)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");

            // Uses the Delete operation type; the returned state alone decides whether any local
            // change follows.
            var syncTo = await commandBus.Execute<SyncDatasetToServerCommand, CommandExecutionContext, SyncOperationState>(
                   new SyncDatasetToServerCommand(dataset, SyncToServerFaultStrategy.Abort, SyncToServerOperationType.Delete),
                   context);

            // If the server delete does not succeed, the local dataset stays in place and no
            // cancellation is raised, so the event remains stored locally.
            if (syncTo == SyncOperationState.Success)
            {
                // SendEmailOptions.DontSend keeps this local delete from sending email; within
                // this method, invitees are notified only through the cancellation observer below.
                datasetService.Delete(dataset, new DeleteOptions() { SendEmailOptions = SendEmailOptions.DontSend, RaiseEvent = true });

                // The flag is read from the in-memory dataset after the local delete, and the
                // cancellation event carries that same dataset object.
                if (dataset.HasSyncFlag(SyncFlag.OSM_INVITE))
                {
                    cancelInvitationObserver.OnNext(new CancelInvitationEventArgs()
                    {
                        Dataset = dataset
                    });
                }
            }

            logger.Log(LogType.DEBUG, $"{nameof(DeleteEventCommandHandler)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");
        }
    }
}
