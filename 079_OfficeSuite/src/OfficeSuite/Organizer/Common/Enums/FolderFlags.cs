using System;

namespace OfficeSuite.Organizer.Common.Enums
{
    /// <summary>
    /// Temp = 4 + 8 = 12, Composition = 68 and NewMessagesStaging = 132. All three include the
    /// Hidden bit, so clearing any of them also clears Hidden.
    /// </summary>
    [Flags]
    public enum FolderFlags
    {
        None = 0,
        New = (1 << 0),
        Deleted = (1 << 1),
        Hidden = (1 << 2),
        Temp = Hidden + (1 << 3),
        Outbox = (1 << 4),
        Modified = (1 << 5),
        Composition = Hidden + (1 << 6),
        NewMessagesStaging = Hidden + (1 << 7),
        Recyclebin = (1 << 8),
        FolderForCreate = (1 << 9),
        FolderForDelete = (1 << 10),
        SyncFailed = (1 << 11),
        LocalOnly = (1 << 12),
        Public = (1 << 13),
        CanRename = (1 << 14),
        Subscription = (1 << 15),
        ExchangeCalendar = (1 << 16),
        ReadOnly = (1 << 17),
        System = (1 << 18),
        DefaultContacts = (1 << 19),
        // The CalDAV folder tree's: a calendar without events, the schedule inbox, and
        // folders of a mail account or IMAP store, to which no calendar request is sent
        Tasks = (1 << 20),
        Inbox = (1 << 21),
        MailAccount = (1 << 22),
        ImapFolder = (1 << 23),
        // A folder that may be deleted locally, which the Exchange folder tree clears on the server's folders
        AllowDelete = (1 << 24)
    }
}
