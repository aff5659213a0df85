/*
 * Decides whether a local event dataset counts as newer than the server copy by pairing each local
 * event with the server event that shares its RecurrenceId and comparing their
 * ComponentLastModified values. Each outcome is logged through the injected logger.
 */
using System;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

internal class ClientDatasetToServerDatasetComparer : IClientDatasetToServerDatasetComparer
{
    private readonly ILogger logger;
    public ClientDatasetToServerDatasetComparer(ILogger logger)
    {
        this.logger = logger;
    }

    public bool IsLocalDatasetNewerThanServerDataset(EventDataset localDataset, EventDataset serverDataset)
    {
        if (localDataset == null)
        {
            throw new ArgumentNullException(nameof(localDataset));
        }

        if (serverDataset == null)
        {
            throw new ArgumentNullException(nameof(serverDataset));
        }

        // Starting at true means an empty local dataset, unmatched events and server events
        // without a timestamp all leave the local side counted as newer.
        bool isLocalDatasetNewer = true;

        foreach (var localEvent in localDataset)
        {
            // Only the first server event with the same RecurrenceId is compared, and any later
            // duplicates are ignored.
            var serverEvent = serverDataset.Where(e => e.RecurrenceId == localEvent.RecurrenceId).FirstOrDefault();
            logger.LogError($"Comparsing event UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} with server event");
            
            if (serverEvent != null)
            {
                // A zero server timestamp is treated as absent, so it cannot outrank the local
                // value.
                if (serverEvent.ComponentLastModified == 0)
                {
                    logger.LogError($"Dataset UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} " +
                              $"does not have LASTMODIFIED on the server. Local: {localEvent.ComponentLastModified}.");
                }
                else if (localEvent.ComponentLastModified < serverEvent.ComponentLastModified)
                {
                    logger.LogError($"Dataset UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} " +
                              $"has higher LASTMODIFIED on the server. Local: {localEvent.ComponentLastModified}. Server: {serverEvent.ComponentLastModified}");

                    // Strict less-than means equal timestamps keep the local side newer: local 100
                    // against server 200 gives false, while 200 against 200 leaves true. The loop
                    // keeps going, but no later event can set the result back to true.
                    isLocalDatasetNewer = false;
                }

            }
            else
            {
                logger.LogError($"Server doesn't have event UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId}");
            }
        }

        return isLocalDatasetNewer;
    }

}
