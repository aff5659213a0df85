/*
 * Answers every free/busy query with an already completed task that holds an empty sequence; the
 * organizer, attendees, time range and token are never read.
 */
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Services
{
    internal class LocalFreeBusyDataService : IFreeBusyDataService
    {
        public Task<IEnumerable<FreeBusy>> GetFreeBusy(string organizer, string[] attendees, DateTime startUtc, DateTime endUtc, CancellationToken token)
        {
            return Task.FromResult(Enumerable.Empty<FreeBusy>());
        }
    }
}
