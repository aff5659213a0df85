/*
 * Plain settable pair of start and end times for one occurrence.
 */
using System;

namespace OfficeSuite.Calendar.Core.Data
{
    public class EventOccurrence
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
