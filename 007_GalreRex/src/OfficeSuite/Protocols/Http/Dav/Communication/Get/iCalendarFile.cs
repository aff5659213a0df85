/*
 * Data holder carrying the text content of a downloaded iCalendar file.
 */
using System.Net.Http;
using OfficeSuite.Protocols.Http;


namespace OfficeSuite.Protocols.Http.Dav.Communication.Get
{
    public class iCalendarFile
    {
        public string Content { get; set; }
    }
}
