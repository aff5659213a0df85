/*
 * Base meeting event data: component identifier, folder id and account, all settable.
 */
using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core.Messages;

public class MeetingAction : EventArgs
{
    public string? ComponentIdentifier { get; set; }

    public ulong FolderId { get; set; }

    public Account? Account { get; set; }
}
