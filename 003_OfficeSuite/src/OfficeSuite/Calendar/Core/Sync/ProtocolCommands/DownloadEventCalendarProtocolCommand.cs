/*
 * Carries the event dataset for a download request; the ICommand type argument declares an
 * Ical.Net Calendar as the result this command is paired with.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Calendar.Core.Sync.ProtocolCommands
{
    internal class DownloadEventCalendarProtocolCommand : ICommand<Ical.Net.Calendar>
    {
        public DownloadEventCalendarProtocolCommand(EventDataset dataset)
        {
            this.Dataset = dataset;
        }

        public EventDataset Dataset { get; }
    }
}
