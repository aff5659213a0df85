/*
 * Immutable plan of changes to an event dataset: events to add, update, delete and keep, plus the
 * root update state, from which it derives the overridden RecurrenceIds and whether anything
 * changes.
 */
using OfficeSuite.Calendar.Storage.Entities;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class DatasetUpdateState
    {
        public DatasetUpdateState(
            IEnumerable<CalendarEvent> eventsToAdd,
            IEnumerable<CalendarEvent> eventsToUpdate,
            IEnumerable<CalendarEvent> eventsToDelete,
            IEnumerable<CalendarEvent> eventsToKeep,
            DatasetRootUpdateState rootState)
        {
            this.EventsToAdd = new List<CalendarEvent>(eventsToAdd);
            this.EventsToUpdate = new List<CalendarEvent>(eventsToUpdate);
            this.EventsToDelete = new List<CalendarEvent>(eventsToDelete);
            this.EventsToKeep = new List<CalendarEvent>(eventsToKeep);
            this.RootState = rootState;

            // Union drops duplicate ids and Except removes deleted ids even when listed elsewhere.
            // Example: add {5}, update {7}, keep {5, 9}, delete {9} gives {5, 7}.
            OverridenRecurrenceIds = EventsToAdd.Select(e => e.RecurrenceId)
                .Union(EventsToUpdate.Select(e => e.RecurrenceId))
                .Union(EventsToKeep.Select(e => e.RecurrenceId))
                .Except(eventsToDelete.Select(e => e.RecurrenceId))
                .ToList();
        }

        public IReadOnlyList<CalendarEvent> EventsToAdd { get; }

        public IReadOnlyList<CalendarEvent> EventsToUpdate { get; }

        public IReadOnlyList<CalendarEvent> EventsToDelete { get; }

        public IReadOnlyList<CalendarEvent> EventsToKeep { get; }

        public DatasetRootUpdateState RootState { get; }

        public IReadOnlyList<long> OverridenRecurrenceIds { get; }

        /// <summary>
        /// Kept events do not count as changes; any root state other than None does.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return
                    RootState != DatasetRootUpdateState.None ||
                    EventsToAdd.Any() ||
                    EventsToUpdate.Any() ||
                    EventsToDelete.Any();
            }
        }
    }

}
