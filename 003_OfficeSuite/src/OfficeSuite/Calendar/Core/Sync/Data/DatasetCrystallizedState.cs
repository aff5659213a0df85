/*
 * Immutable snapshot of a whole event dataset for synchronization: an optional root event state,
 * child event states split into new, updated and removed lists, and RecurrenceIds of removed
 * occurrences. One constructor builds from lists and leaves RemovedOccurrences empty; the other
 * copies an existing snapshot and adds removed occurrence ids, excluding ids already covered by
 * removed child events.
 */
using OfficeSuite.Calendar.Storage.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class DatasetCrystallizedState : ISynchronizationCrystallizedState<CalendarEventCrystallizedState>
    {
        internal DatasetCrystallizedState(
            DatasetCrystallizedState datasetCrystallizedState,
            IEnumerable<long> removedOccurrences)
        {
            if (datasetCrystallizedState == null)
            {
                throw new ArgumentNullException(nameof(datasetCrystallizedState));
            }
            if (removedOccurrences == null)
            {
                throw new ArgumentNullException(nameof(removedOccurrences));
            }

            // The root is shared with the source snapshot and may be null.
            this.Root = datasetCrystallizedState.Root;

            this.New = new List<CalendarEventCrystallizedState>(datasetCrystallizedState.New);
            this.Updated = new List<CalendarEventCrystallizedState>(datasetCrystallizedState.Updated);
            this.Removed = new List<CalendarEventCrystallizedState>(datasetCrystallizedState.Removed);
            // Removed entries without an event are skipped. Example: removedOccurrences {1, 1, 2,
            // 3} with one removed event of RecurrenceId 2 gives {1, 3}, since Except also drops
            // duplicates.
            this.RemovedOccurrences = new List<long>(removedOccurrences.Except(datasetCrystallizedState.Removed.Where(r => r.Event != null).Select(r => r.Event.RecurrenceId)));
        }

        /// <summary>
        /// Each list holds event states despite the parameter names; root may be null, the lists
        /// may not.
        /// </summary>
        internal DatasetCrystallizedState(
            CalendarEventCrystallizedState root,
            IEnumerable<CalendarEventCrystallizedState> newAttendees,
            IEnumerable<CalendarEventCrystallizedState> updatedAttendees,
            IEnumerable<CalendarEventCrystallizedState> removedAttendees)
        {
            if (newAttendees == null)
            {
                throw new ArgumentNullException(nameof(newAttendees));
            }
            if (updatedAttendees == null)
            {
                throw new ArgumentNullException(nameof(updatedAttendees));
            }
            if (removedAttendees == null)
            {
                throw new ArgumentNullException(nameof(removedAttendees));
            }
            this.Root = root;
            this.New = new List<CalendarEventCrystallizedState>(newAttendees);
            this.Updated = new List<CalendarEventCrystallizedState>(updatedAttendees);
            this.Removed = new List<CalendarEventCrystallizedState>(removedAttendees);
            // Always empty here; only the copying constructor fills it.
            this.RemovedOccurrences = new List<long>();
        }

        public IReadOnlyList<CalendarEventCrystallizedState> New { get; }
        public IReadOnlyList<CalendarEventCrystallizedState> Updated { get; }
        public IReadOnlyList<CalendarEventCrystallizedState> Removed { get; }
        public IReadOnlyList<long> RemovedOccurrences { get; }

        /// <summary>
        /// Looks only at the three event lists, so the root and RemovedOccurrences do not count.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return
                    New.Any() ||
                    Updated.Any() ||
                    Removed.Any();
            }
        }

        public CalendarEventCrystallizedState Root { get; }
        public bool HasRoot { get { return Root != null; } }
    }
}
