/*
 * Decides whether a dataset edited from the Inbox counts as handled during client-to-server sync.
 * It acts only when at least one local event carries the Inbox-change flag, and then it checks the
 * server copy. A missing server copy, or one the comparer does not rate older than the local data,
 * marks the dataset handled.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using Framework;
    using Ical.Net;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Organizer.Common.Enums;
    using System;
    using System.Linq;

    internal class OldInboxEventUpdatesHandler : IOldInboxEventUpdatesHandler
    {
        private readonly ILogger logger;
        private readonly IClientDatasetToServerDatasetComparer clientDatasetToServerDatasetComparer;

        public OldInboxEventUpdatesHandler(ILogger logger, IClientDatasetToServerDatasetComparer clientDatasetToServerDatasetComparer)
        {
            this.logger = logger;
            this.clientDatasetToServerDatasetComparer = clientDatasetToServerDatasetComparer;
        }

        /// <summary>
        /// serverDataset may be null here, unlike in the comparer, which throws on null. The null
        /// branch below must therefore run before that call.
        /// </summary>
        public bool IsHandled(EventDataset localDataset, Calendar serverDataset)
        {
            if (localDataset == null)
            {
                throw new ArgumentNullException(nameof(localDataset));
            }

            bool isHandled = false;

            // If no event is flagged, the result stays false and the server copy is never
            // examined.
            if (localDataset.Any(e => e.SyncFlag.HasFlag(SyncFlag.EventChangedFromInbox)))
            {
                this.logger.Log(LogType.Debug, $"Dataset UID {localDataset.ComponentIdentifier} has changed from Inbox.");

                if (serverDataset == null)
                {
                    this.logger.Log(LogType.Trace, $"Dataset UID {localDataset.ComponentIdentifier} was not found on the server.");
                    isHandled = true;
                }
                else
                {
                    isHandled = !this.clientDatasetToServerDatasetComparer.IsLocalDatasetNewerThanServerDataset(localDataset, serverDataset);
                }

                if (isHandled)
                {
                    this.logger.Log(LogType.Debug, $"Dataset UID {localDataset.ComponentIdentifier} has synchronizable Inbox changes.");
                }
            }

            return isHandled;
        }
    }
}
