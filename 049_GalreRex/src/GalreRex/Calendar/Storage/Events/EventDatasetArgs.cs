/*
 * Event payload for a dataset change: the kind of change, the new and previous datasets, and the
 * names of the properties that were updated.
 */
using OfficeSuite.Organizer.Storage.Enums;
using System;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Storage.Events
{
    public class EventDatasetArgs : EventArgs
    {
        public DatasetArgsType Type { get; set; }
        public EventDataset Dataset { get; set; }
        public EventDataset OriginalDataset { get; set; }
        public HashSet<string> UpdatedProperties { get; set; }
    }
}
