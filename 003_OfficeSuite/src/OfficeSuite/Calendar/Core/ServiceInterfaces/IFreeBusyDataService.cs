/*
 * Declares an asynchronous, cancellable query for free/busy entries of an organizer and an array
 * of attendee addresses over a UTC start–end range.
 */
using OfficeSuite.Calendar.Core.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IFreeBusyDataService
    {
        Task<IEnumerable<FreeBusy>> GetFreeBusy(
            string organizer,
            string[] attendees,
            DateTime startUtc,
            DateTime endUtc,
            CancellationToken token);
    }
}
