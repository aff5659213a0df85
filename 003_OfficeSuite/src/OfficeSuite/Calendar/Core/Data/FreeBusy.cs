/*
 * Holds a free/busy report as plain values, either converted from an Ical.Net FreeBusy component
 * or supplied directly. The converting constructor turns start and end into UTC and reduces the
 * organizer and each attendee to an email address. It also wraps each entry in a FreeBusyEntry.
 * The other constructor stores its arguments as given.
 */
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Data
{
    public class FreeBusy
    {
        public FreeBusy(Ical.Net.CalendarComponents.FreeBusy freeBusy)
        {
            StartDateTimeUtc = freeBusy.Start.AsUtc;
            EndDateTimeUtc = freeBusy.End.AsUtc;
            Organizer = freeBusy.Organizer.GetEmailAddress();
            Attendees = freeBusy.Attendees.Select(a => a.GetEmailAddress()).ToList();
            Entries = freeBusy.Entries.Select(e => new FreeBusyEntry(e)).ToList();
        }

        public FreeBusy(DateTime startUtc, DateTime endUtc, string organizer, IReadOnlyList<string> attendees, IReadOnlyList<FreeBusyEntry> entries)
        {
            StartDateTimeUtc = startUtc;
            EndDateTimeUtc = endUtc;
            Organizer = organizer;
            Attendees = attendees;
            Entries = entries;
        }

        public DateTime StartDateTimeUtc { get; }
        public DateTime EndDateTimeUtc { get; }
        public string Organizer { get; }
        public IReadOnlyList<string> Attendees { get; }
        public IReadOnlyList<FreeBusyEntry> Entries { get; }
    }
}
