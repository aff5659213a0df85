/*
 * Builds a calendar object by reading its text from a stream reader.
 */
using System.IO;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface ICalendarFactory
    {
        ICalendar Load(StreamReader reader);
    }
}
