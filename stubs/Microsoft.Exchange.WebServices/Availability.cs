// Stand-in for the Exchange Web Services client: the attendees' availability that the suite's free/busy provider asks for.
// No server is reached: the request fails as an unreachable server does.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>An attendee whose availability is asked, by address.</summary>
    public class AttendeeInfo
    {
        public AttendeeInfo(string smtpAddress)
        {
            SmtpAddress = smtpAddress;
        }

        public string SmtpAddress { get; }
    }

    /// <summary>The time span that availability is asked for.</summary>
    public class TimeWindow
    {
        public TimeWindow(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
    }

    /// <summary>One busy span of an attendee's calendar.</summary>
    public class CalendarEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public LegacyFreeBusyStatus FreeBusyStatus { get; set; }
    }

    /// <summary>The answer for one attendee, in the order the attendees were asked.</summary>
    public class AttendeeAvailability
    {
        public ServiceResult Result { get; set; }
        public IList<CalendarEvent> CalendarEvents { get; } = new List<CalendarEvent>();
    }

    public class GetUserAvailabilityResults
    {
        public IList<AttendeeAvailability> AttendeesAvailability { get; } = new List<AttendeeAvailability>();
    }

    public partial class ExchangeService
    {
        public GetUserAvailabilityResults GetUserAvailability(IEnumerable<AttendeeInfo> attendees, TimeWindow timeWindow, AvailabilityData requestedData, CancellationToken token)
        {
            throw Unreachable();
        }
    }
}
