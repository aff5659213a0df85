/*
 * Collects attendee changes for one event and then produces a CalendarEventCrystallizedState.
 * Callers add attendees to the new, updated or removed lists in any order and may call
 * SetHasChanges; Build hands the lists to the state, which copies them, so the builder can keep
 * being used without altering states already built.
 */
using OfficeSuite.Calendar.Storage.Entities;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    class CalendarEventCrystallizedStateBuilder
    {
        private readonly List<CalendarAttendee> newAttendees = new List<CalendarAttendee>();
        private readonly List<CalendarAttendee> updatedAttendees = new List<CalendarAttendee>();
        private readonly List<CalendarAttendee> removedAttendees = new List<CalendarAttendee>();
        private readonly CalendarEvent calendarEvent;
        /// <summary>
        /// Starts false and can only become true through SetHasChanges; adding attendees alone does
        /// not set it.
        /// </summary>
        private bool hasChanges;

        public CalendarEventCrystallizedStateBuilder(CalendarEvent calendarEvent)
        {
            this.calendarEvent = calendarEvent;
        }

        public void AddNew(CalendarAttendee data)
        {
            newAttendees.Add(data);
        }

        public void AddUpdated(CalendarAttendee data)
        {
            updatedAttendees.Add(data);
        }

        public void AddRemoved(CalendarAttendee data)
        {
            removedAttendees.Add(data);
        }

        public void SetHasChanges()
        {
            hasChanges = true;
        }

        public CalendarEventCrystallizedState Build()
        {
            return new CalendarEventCrystallizedState(calendarEvent, hasChanges, newAttendees, updatedAttendees, removedAttendees);
        }
    }
}
