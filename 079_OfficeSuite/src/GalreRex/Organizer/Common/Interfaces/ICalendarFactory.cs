/*
 * Produces an ICalendar by reading calendar content from the supplied StreamReader.
 */
using System.IO;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ICalendarFactory
    {
        ICalendar Load(StreamReader reader);
    }
}
