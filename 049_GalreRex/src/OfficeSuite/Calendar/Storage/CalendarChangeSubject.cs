/*
 * Turns SQLite row-update notifications into typed change events that carry the changed row id.
 * Updates to the CalendarEvent and CalendarAttendee tables raise their own events, and updates to
 * any other table go to the inherited handler.
 */
using System;
using System.Data.SQLite;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Calendar.Storage
{
    public class CalendarChangeSubject : OrganizerChangeSubject, ICalendarDbChangeObservable
    {
        public CalendarChangeSubject(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Backing delegate that is changed only under syncRoot through the accessors below.
        /// </summary>
        private event EventHandler<long> calendarEventChanged;

        public event EventHandler<long> CalendarEventChanged
        {
            add { lock (syncRoot) { calendarEventChanged += value; } }
            remove { lock (syncRoot) { calendarEventChanged -= value; } }
        }

        private event EventHandler<long> calendarAttendeeChanged;

        public event EventHandler<long> CalendarAttendeeChanged
        {
            add { lock (syncRoot) { calendarAttendeeChanged += value; } }
            remove { lock (syncRoot) { calendarAttendeeChanged -= value; } }
        }

        protected override void Connection_Update(object sender, UpdateEventArgs e)
        {
            // Table names are matched with exact, case-sensitive string equality.
            if (e.Table == "CalendarEvent")
            {
                ThreadSafeInvoke(calendarEventChanged, e.RowId);
                // Returning early keeps the base handler from also handling a calendar row.
                return;
            }
            if (e.Table == "CalendarAttendee")
            {
                ThreadSafeInvoke(calendarAttendeeChanged, e.RowId);
                return;
            }
            // Tables not handled here fall through to the organizer-level handling.
            base.Connection_Update(sender, e);
        }
    }
}
