/*
 * Carries the event dataset to download and a maximum attempt count for a CalDAV download that
 * yields calendar event data; both values are set once in the constructor.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Commands
{
    internal class CalDavDownloadEventDataCommand : ICommand<IEnumerable<CalendarEventData>>
    {
        public CalDavDownloadEventDataCommand(EventDataset dataset, int maxAttempts)
        {
            Dataset = dataset;
            MaxAttempts = maxAttempts;
        }

        public EventDataset Dataset { get; }

        public int MaxAttempts { get; }
    }
}
