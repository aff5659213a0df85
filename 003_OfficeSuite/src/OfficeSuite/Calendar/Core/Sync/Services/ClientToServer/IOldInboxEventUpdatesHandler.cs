/*
 * Checks a local dataset against server calendar data and reports whether it was handled.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using Ical.Net;
    using OfficeSuite.Calendar.Storage.Data;

    public interface IOldInboxEventUpdatesHandler
    {
        bool IsHandled(EventDataset localDataset, Calendar serverDataset);
    }
}
