/*
 * Declares an internal CalDAV download of CalendarEventData items for an event dataset, taking a
 * caller-supplied maximum number of attempts and a cancellation token.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal
{
    internal interface ICalDavEventDataDownloader
    {
        Task<IEnumerable<CalendarEventData>> Download(
            EventDataset dataset,
            int maxAttempts,
            CancellationToken cancellationToken);
    }
}
