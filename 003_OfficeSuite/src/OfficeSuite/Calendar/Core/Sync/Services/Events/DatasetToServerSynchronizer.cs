/*
 * Pushes one event dataset to the server for a given operation, then reconciles local state with
 * the outcome. Before anything is sent, the dataset's folder must exist locally and carry a remote
 * id. A successful create or update writes the returned server address and version back, both
 * through the dataset service and onto the in-memory events. A failure is handled by the caller's
 * fault strategy: delete the local data, or reload it from the server.
 */
using System.Globalization;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Enums;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

internal class DatasetToServerSynchronizer : IDatasetToServerSynchronizer
{
	private readonly IServerDatasetService datasetService;
	private readonly ILogger logger;
	private readonly IDatasetToServerProtocolSynchronizer toServerSynchronizer;
	private readonly IDatasetFromServerSynchronizer fromServerSynchronizer;
	private readonly ICalendarAccountDbContext dbContext;

	public DatasetToServerSynchronizer(IServerDatasetService datasetService, ILogger logger, IDatasetToServerProtocolSynchronizer toServerSynchronizer, IDatasetFromServerSynchronizer fromServerSynchronizer, ICalendarAccountDbContext dbContext)
	{
		this.datasetService = datasetService;
		this.logger = logger;
		this.toServerSynchronizer = toServerSynchronizer;
		this.fromServerSynchronizer = fromServerSynchronizer;
		this.dbContext = dbContext;
	}

	public async Task<SyncDatasetToServerResult> Synchronize(EventDataset dataset, SyncToServerFaultStrategy faultStrategy, SyncToServerOperationType operationType, CancellationToken cancellationToken)
	{
		if (dataset is null)
		{
			throw new ArgumentNullException(nameof(dataset));
		}

		// The null-conditional calls on dataset cannot be reached with null here; the summary
		// comes from the first event, so an empty dataset logs a blank summary.
		logger.LogInfo($"{nameof(DatasetToServerSynchronizer)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with ID {dataset.ComponentIdentifier}. FolderId: {dataset.FolderId} \n  Operation Type: {operationType} \n  Fault Strategy: {faultStrategy}");

		// Starts as Failure with no metadata, so both early returns below report failure without
		// contacting the server.
		var result = new SyncDatasetToServerResult
		{
			EventMetadatas = [],
			OperationResult = SyncOperationState.Failure
		};

		var folder = dbContext.Folders.Find(dataset.FolderId);
		if (folder is null)
		{
			logger.LogError($"{nameof(DatasetToServerSynchronizer)}: Dataset {dataset.ComponentIdentifier} could not be synchronized to the server because its folder no longer exists");

			return result;
		}

		// An empty or null RemoteId means the folder has no server counterpart to address, so
		// sending would have no target.
		if (string.IsNullOrEmpty(folder.RemoteId))
		{
			logger.LogError($"{nameof(DatasetToServerSynchronizer)}: Dataset {dataset.ComponentIdentifier} could not be synchronized to the server because its folder is not synchronized yet (RemoteId is null)");

			return result;
		}

		try
		{
			// Exceptions from the protocol call are not caught here: the finally block logs
			// completion and the exception propagates, so no fault strategy runs.
			result = await toServerSynchronizer.Synchronize(folder, dataset, operationType, cancellationToken);

			if (result.OperationResult == SyncOperationState.Success)
			{
				// Any other operation type leaves local data unchanged on success.
				if (operationType == SyncToServerOperationType.Update
					|| operationType == SyncToServerOperationType.Create)
				{
					logger.LogInfo($"{nameof(DatasetToServerSynchronizer)}: Successfully synced TO server dataset {dataset?.FirstOrDefault()?.Summary} with Component Id {dataset.ComponentIdentifier}");
					datasetService.TrySetRemoteIdAndETag(dataset.ComponentIdentifier, dataset.FolderId, result.EventMetadatas);

					foreach (var calEvent in dataset)
					{
						// Metadata is keyed by recurrence id, so only events with a matching entry
						// get new values. If the server returns entries for the master and one
						// exception, every other occurrence keeps its old RemoteId and
						// RemoteVersionId.
						if (result.EventMetadatas.TryGetValue(calEvent.RecurrenceId, out var eventResourceMetadata))
						{
							calEvent.RemoteId = eventResourceMetadata.ResourceAddress;
							calEvent.RemoteVersionId = eventResourceMetadata.ResourceVersion;
						}
					}
				}
			}
			else if (result.OperationResult == SyncOperationState.Failure)
			{
				logger.LogError($"{nameof(DatasetToServerSynchronizer)}: Failed to sync TO server dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}");

				// A state other than Success or Failure skips both branches, and the result is
				// returned as is.
				if (faultStrategy == SyncToServerFaultStrategy.RemoveData)
				{
					logger.LogInfo($"{nameof(DatasetToServerSynchronizer)}: Deleting dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}");
					// The deletion sends no email but still raises an event.
					datasetService.Delete(dataset, new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.DeleteOptions
					{
						SendEmailOptions = OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend,
						RaiseEvent = true,
					});
				}
				else if (faultStrategy == SyncToServerFaultStrategy.RecoverDataFromServer)
				{
					logger.LogInfo($"{nameof(DatasetToServerSynchronizer)}: Recovering FROM server dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}");
					// Reloads the series with server data winning conflicts.
					await fromServerSynchronizer.Synchronize(dataset,
						SyncFromServerStrategy.Overwrite,
						false,
						cancellationToken);
				}
			}
		}
		finally
		{
			// Runs on success, failure and exception alike.
			logger.LogInfo($"{nameof(DatasetToServerSynchronizer)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}.");	
		}

		return result;
	}
}
