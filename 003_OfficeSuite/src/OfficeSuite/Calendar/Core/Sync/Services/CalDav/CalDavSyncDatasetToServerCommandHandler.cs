/*
 * Pushes one local event dataset to a CalDav server. Execute validates the command and escapes
 * backslashes in every event of the dataset. It then builds the resource URI from the dataset's
 * unique identifier and chooses the request by operation type. Create and Update PUT the
 * serialized dataset to that URI, and Delete sends a DELETE to it. Each request runs through the
 * operation executor, so ordinary failures come back as SyncOperationState.Failure, while
 * cancellation and ConnectionInterruptedException still propagate.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;

namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    internal class CalDavSyncDatasetToServerCommandHandler : ICommandHandler<SyncDatasetToServerProtocolCommand, CommandExecutionContext, SyncOperationState>
    {
        private readonly ILogger logger;
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly ICalendarAddressService addressService;
        private readonly ICalDavEventBackSlashEscapingService eventBackSlashEscapingService;
        private readonly ISynchronizationOperationExecutor operationExecutor;
        private readonly IDatasetSerializer datasetSerializer;

        public CalDavSyncDatasetToServerCommandHandler(
            ILogger logger,
            IHttpRequestExecutor requestExecutor,
            ICalendarAddressService addressService,
            IDatasetSerializer datasetSerializer,
            ICalDavEventBackSlashEscapingService eventBackSlashEscapingService,
            ISynchronizationOperationExecutor operationExecutor)
        {
            this.logger = logger;
            this.requestExecutor = requestExecutor;
            this.addressService = addressService;
            this.eventBackSlashEscapingService = eventBackSlashEscapingService;
            this.operationExecutor = operationExecutor;
            this.datasetSerializer = datasetSerializer;
        }

        /// <summary>
        /// Null checks and an unsupported operation type throw synchronously; everything after the
        /// request is started is reported through the returned task.
        /// </summary>
        public Task<SyncOperationState> Execute(SyncDatasetToServerProtocolCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (command.Dataset == null)
            {
                throw new ArgumentNullException(nameof(command.Dataset));
            }

            this.logger.Log(
                LogType.Info,
                $"CalDavSyncDatasetToServerCommandHandler: Executed for dataset {command?.Dataset?.FirstOrDefault()?.Summary} with UID {command?.Dataset?.FirstOrDefault()?.UniqueIdentifier} \n" +
                $"  OperationType: {command?.OperationType}");

            Task<SyncOperationState> syncTask = null;
            var dataset = command?.Dataset;
            var operationType = command?.OperationType;

            // Escaping edits the caller's event objects in place, and it runs for Delete too.
            // Running the same dataset through twice escapes again, for example two backslashes
            // become four and then eight.
            foreach (var calendarEvent in dataset)
            {
                this.eventBackSlashEscapingService.EscapeBackslashes(calendarEvent);
            }

            // PUT and DELETE target the same URI, derived only from the dataset's unique
            // identifier, so both operations address the same server resource.
            var resourceUri = this.addressService.BuildResourceUri(dataset.UniqueIdentifier);

            if (operationType != null)
            {
                switch (operationType.Value)
                {
                    // Create and Update share one path: the whole dataset is serialized after
                    // escaping and PUT in full, with no distinction between a new and an existing
                    // resource.
                    case SyncToServerOperationType.Create:
                    case SyncToServerOperationType.Update:
                        var serializedDataset = this.datasetSerializer.SerializeToString(dataset);
                        var putRequest = new PutRequest(resourceUri, serializedDataset);

                        // The shutdown token goes to the HTTP call; a resulting
                        // OperationCanceledException is rethrown by the executor instead of being
                        // reported as Failure.
                        syncTask = this.operationExecutor.ExecuteAsync(
                            new Func<Task>(() => this.requestExecutor.ExecuteAsync<PutResponse>(putRequest, context.ShutdownToken)));
                        break;
                    case SyncToServerOperationType.Delete:
                        // A delete sends no body, so the serialized dataset is not needed here.
                        var deleteRequest = new DeleteRequest(resourceUri);
                        syncTask = this.operationExecutor.ExecuteAsync(
                            new Func<Task>(() => this.requestExecutor.ExecuteAsync<DeleteResponse>(deleteRequest, context.ShutdownToken)));
                        break;
                    default:
                        // Any enum value other than Create, Update or Delete ends here and
                        // surfaces as an exception, not as a Failure state.
                        throw new NotSupportedException($"Sync operation type {operationType} is not yet supported.");
                }
            }

            this.logger.Log(
                LogType.Info,
                $"CalDavSyncDatasetToServerCommandHandler: Completed synchronization for dataset {command?.Dataset?.FirstOrDefault()?.Summary} with UID {command?.Dataset?.FirstOrDefault()?.UniqueIdentifier}");

            // This task may still be running when the "Completed" message above is logged; callers
            // get the final state by awaiting it.
            return syncTask;
        }
    }
}
