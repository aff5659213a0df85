/*
 * One interval of a free/busy report. The Ical.Net constructor converts both ends to UTC and casts
 * the library status to FreeBusyStatus by numeric value; the other constructor stores its
 * arguments unchanged.
 */
using System;

namespace OfficeSuite.Calendar.Core.Data
{
    public class FreeBusyEntry
    {
        public FreeBusyEntry(Ical.Net.DataTypes.FreeBusyEntry freeBusyEntry)
        {
            StartDateTimeUtc = freeBusyEntry.StartTime.AsUtc;
            EndDateTimeUtc = freeBusyEntry.EndTime.AsUtc;
            Status = (FreeBusyStatus)freeBusyEntry.Status;
        }

        public FreeBusyEntry(DateTime start, DateTime end, FreeBusyStatus status)
        {
            StartDateTimeUtc = start;
            EndDateTimeUtc = end;
            Status = status;
        }

        public DateTime StartDateTimeUtc { get; }
        public DateTime EndDateTimeUtc { get; }
        public FreeBusyStatus Status { get; }
    }
}
