/*
 * Carries a free/busy request string as an immutable command whose declared result, through its
 * ICommand type argument, is a sequence of Ical.Net FreeBusy components.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;
using System.Collections.Generic;
using Ical.Net.CalendarComponents;

namespace OfficeSuite.Calendar.Core.Sync.ProtocolCommands
{
    internal class QueryFreeBusyProtocolCommand : ICommand<IEnumerable<FreeBusy>>
    {
        public QueryFreeBusyProtocolCommand(string freeBusyRequest)
        {
            this.FreeBusyRequest = freeBusyRequest;
        }

        public string FreeBusyRequest { get; }
    }
}
