/*
 * Pushes a locally updated event dataset to the server and, when the event changed on the client,
 * raises an update-invitation notification. Synchronize loads the dataset and downloads the server
 * copy. If the local copy is judged stale, it is overwritten from the server. Otherwise the method
 * updates the sequence, collects client-only deleted occurrences, uploads the dataset and
 * snapshots its crystallized state. It then pulls server data back, and only after both transfers
 * succeed does it send the final state to the observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Services.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
	internal class UpdatedDatasetSynchronizer : IUpdatedDatasetSynchronizer
	{
		private readonly OfficeSuite.Framework.ILogger logger;
		private readonly IObserver<UpdateInvitationEventArgs> updateInvitationObserver;
		private readonly IDatasetProvider datasetProvider;
		private readonly IDatasetCrystallizationService datasetCrystallizationService;
		private readonly IStaleInboxDatasetChecker staleDatasetChecker;
		private readonly ISynchronizableDatasetProvider synchronizableDatasetProvider;
		private readonly IDatasetDownloader datasetDownloader;
		private readonly IDatasetSequenceUpdater sequenceUpdater;
		private readonly IClientOnlyDeletedOccurrencesProvider deletedOccurrencesProvider;
		private readonly IDatasetFromServerSynchronizer fromServerSynchronizer;
		private readonly IDatasetToServerSynchronizer toServerSynchronizer;

		public UpdatedDatasetSynchronizer(
			OfficeSuite.Framework.ILogger logger,
			IObserver<UpdateInvitationEventArgs> updateInvitationObserver,
			IDatasetProvider datasetProvider,
			IDatasetCrystallizationService datasetCrystallizationService,
			IStaleInboxDatasetChecker staleDatasetChecker,
			ISynchronizableDatasetProvider synchronizableDatasetProvider,
			IDatasetDownloader datasetDownloader,
			IDatasetSequenceUpdater sequenceUpdater,
			IClientOnlyDeletedOccurrencesProvider deletedOccurrencesProvider,
			IDatasetFromServerSynchronizer fromServerSynchronizer,
			IDatasetToServerSynchronizer toServerSynchronizer)
		{
			this.logger = logger;
			this.updateInvitationObserver = updateInvitationObserver;
			this.datasetProvider = datasetProvider;
			this.datasetCrystallizationService = datasetCrystallizationService;
			this.staleDatasetChecker = staleDatasetChecker;
			this.synchronizableDatasetProvider = synchronizableDatasetProvider;
			this.datasetDownloader = datasetDownloader;
			this.sequenceUpdater = sequenceUpdater;
			this.deletedOccurrencesProvider = deletedOccurrencesProvider;
			this.fromServerSynchronizer = fromServerSynchronizer;
			this.toServerSynchronizer = toServerSynchronizer;
		}

		/// <summary>
		/// The componentId and folderId select the dataset. The cancellationToken governs only the
		/// download; every later server call uses shutdownToken. A missing dataset, a dataset that
		/// cannot be prepared, or a non-success sync result ends the run by returning or skipping
		/// steps, not by throwing here.
		/// </summary>
		public async Task Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken, CancellationToken shutdownToken)
		{
			if (string.IsNullOrEmpty(componentId))
				throw new ArgumentNullException(nameof(componentId));

			EventDataset dataset;
			if (!this.datasetProvider.TryGetByComponentIdAndFolder(componentId, folderId, out dataset))
			{
				this.logger.LogError($"UpdatedDatasetSynchronizer: Can't update event {componentId} because it no longer exists in the database.");
				return;
			}

			this.logger.LogInfo($"UpdatedDatasetSynchronizer: Executed for dataset {dataset.FirstOrDefault()?.Summary} with component ID {dataset.ComponentIdentifier} and folder id {dataset.FolderId}");

			EventDataset serverDataset = await this.datasetDownloader.Download(dataset, cancellationToken);
			// Staleness is decided by comparing the local dataset with the downloaded copy, which
			// the code below treats as possibly null.
			bool wasDatasetStale = this.staleDatasetChecker.IsStale(dataset, serverDataset);

			if (wasDatasetStale)
			{
				this.logger.LogError($"UpdatedDatasetSynchronizer Dataset {dataset?.ComponentIdentifier} was updated from Inbox, but either there was a newer version on the server on it did not exist on the server. Overwriting local changes from the server");
				// Local changes are discarded in favor of the server copy, so no upload or
				// invitation follows on this path.
				await this.fromServerSynchronizer.Synchronize(dataset, SyncFromServerStrategy.Overwrite, false, shutdownToken);
			}
			else
			{
				// Starts empty so that, when no server copy was obtained, the final state carries
				// no removed occurrences while the upload still proceeds.
				IEnumerable<long> deletedOccurrences = new List<long>();
				if (serverDataset == null)
				{
					this.logger.LogWarn($"UpdatedDatasetSynchronizer: No cancellation emails will be sent because OSM failed to get server data for dataset {dataset.FirstOrDefault()?.Summary} with component ID {dataset.ComponentIdentifier} and folder {dataset.FolderId}");
				}
				else
				{
					this.logger.LogInfo($"UpdatedDatasetSynchronizer: Updating SEQUENCE and DeletedOccurrences for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.ComponentIdentifier} and folder {dataset.FolderId}");
					// Both steps compare against the server copy, so they run only when one was
					// downloaded, and they run before the upload.
					this.sequenceUpdater.UpdateSequence(dataset, serverDataset);
					deletedOccurrences = this.deletedOccurrencesProvider.Fetch(dataset, serverDataset);
				}

				// When no synchronizable form of the dataset is available, nothing is uploaded and
				// only an abort message is logged.
				if (this.synchronizableDatasetProvider.TryGetSynchronizableDataset(dataset, out var synchronizableDataset))
				{
					// A failed upload is handled with the RecoverDataFromServer strategy. Any
					// result other than Success skips the rest, including the notification.
					var syncResult = await this.toServerSynchronizer.Synchronize(
						synchronizableDataset,
						SyncToServerFaultStrategy.RecoverDataFromServer,
						SyncToServerOperationType.Update,
						shutdownToken);

					if (syncResult.OperationResult == SyncOperationState.Success)
					{
						// The snapshot is taken after the upload but before the from-server pass.
						// It therefore reflects the client-side flags as they stood before that
						// pass, which may overwrite the local copy when it is unchanged.
						var syncFlagState = this.datasetCrystallizationService.GetCrystallizedState(dataset);

						var fromServerSyncResult = await this.fromServerSynchronizer.Synchronize(dataset, SyncFromServerStrategy.OverwriteIfLocalCopyIsUnchanged, false, shutdownToken);

						if (fromServerSyncResult == SyncOperationState.Success)
						{
							// Combines the snapshot with the deleted occurrences fetched earlier,
							// which stay empty when no server copy was downloaded.
							var crystallizedState = this.datasetCrystallizationService.GetFinalCrystallizedState(syncFlagState, deletedOccurrences);

							// The observer is notified only if the dataset still carries
							// ModifiedOnClient after both sync passes.
							if (dataset.HasSyncFlag(SyncFlag.ModifiedOnClient))
								this.updateInvitationObserver.OnNext(new UpdateInvitationEventArgs()
								{
									CrystallizedState = crystallizedState
								});
						}
					}
				}
				else
				{
					this.logger.LogInfo($"UpdatedDatasetSynchronizer: dataset {dataset?.ComponentIdentifier} aborting sync operation");
				}
			}

			this.logger.LogInfo($"UpdatedDatasetSynchronizer: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with component ID {dataset.ComponentIdentifier} and folder {dataset.FolderId}");
		}
	}
}
