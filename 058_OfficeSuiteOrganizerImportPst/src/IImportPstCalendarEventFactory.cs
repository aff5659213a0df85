/*
 * Turns one PST appointment read through XstReader into a calendar storage CalendarEvent entity.
 */
using OfficeSuite.Calendar.Storage.Entities;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IImportPstCalendarEventFactory
    {
        CalendarEvent Create(PstAppointment pstAppointment);
    }
}
