/*
 * Handles an update-event command by reconciling a local event dataset with its server copy before
 * pushing local changes. It first downloads the server calendar; if the old-inbox handler claims
 * the pair, the server version overwrites local data and nothing is pushed. Otherwise it aligns
 * the sequence, collects the occurrences the client removed, and pushes the synchronizable part
 * with an ignore-on-fault strategy. After a successful push it pulls the dataset back. A
 * crystallized snapshot taken between push and pull is combined with the removed occurrences and
 * published for invited events.
 */
using Ical.Net;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Calendar.Core.Sync.Services.ClientToServer;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;

using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Events
{
    internal class UpdateEventCommandHandler : ICommandHandler<UpdateEventCommand, CommandExecutionContext>
    {
        private readonly ILogger logger;
        private readonly IObserver<UpdateInvitationEventArgs> updateInvitationObserver;
        private readonly IDatasetProvider datasetProvider;
        private readonly IDatasetCrystallizationService datasetCrystallizationService;
        private readonly IOldInboxEventUpdatesHandler oldInboxEventUpdatesHandler;
        private readonly ICommandBus commandBus;
        private readonly ISynchronizableDatasetProvider synchronizableDatasetProvider;

        public UpdateEventCommandHandler(ILogger logger, IObserver<UpdateInvitationEventArgs> updateInvitationObserver, IDatasetProvider datasetProvider, IDatasetCrystallizationService datasetCrystallizationService, IOldInboxEventUpdatesHandler oldInboxEventUpdatesHandler, ICommandBus commandBus, ISynchronizableDatasetProvider synchronizableDatasetProvider)
        {
            this.logger = logger;
            this.updateInvitationObserver = updateInvitationObserver;
            this.datasetProvider = datasetProvider;
            this.datasetCrystallizationService = datasetCrystallizationService;
            this.oldInboxEventUpdatesHandler = oldInboxEventUpdatesHandler;
            this.commandBus = commandBus;
            this.synchronizableDatasetProvider = synchronizableDatasetProvider;
        }

        public async Task Execute(UpdateEventCommand command, CommandExecutionContext context)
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

            // A dataset missing from the database is logged and the command returns normally,
            // without contacting the server.
            var hasDataset = datasetProvider.TryGetByUniqueIdentifier(command.EventProtocolId, out var dataset);
            if (!hasDataset)
            {
                logger.Log(LogType.ERROR, $"{nameof(UpdateEventCommandHandler)}: Can't update event {command.EventProtocolId} because it no longer exists in the database.");
                return;
            }

            logger.Log(LogType.DEBUG, $"{nameof(UpdateEventCommandHandler)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");

            // The result may be null and is passed to the inbox check as it is, before any null
            // test.
            var serverCalendar = await commandBus.Execute<DownloadEventCalendarProtocolCommand, CommandExecutionContext, Ical.Net.Calendar>(
                new DownloadEventCalendarProtocolCommand(dataset), context);

            // When handled, the server version replaces local changes through OverwriteLocal, and
            // the result of that pull is not checked; no push and no invitation follow.
            if (oldInboxEventUpdatesHandler.IsHandled(dataset, serverCalendar))
            {
                logger.Log(LogType.ERROR, $"{nameof(UpdateEventCommandHandler)} Dataset {dataset?.UniqueIdentifier} was updated from Inbox, but either there was a newer version on the server on it did not exist on the server. Overwriting local changes from the server");

                await commandBus.Execute<SyncDatasetFromServerCommand, CommandExecutionContext, SyncOperationState>(
                    new SyncDatasetFromServerCommand(dataset, SyncFromServerStrategy.OverwriteLocal),
                    context);
            }
            else
            {
                // Starts empty so that, when the server copy is missing, the final crystallized
                // state is built with no removed occurrences.
                IEnumerable<long> removedOccurrences = new List<long>();

                // Without a server copy, the sequence step and the removed-occurrence lookup are
                // skipped, but the push below still runs.
                if (serverCalendar == null)
                {
                    logger.Log(LogType.WARN, $"{nameof(UpdateEventCommandHandler)}: No cancellation emails will be sent because OSM failed to get server data for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");
                }
                else
                {
                    logger.Log(LogType.DEBUG, $"{nameof(UpdateEventCommandHandler)}: Updating SEQUENCE and DeletedOccurrences for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");

                    // Both commands receive the dataset together with the downloaded calendar and
                    // are awaited before any push starts.
                    await commandBus.Execute<EnsureLatestSequenceCommand, CommandExecutionContext>(
                            new EnsureLatestSequenceCommand(dataset, serverCalendar), context);

                    removedOccurrences = await commandBus.Execute<GetClientRemovedOccurrencesCommand, CommandExecutionContext, List<long>>(
                        new GetClientRemovedOccurrencesCommand(dataset, serverCalendar), context);
                }

                // If the filter fails, the push, the pull and the invitation are all skipped; only
                // the abort log and the completion log run.
                var isAbleToSync = synchronizableDatasetProvider.TryGetSynchronizableDataset(dataset, out var datasetToSync);

                if (isAbleToSync)
                {
                    // Unlike create and delete, this uses the Ignore fault strategy, with the
                    // Update operation type.
                    var syncTo = await commandBus.Execute<SyncDatasetToServerCommand, CommandExecutionContext, SyncOperationState>(
                        new SyncDatasetToServerCommand(datasetToSync, SyncToServerFaultStrategy.Ignore, SyncToServerOperationType.Update),
                        context);

                    if (syncTo == SyncOperationState.Success)
                    {
                        // The snapshot is taken after the push but before the pull, so it reflects
                        // local data from before the server version is materialized.
                        var crystallizedState = datasetCrystallizationService.GetCrystallizedState(dataset);

                        // This pull targets the full dataset, not the filtered datasetToSync that
                        // was pushed.
                        var syncFrom = await commandBus.Execute<SyncDatasetFromServerCommand, CommandExecutionContext, SyncOperationState>(
                            new SyncDatasetFromServerCommand(dataset, SyncFromServerStrategy.MaterializeLocal),
                            context);

                        if (syncFrom == SyncOperationState.Success)
                        {
                            // Combines the pre-pull snapshot with the client-removed occurrences
                            // collected earlier.
                            var finalCrystallizedState = datasetCrystallizationService.GetFinalCrystallizedState(crystallizedState, removedOccurrences);

                            // Only flagged datasets publish the result; for unflagged ones the
                            // final state is computed and then dropped.
                            if (dataset.HasSyncFlag(SyncFlag.OSM_INVITE))
                            {
                                updateInvitationObserver.OnNext(new UpdateInvitationEventArgs()
                                {
                                    CrystallizedState = finalCrystallizedState
                                });
                            }
                        }
                    }
                }
                else
                {
                    logger.Log($"{nameof(UpdateEventCommandHandler)}: dataset {dataset?.UniqueIdentifier} aborting sync operation");
                }
            }

            // Logged on every path once the dataset was found, including the inbox overwrite and
            // the aborted sync.
            logger.Log(LogType.DEBUG, $"{nameof(UpdateEventCommandHandler)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.FirstOrDefault()?.UniqueIdentifier}");
        }
    }
}
