/*
 * Decides whether a locally stored event dataset is newer than the server's iCalendar data.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using Ical.Net;
    using OfficeSuite.Calendar.Storage.Data;

    public interface IClientDatasetToServerDatasetComparer
    {
        bool IsLocalDatasetNewerThanServerDataset(EventDataset localDataset, Calendar serverDataset);
    }
}
