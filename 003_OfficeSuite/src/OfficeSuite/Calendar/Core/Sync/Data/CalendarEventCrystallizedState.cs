/*
 * Immutable snapshot of one calendar event for synchronization: the event, a changes flag, and
 * attendees split into new, updated and removed lists, plus the organizer's address and display
 * name read from the event when the snapshot is created.
 */
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Entities;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class CalendarEventCrystallizedState : ISynchronizationCrystallizedState<CalendarAttendee>
    {
        internal CalendarEventCrystallizedState(
            CalendarEvent calendarEvent,
            bool hasChanges,
            IEnumerable<CalendarAttendee> newAttendees,
            IEnumerable<CalendarAttendee> updatedAttendees,
            IEnumerable<CalendarAttendee> removedAttendees)
        {
            HasChanges = hasChanges;
            Event = calendarEvent;
            // The lists are copied, so attendees added to a builder afterwards do not change this
            // snapshot.
            New = new List<CalendarAttendee>(newAttendees);
            Updated = new List<CalendarAttendee>(updatedAttendees);
            Removed = new List<CalendarAttendee>(removedAttendees);

            // The event must be non-null because it is dereferenced here.
            OrganizerAddress = calendarEvent.GetOrganizerEmail();
            OrganizerDisplayName = calendarEvent.OrganizerDisplayName;
        }

        public IReadOnlyList<CalendarAttendee> New { get; }
        public IReadOnlyList<CalendarAttendee> Updated { get; }
        public IReadOnlyList<CalendarAttendee> Removed { get; }

        /// <summary>
        /// Recomputed on every read; Union drops duplicates by CalendarAttendee equality, so an
        /// attendee in both lists appears once.
        /// </summary>
        public IEnumerable<CalendarAttendee> Invitees { get { return New.Union(Updated); } }

        public bool HasChanges { get; }

        public string OrganizerAddress { get; }
        public string OrganizerDisplayName { get; }
        public CalendarEvent Event { get; }
    }
}
