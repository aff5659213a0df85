/*
 * Finds the recurrence occurrences the client has deleted but the server has not, as the set
 * difference of the two root events' DeletedOcurrences collections. It logs the start, the result
 * and completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

internal class ClientOnlyDeletedOccurrencesProvider : IClientOnlyDeletedOccurrencesProvider
{
    private readonly ILogger logger;

    public ClientOnlyDeletedOccurrencesProvider(ILogger logger)
    {
        this.logger = logger;
    }

    public IReadOnlyList<long> Fetch(EventDataset dataset, EventDataset serverDataset)
    {
        // Both arguments are required, and the server dataset is checked first, so if both are
        // null the exception names serverDataset.
        if (serverDataset == null)
        {
            throw new ArgumentNullException(nameof(serverDataset));
        }

        if (dataset == null)
        {
            throw new ArgumentNullException(nameof(dataset));
        }

        logger.LogInfo($"{nameof(ClientOnlyDeletedOccurrencesProvider)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with component ID {dataset?.ComponentIdentifier} and folder {dataset?.FolderId}");

        List<long> removedOccurrences = null;

        // If either side has no root event there is nothing to compare, so an empty list is
        // returned rather than null.
        if (!dataset.HasRoot || !serverDataset.HasRoot)
        {
            removedOccurrences = new List<long>();
        }
        else
        {
            // The explicit cast throws InvalidCastException if DeletedOcurrences is any other
            // collection type.
            var datasetDeletedOccurrences = (SingleColumnLongCollection)dataset.Root.DeletedOcurrences;
            var serverDatasetDeletedOccurrences = (SingleColumnLongCollection)serverDataset.Root.DeletedOcurrences;

            // Except yields distinct values in client order: client {5, 7, 9, 5} minus server {7}
            // gives [5, 9].
            removedOccurrences = datasetDeletedOccurrences.Except(serverDatasetDeletedOccurrences).ToList();
        }

        logger.LogInfo($"{nameof(ClientOnlyDeletedOccurrencesProvider)}: Removed occurrences: {string.Join(",", removedOccurrences)} for dataset {dataset?.FirstOrDefault()?.Summary} with component ID {dataset?.ComponentIdentifier} and folder {dataset?.FolderId}");

        logger.LogInfo($"{nameof(ClientOnlyDeletedOccurrencesProvider)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with component ID {dataset?.ComponentIdentifier} and folder {dataset?.FolderId}");
        return removedOccurrences;
    }
}
