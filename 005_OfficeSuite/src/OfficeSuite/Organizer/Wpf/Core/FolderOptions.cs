/*
 * Bit flags for folder kinds and display options. Inbox starts at 2, so the value 1 is not
 * assigned to any member.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Core;

[Flags]
public enum FolderOptions
{
    None = 0,
    Inbox = 1 << 1,
    Outbox = 1 << 2,
    Archive = 1 << 3,
    Junk = 1 << 4,
    Sent = 1 << 5,
    Trash = 1 << 6,
    Drafts = 1 << 7,
    Local = 1 << 8,
    ShowSenders = 1 << 9,
    ShowRecipients = 1 << 10
}
