/*
 * Generic read-only view that splits items of type T into new, updated and removed lists.
 */
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public interface ISynchronizationCrystallizedState<T>
    {
        IReadOnlyList<T> New { get; }

        IReadOnlyList<T> Updated { get; }

        IReadOnlyList<T> Removed { get; }
    }
}
