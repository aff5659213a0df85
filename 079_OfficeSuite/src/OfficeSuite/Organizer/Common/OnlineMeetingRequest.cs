/*
 * Mutable description of a meeting to create online, with start and end times, subject, location,
 * organizer and participants.
 */
using System;

namespace OfficeSuite.Organizer.Common
{
    public class OnlineMeetingRequest
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string[] Participants { get; set; }
    }
}
