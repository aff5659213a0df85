/*
 * Dataset change message that adds the set of updated property names and the dataset before the
 * change.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Messages;

public class CalendarEventDatasetUpdatedAction : CalendarEventDatasetAction
{
    public HashSet<string> UpdatedProperties { get; set; }

    public EventDataset OriginalDataset { get; set; }

}
