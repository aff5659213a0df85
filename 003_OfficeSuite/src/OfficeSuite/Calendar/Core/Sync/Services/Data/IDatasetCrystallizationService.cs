using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Storage.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data
{
    /// <summary>
    /// Turns a dataset into lists of new, updated and removed items for sending.
    /// </summary>
    public interface IDatasetCrystallizationService
    {
        /// <summary>
        /// Generates the crystallized state for the specified event dataset.
        /// </summary>
        /// <param name="dataset">The event dataset to crystallize.</param>
        /// <returns>The crystallized state of the dataset.</returns>
        DatasetCrystallizedState GetCrystallizedState(EventDataset dataset);

        /// <summary>
        /// Gets the final crystallized state considering removed occurrences.
        /// </summary>
        /// <param name="crystallizedState">The current crystallized state.</param>
        /// <param name="removedOccurrences">The list of removed occurrence identifiers.</param>
        /// <returns>The final crystallized state.</returns>
        DatasetCrystallizedState GetFinalCrystallizedState(
            DatasetCrystallizedState crystallizedState,
            IEnumerable<long> removedOccurrences);
    }
}
