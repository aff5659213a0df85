#nullable enable

using System;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Provides methods for checking stale inbox events.
/// </summary>
internal class StaleInboxDatasetChecker : IStaleInboxDatasetChecker
{
    private readonly ILogger logger;
    private readonly IClientDatasetToServerDatasetComparer clientDatasetToServerDatasetComparer;

    /// <summary>
    /// Initializes a new instance of the <see cref="StaleInboxDatasetChecker"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="clientDatasetToServerDatasetComparer">The client to dataset server comparer.</param>
    public StaleInboxDatasetChecker(
        ILogger logger,
        IClientDatasetToServerDatasetComparer clientDatasetToServerDatasetComparer)
    {
        this.logger = logger;
        this.clientDatasetToServerDatasetComparer = clientDatasetToServerDatasetComparer;
    }

    /// <inheritdoc/>
    public bool IsStale(EventDataset localDataset, EventDataset serverDataset)
    {
        // Only the local dataset is required. A null server dataset is a valid input meaning "not
        // on the server".
        if (localDataset == null)
        {
            throw new ArgumentNullException(nameof(localDataset));
        }

        var isStale = false;
        // A dataset with no Inbox-flagged event is never stale, whatever the server holds.
        if (localDataset.Any(e => e.SyncFlag.HasFlag(SyncFlag.UpdatedInbox)))
        {
            logger.LogInfo($"Dataset UID {localDataset.ComponentIdentifier} has changed from Inbox.");

            // An Inbox change whose event is missing on the server counts as stale.
            if (serverDataset == null)
            {
                logger.LogError($"Dataset UID {localDataset.ComponentIdentifier} was not found on the server.");

                // it was removed from server, most likely by another device
                // for us, this means that the client event wasn't properly synced to the server before the event was removed
                isStale = true;
            }
            else
            {
                // Stale whenever the comparer does not report the local copy as newer.
                isStale = !clientDatasetToServerDatasetComparer.IsLocalDatasetNewerThanServerDataset(localDataset, serverDataset);
            }

            if (isStale)
            {
                logger.LogInfo($"Dataset UID {localDataset.ComponentIdentifier} has synchronizable Inbox changes.");
            }
        }

        return isStale;
    }
}
