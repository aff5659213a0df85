/*
 * Returns a read-only list of occurrence ids computed from a dataset and its server counterpart.
 */
using OfficeSuite.Calendar.Storage.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface IClientOnlyDeletedOccurrencesProvider
    {
        IReadOnlyList<long> Fetch(EventDataset dataset, EventDataset serverDataset);
    }
}
