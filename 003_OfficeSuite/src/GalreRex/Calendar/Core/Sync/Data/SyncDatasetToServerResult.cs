/*
 * Holds the outcome of sending a calendar dataset to a server: an operation state plus a resource
 * address and version for each event key.
 */
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class CalendarEventResourceMetadata
    {
        public string ResourceAddress { get; set; }
        public string ResourceVersion { get; set; }
    }

    public class SyncDatasetToServerResult
    {
        public OfficeSuite.Organizer.Core.Sync.Enums.SyncOperationState OperationResult { get; set; }
        /// <summary>
        /// Starts empty rather than null, so entries can be added at once; the setter can still
        /// replace it with null.
        /// </summary>
        public Dictionary<long, CalendarEventResourceMetadata> EventMetadatas { get; set; } = new Dictionary<long, CalendarEventResourceMetadata>();
    }
}
