/*
 * Names one synchronized event by its component id and folder id.
 */
using System;

namespace OfficeSuite.Calendar.Core.Messages;

public class CalendarEventSynchronizedAction : EventArgs
{
    public string ComponentId { get; set; }

    public ulong FolderId { get; set; }
}
