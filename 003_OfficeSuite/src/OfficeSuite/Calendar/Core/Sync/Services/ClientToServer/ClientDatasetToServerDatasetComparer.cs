/*
 * Decides whether a local event dataset may overwrite its server copy by comparing last-modified
 * stamps for each recurrence instance. Each local event is matched to a server event with the same
 * recurrence id. Any server instance stamped later than its local counterpart makes the whole
 * dataset count as not newer, while unmatched or unstamped server instances never do.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using Framework;
    using Ical.Net;
    using Storage.Data;
    using System;
    using System.Linq;

    internal class ClientDatasetToServerDatasetComparer : IClientDatasetToServerDatasetComparer
    {
        private readonly ILogger logger;

        public ClientDatasetToServerDatasetComparer(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Both arguments are required. An empty local dataset returns true, since the flag starts
        /// true and nothing clears it.
        /// </summary>
        public bool IsLocalDatasetNewerThanServerDataset(EventDataset localDataset, Calendar serverDataset)
        {
            if (localDataset == null)
            {
                throw new ArgumentNullException(nameof(localDataset));
            }

            if (serverDataset == null)
            {
                throw new ArgumentNullException(nameof(serverDataset));
            }

            var isNewerOnClient = true;

            // The loop does not stop once the result turns false, so every instance is still
            // compared and logged.
            foreach (var localEvent in localDataset)
            {
                // Only the first server event with an equal recurrence id is used, and any later
                // duplicate is ignored.
                var serverEvent = serverDataset.Events
                    .Where(e => e.GetRecurrenceId() == localEvent.RecurrenceId)
                    .FirstOrDefault();

                this.logger.Log(LogType.Trace, $"Comparsing event UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} with server event");

                if (serverEvent != null)
                {
                    if (serverEvent.LastModified == null)
                    {
                        this.logger.Log(LogType.Trace, $"Dataset UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} does not have LASTMODIFIED on the server. Local: {localEvent.ComponentLastModified}.");
                    }
                    else if (localEvent.ComponentLastModified < serverEvent.LastModified.Ticks)
                    {
                        // Local stamps are compared with server ticks, and a tie leaves the client
                        // newer. For example, local 100 against server 200 gives false, while 200
                        // against 200 does not.
                        this.logger.Log(LogType.Trace, $"Dataset UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId} has higher LASTMODIFIED on the server. Local: {localEvent.ComponentLastModified}. Server: {serverEvent.LastModified.Ticks}");
                        isNewerOnClient = false;
                    }
                }
                else
                {
                    this.logger.Log(LogType.Trace, $"Server doesn't have event UID {localDataset.ComponentIdentifier} and RecurrenceID {localEvent.RecurrenceId}");
                }
            }

            return isNewerOnClient;
        }
    }
}
