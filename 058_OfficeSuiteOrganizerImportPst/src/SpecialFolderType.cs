/*
 * Names the well-known mailbox folders, such as inbox, sent items and the default calendar,
 * contacts and tasks.
 */
namespace OfficeSuite.Organizer.Import.Pst
{
    internal enum SpecialFolderType
    {
        Inbox,
        Outbox,
        Sent,
        Trash,
        Drafts,
        DefaultCalendar,
        DefaultContacts,
        DefaultTasks,
    }
}
