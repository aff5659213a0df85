/*
 * Adds two calendar-specific change notifications to the general database change observable; each
 * carries a long argument.
 */
using System;
using OfficeSuite.Organizer.Storage.Interfaces;
namespace OfficeSuite.Calendar.Storage
{
    public interface ICalendarDbChangeObservable : IDbChangeObservable
    {
        event EventHandler<long> CalendarEventChanged;
        event EventHandler<long> CalendarAttendeeChanged;
    }
}
