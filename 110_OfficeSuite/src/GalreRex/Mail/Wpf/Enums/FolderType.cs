/*
 * Mail folder kinds; Inbox is zero, so it is the enum default.
 */
namespace GalreRex.Mail.Wpf.Enums
{
    public enum FolderType
    {
        Inbox = 0,
        Sent,
        Trash,
        Drafts,
        Junk,
        Archive,
        Normal
    }
}
