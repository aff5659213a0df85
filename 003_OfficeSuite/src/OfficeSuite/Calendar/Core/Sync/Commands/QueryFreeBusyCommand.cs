/*
 * Immutable command carrying a free/busy query: a UTC start and end, an organizer and the attendee
 * list, whose declared result is a sequence of FreeBusy entries.
 */
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Organizer.Core.Sync.Commands;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Commands
{
    public class QueryFreeBusyCommand : ICommand<IEnumerable<FreeBusy>>
    {
        /// <summary>
        /// No checks are made, so null strings, a null array or an end before the start are stored
        /// as given.
        /// </summary>
        public QueryFreeBusyCommand(DateTime startUtc, DateTime endUtc, String organizer, String[] attendees)
        {
            Organizer = organizer;
            Attendees = attendees;
            StartUtc = startUtc;
            EndUtc = endUtc;
        }

        public DateTime StartUtc { get; }
        public DateTime EndUtc { get; }
        public String Organizer { get; }
        public String[] Attendees { get; }
    }
}
