/*
 * Collects event states for one dataset and produces a DatasetCrystallizedState. States go to the
 * new, updated or removed lists in any order; SetRoot replaces any earlier root, and never calling
 * it leaves HasRoot false. The built state copies the lists and starts with no removed
 * occurrences.
 */
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    class DatasetCrystallizedStateBuilder
    {
        private readonly List<CalendarEventCrystallizedState> newEvents = new List<CalendarEventCrystallizedState>();
        private readonly List<CalendarEventCrystallizedState> updatedEvents = new List<CalendarEventCrystallizedState>();
        /// <summary>
        /// Holds the removed event states passed as the removed list.
        /// </summary>
        private readonly List<CalendarEventCrystallizedState> removedAttendees = new List<CalendarEventCrystallizedState>();
        private CalendarEventCrystallizedState root;

        public void AddNew(CalendarEventCrystallizedState data)
        {
            newEvents.Add(data);
        }

        public void AddUpdated(CalendarEventCrystallizedState data)
        {
            updatedEvents.Add(data);
        }

        public void AddRemoved(CalendarEventCrystallizedState data)
        {
            removedAttendees.Add(data);
        }

        public void SetRoot(CalendarEventCrystallizedState data)
        {
            root = data;
        }

        public DatasetCrystallizedState Build()
        {
            return new DatasetCrystallizedState(
                root,
                newEvents,
                updatedEvents,
                removedAttendees);
        }


    }
}
