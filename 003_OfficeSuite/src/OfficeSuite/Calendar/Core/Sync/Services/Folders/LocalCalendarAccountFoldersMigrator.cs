/*
 * Moves calendar folders that have no server identity, and their events, onto the server account.
 * Migrate takes the child folders with no RemoteId and, one by one, either pairs each with an
 * existing server folder or first tries to create it on the server. Where a target server folder
 * is chosen, the events it lacks are moved into it and the old folder is deleted. A final
 * client-to-server pass then runs, so events flagged as new in these steps can be sent.
 */
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Entities.Relations;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Folders;

class LocalCalendarAccountFoldersMigrator(
    ICalendarAccountDbContext dbContext,
    ILogger logger,
    IFolderDataService folderDataService,
    IObserver<EventDatasetArgs> eventsObserver,
    INewFolderSynchronizer newFolderSynchronizator,
    IClientToServerSynchronizer clientToServerSynchronizer)
    : ILocalCalendarAccountFoldersMigrator
{
    /// <summary>
    /// Runs in one transaction. Only events whose ComponentIdentifier is absent from the target are
    /// moved. If the source holds A, B and C and the target holds B, then A and C move and B stays
    /// in the source folder, which is then deleted.
    /// </summary>
    private void MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(Folder unsychronizedFolder,
        Folder synchronizedFolder)
    {
        using var transaction = dbContext.BeginTransaction();

        var unsynchronizedEvents = dbContext.Events.Find(CalendarEventColumn.FolderId, unsychronizedFolder.Id);
        var synchronizedCalendarEvents =
            dbContext.Events.Find(CalendarEventColumn.FolderId, synchronizedFolder.Id);

        var unsynchronizedUniqueEvents = unsynchronizedEvents
            .Where(uce => !synchronizedCalendarEvents.Any(sce => sce.ComponentIdentifier == uce.ComponentIdentifier))
            .ToList();

        var unsynchronizedUniqueEventsToProduceArgs = new List<EventDataset>(unsynchronizedUniqueEvents.Count);

        foreach (var unsynchronizedUniqueEvent in unsynchronizedUniqueEvents)
        {
            var eventDataset =
                new EventDataset([unsynchronizedUniqueEvent]);
            // The clone is taken before FolderId, RemoteId and SyncFlag change below. The observer
            // receives these clones, not the tracked entities.
            unsynchronizedUniqueEventsToProduceArgs.Add(eventDataset.Clone());

            logger.LogInfo(
                $"Moving event {unsynchronizedUniqueEvent.ComponentIdentifier} from folder {unsynchronizedUniqueEvent.FolderId} to folder {synchronizedFolder.Id} (RemoteId {synchronizedFolder.RemoteId})");

            unsynchronizedUniqueEvent.FolderId = synchronizedFolder.Id;
            // Clearing RemoteId and setting SyncFlag to New marks the event for upload in the
            // target folder, not as an update of its old server copy.
            unsynchronizedUniqueEvent.RemoteId = null;
            unsynchronizedUniqueEvent.SyncFlag = SyncFlag.New;
        }

        dbContext.Events.Update(unsynchronizedUniqueEvents);

        //Use the clone method because of the tracked items problem and the database constraint for columns that contain the primary key
        foreach (var unsynchronizedUniqueEventToProduceArgs in unsynchronizedUniqueEventsToProduceArgs)
        {
            // Observers are notified only after the batch update, each moved event as its own
            // Updated dataset.
            eventsObserver.OnNext(new EventDatasetArgs()
            {
                Type = DatasetArgsType.Updated,
                Dataset = unsynchronizedUniqueEventToProduceArgs
            });
        }

        logger.LogInfo($"Deleting folder {unsychronizedFolder.Id}");
        dbContext.Folders.Delete([unsychronizedFolder]);

        // Nothing is committed unless every step above completed without throwing.
        transaction.Commit();
    }

    /// <summary>
    /// Returns the folder that ends up holding the events, or null when no target can be found. An
    /// existing match is used first. Otherwise the folder is turned into a server folder, falling
    /// back to the default server folder if it still has no RemoteId.
    /// </summary>
    private async Task<Folder?> GetSynchronizedFolder(Folder unsynchronizedFolder, Folder rootFolder,
        CancellationToken cancellationToken)
    {
        var synchronizedFolder = GetSynchronizedFolderSimiliarToUnSynchronizedFolder(unsynchronizedFolder);

        if (synchronizedFolder is null)
        {
            logger.LogInfo(
                $"Creating folder with name {unsynchronizedFolder.Name} on the server");
            // The folder is moved under the root and marked non-local before the server call, so
            // it stays that way even if creation fails.
            unsynchronizedFolder.ParentFolderId = rootFolder.Id;
            unsynchronizedFolder.Local = false;
            dbContext.Folders.Update([unsynchronizedFolder]);

            try
            {
                await newFolderSynchronizator.Synchronize(unsynchronizedFolder.Id, cancellationToken);
            }
            catch
            {
                logger.LogInfo($"Failed to migrate folder {unsynchronizedFolder.Name} to server.");
            }

            // Reloaded so that a RemoteId written by the new-folder synchronizer is seen.
            synchronizedFolder = dbContext.Folders.Find(unsynchronizedFolder.Id);

            if (synchronizedFolder is not null)
            {
                if (synchronizedFolder?.RemoteId is null)
                {
                    var defaultServerFolder =
                        dbContext.Folders.FindNonLocalFoldersWithRemoteId();

                    var defaultServerFolderResult =
                        folderDataService.GetDefaultFolder(defaultServerFolder);

                    if (defaultServerFolderResult is null)
                    {
                        return null;
                    }

                    synchronizedFolder = defaultServerFolderResult;

                    logger.LogInfo(
                        $"Moving events from folder {unsynchronizedFolder.Name} to default server folder {synchronizedFolder.Name}.");
                    MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(unsynchronizedFolder,
                        synchronizedFolder);

                    return synchronizedFolder;
                }

                // Creation succeeded, so the events stay where they are and nothing is moved.
                return synchronizedFolder;
            }

            return synchronizedFolder;
        }

        logger.LogInfo(
            $"Moving events from folder {unsynchronizedFolder.Name} to default server folder {synchronizedFolder.Name}.");
        MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(unsynchronizedFolder, synchronizedFolder);

        return synchronizedFolder;
    }

    /// <summary>
    /// Local folders map to the default server folder. Other folders match the first writable
    /// server folder with the same name, and return null if there is none.
    /// </summary>
    private Folder? GetSynchronizedFolderSimiliarToUnSynchronizedFolder(Folder unsynchronizedFolder)
    {
        Folder? synchronizedFolder;

        if (unsynchronizedFolder.Local)
        {
            var serverFolders = dbContext.Folders
                .FindNonLocalFoldersWithRemoteId();

            synchronizedFolder = folderDataService.GetDefaultFolder(serverFolders);
        }
        else
        {
            synchronizedFolder = dbContext.Folders
                .FindCurrentPrincipalFoldersWithWriteAccessAndRemoteIdByName(unsynchronizedFolder.Name)
                .FirstOrDefault();
        }

        return synchronizedFolder;
    }

    private IReadOnlyList<Folder> GetUnsynchronizedFolders()
    {
        return dbContext.Folders.FindChildFoldersWithoutRemoteId();
    }

    /// <summary>
    /// Per-folder migration gets shutdownToken, while the final synchronization gets both tokens.
    /// One failing folder is logged and does not stop the others.
    /// </summary>
    public async Task Migrate(CancellationToken cancellationToken, CancellationToken shutdownToken)
    {
        logger.LogInfo("Importing calendar events from local account");
        var rootFolder =
            dbContext.Folders
                .FindRoot();

        var unsynchronizedFolders = GetUnsynchronizedFolders();

        logger.LogInfo($"Found {unsynchronizedFolders.Count} folder to migrate");

        foreach (var unsynchronizedFolder in unsynchronizedFolders)
        {
            try
            {
                logger.LogInfo($"Migrating folder {unsynchronizedFolder?.Name} from local account");
                var result = await GetSynchronizedFolder(unsynchronizedFolder, rootFolder, shutdownToken);

                if (result is not null)
                {
                    logger.LogInfo($"Migrating folder {result?.Name} finished successfully.");
                }
                else
                {
                    logger.LogInfo($"Migrating folder {unsynchronizedFolder?.Name} finished without success.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError($"Importing calendar events from folder {unsynchronizedFolder.Name} failed:", ex);
            }
        }

        // Runs even when some or all folders failed, so any events moved and flagged as new can be
        // uploaded.
        await clientToServerSynchronizer.Synchronize(cancellationToken, shutdownToken);
    }
}
