/*
 * Sends one event dataset to a CalDAV server as a single resource, writing it with PUT on create
 * or update and removing it with DELETE on delete. Synchronize checks its inputs, passes each
 * event through the backslash-escaping service, then takes the dataset's remote id or generates
 * one from the component identifier and the folder's remote id. It turns that id into a resource
 * URI and runs the HTTP request through the synchronization operation executor. It returns a
 * result holding the operation state plus per-recurrence metadata with the resource address and,
 * after a PUT, the ETag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Protocols.Http.Contracts;

using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;
namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events;

internal class CalDavDatasetToServerSynchronizer : IDatasetToServerProtocolSynchronizer
{
    private readonly ILogger logger;
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly ICalendarAddressService addressService;
    private readonly ICalDavEventBackSlashEscapingService eventBackSlashEscapingService;
    private readonly ISynchronizationOperationExecutor operationExecutor;
    private readonly ICalDavUniqueIdentifierService uniqueIdentifierService;
    private readonly IDatasetSerializer datasetSerializer;

    public CalDavDatasetToServerSynchronizer(
        ILogger logger,
        IHttpRequestExecutor requestExecutor,
        ICalendarAddressService addressService,
        IDatasetSerializer datasetSerializer,
        ICalDavEventBackSlashEscapingService eventBackSlashEscapingService,
        ISynchronizationOperationExecutor operationExecutor,
        ICalDavUniqueIdentifierService uniqueIdentifierService)
    {
        this.logger = logger;
        this.requestExecutor = requestExecutor;
        this.addressService = addressService;
        this.eventBackSlashEscapingService = eventBackSlashEscapingService;
        this.operationExecutor = operationExecutor;
        this.datasetSerializer = datasetSerializer;
        this.uniqueIdentifierService = uniqueIdentifierService;
    }

    /// <summary>
    /// Throws ArgumentNullException when the dataset, the folder or the folder's RemoteId is null,
    /// before anything is logged or sent.
    /// </summary>
    public async Task<SyncDatasetToServerResult> Synchronize(Folder folder, EventDataset dataset,
        SyncToServerOperationType operationType, CancellationToken cancellationToken)
    {
        if (dataset is null) throw new ArgumentNullException(nameof(dataset));

        if (folder is null) throw new ArgumentNullException(nameof(folder));

        if (folder.RemoteId is null) throw new ArgumentNullException("folder.RemoteId");

        logger.LogInfo(
            $"{nameof(CalDavDatasetToServerSynchronizer)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with Component ID {dataset.ComponentIdentifier} in Folder: {dataset.FolderId} at remote ID {dataset.RemoteId}, OperationType: {operationType}");

        // Default result, returned unchanged only when no usable remote id can be found.
        var result = new SyncDatasetToServerResult
        {
            OperationResult = SyncOperationState.NotUpdated
        };

        // Escaping runs before serialization so the PUT body reflects it. It also runs for Delete
        // and for datasets that later return early without any request.
        foreach (var calendarEvent in dataset) eventBackSlashEscapingService.EscapeBackslashes(calendarEvent);

        var datasetRemoteId = dataset.RemoteId;

        // A missing id is generated only into the local variable; dataset.RemoteId itself is not
        // assigned here.
        if (string.IsNullOrEmpty(dataset.RemoteId))
        {
            logger.LogInfo(
                $"{nameof(CalDavDatasetToServerSynchronizer)}: Dataset {dataset.ComponentIdentifier} does not have remoteId yet. Generating one.");

            datasetRemoteId =
                uniqueIdentifierService.GenerateUniqueIdentifier(dataset.ComponentIdentifier, folder.RemoteId);
        }

        // If generation also yields null or empty, no request is made and the NotUpdated result is
        // returned.
        if (string.IsNullOrEmpty(datasetRemoteId))
        {
            logger.LogInfo(
                $"{nameof(CalDavDatasetToServerSynchronizer)}: Dataset {dataset.ComponentIdentifier} could not be synchronized to the server because the relativeUri was null");
            return result;
        }

        var calendarItemRequestUri = addressService.BuildResourceUri(datasetRemoteId);

        switch (operationType)
        {
            case SyncToServerOperationType.Create:
            case SyncToServerOperationType.Update:
                var content = datasetSerializer.SerializeToString(dataset);
                var putRequest = new PutRequest(calendarItemRequestUri, content);

                // The operation executor wraps the HTTP call; its returned State becomes the
                // operation result and its Data carries the server's Uri and ETag.
                var putTask = await operationExecutor.ExecuteAsync(() => requestExecutor.ExecuteAsync(putRequest, cancellationToken));

                // Prefers the Uri reported by the server; when that is absent, the id used for the
                // request is kept, whether it was existing or generated.
                var updatedRemoteId = putTask?.Data?.Uri ?? datasetRemoteId;

                result = new SyncDatasetToServerResult
                {
                    OperationResult = putTask.State
                };

                // Every event in the dataset shares one resource, so each RecurrenceId entry gets
                // the same address and ETag.
                foreach (var calendarEvent in dataset)
                    result.EventMetadatas[calendarEvent.RecurrenceId] = new CalendarEventResourceMetadata
                    {
                        ResourceAddress = updatedRemoteId,
                        ResourceVersion = putTask.Data?.ETag
                    };

                break;
            case SyncToServerOperationType.Delete:
                var deleteRequest = new DeleteRequest(calendarItemRequestUri);

                // Here the executor yields the operation state directly, which becomes the result
                // with no response data.
                var deleteTask = await operationExecutor.ExecuteAsync(Task () => requestExecutor.ExecuteAsync(deleteRequest, cancellationToken));

                result = new SyncDatasetToServerResult
                {
                    OperationResult = deleteTask
                };

                // No ResourceVersion is set for a deleted resource; only the address used in the
                // request is recorded.
                foreach (var calendarEvent in dataset)
                    result.EventMetadatas[calendarEvent.RecurrenceId] = new CalendarEventResourceMetadata
                    {
                        ResourceAddress = datasetRemoteId
                    };

                break;
            // Any operation type other than Create, Update or Delete fails with
            // NotSupportedException.
            default:
                throw new NotSupportedException(
                    $"Sync operation type {operationType} is not yet supported.");
        }

        // Logs the id used for the request, which may differ from a server-reported Uri stored in
        // the metadata after a PUT.
        logger.LogInfo(
            $"{nameof(CalDavDatasetToServerSynchronizer)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with Component ID {dataset.ComponentIdentifier} in Folder {dataset.FolderId} at remote ID {datasetRemoteId}");

        return result;
    }
}
