/*
 * Declares a cancellable async fetch of free/busy entries for an organizer and attendees between
 * two UTC instants.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Data;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions
{
    public interface IFreeBusyDataProvider
    {
        Task<IEnumerable<FreeBusy>> Fetch(DateTime startUtc, DateTime endUtc, string organizer, string[] attendees, CancellationToken cancellationToken);
    }
}
