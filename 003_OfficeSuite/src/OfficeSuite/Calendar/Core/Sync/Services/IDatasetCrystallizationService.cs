/*
 * Computes a dataset's crystallized state. A second call derives the final state from that state
 * and the ids of removed occurrences.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services
{
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Core.Sync.Data;
    using OfficeSuite.Calendar.Storage.Data;

    public interface IDatasetCrystallizationService
    {
        DatasetCrystallizedState GetCrystallizedState(EventDataset dataset);

        DatasetCrystallizedState GetFinalCrystallizedState(DatasetCrystallizedState crystallizedState, IEnumerable<long> removedOccurrences);
    }
}
