/*
 * Reads a calendar file from a stream into an account, or writes an account's calendar out to a
 * stream.
 */
using System.IO;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarFileOpener
    {
        void OpenCalendarFile(Account account, Stream fileStream);
        void SaveCalendarFile(Account account, Stream fileStream);
    }
}
