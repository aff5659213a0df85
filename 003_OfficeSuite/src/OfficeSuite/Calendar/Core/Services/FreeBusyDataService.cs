/*
 * Answers free/busy queries by handing them straight to the injected calendar commands executor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services
{
    internal class FreeBusyDataService : IFreeBusyDataService
    {
        private readonly ICalendarCommandsExecutor calendarCommandsExecutor;

        public FreeBusyDataService(ICalendarCommandsExecutor calendarCommandsExecutor)
        {
            this.calendarCommandsExecutor = calendarCommandsExecutor;
        }

        /// <summary>
        /// The organizer, attendees, UTC range and token are passed on unchanged, and the
        /// executor's task is returned directly, so results, faults and cancellation all come from
        /// it.
        /// </summary>
        public Task<IEnumerable<FreeBusy>> GetFreeBusy( string organizer, string[] attendees, DateTime startUtc, DateTime endUtc, CancellationToken token)
        {
            return this.calendarCommandsExecutor.FetchFreeBusy(organizer, attendees, startUtc, endUtc, token);
        }
    }
}
