/*
 * Carries an event dataset and its Account; ComponentIdentifier and FolderId read through to
 * Dataset, so both need Dataset set.
 */
using System;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages;

public class CalendarEventDatasetAction : EventArgs
{
    public EventDataset Dataset { get; set; }

    public string ComponentIdentifier => Dataset.ComponentIdentifier;

    public ulong FolderId => Dataset.FolderId;

    public Account Account { get; set; }
}
