/*
 * Static, read-only extension predicates that classify a Folder by testing bits in its
 * FolderAttributes and FolderFlags or by reading ParentFolderId, Local and IsNamespace. Attribute
 * bits such as Inbox, Sent, Trash and Junk mark the folder's special role, while FolderFlags carry
 * states such as pending create or delete, hidden, temp, outbox and staging. None of the methods
 * change the folder, so they can be called in any order and combined freely.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Storage.Entities;

public static class FolderExntensions
{
    public static bool IsPlaceholder(this Folder folder)
    {
        // A folder counts as a placeholder if either the NonExistent or the NoSelect attribute is
        // set; each HasFlag call needs all bits of its argument.
        return folder.FolderAttributes.HasFlag(MailFolderAttributes.NonExistent) || 
               folder.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect);
    }

    public static bool IsSubFolderOf(this Folder folder, ulong parentId)
    {
        return folder.ParentFolderId == parentId;
    }

    public static bool IsArchiveFolder(this Folder folder)
    {
        return folder.FolderAttributes.HasFlag(MailFolderAttributes.Archive);
    }

    public static bool IsInbox(this Folder folder)
    {
        // Masking and comparing with zero is true if any bit of Inbox is present, while HasFlag
        // needs every bit; for a single-bit value the two agree.
        return (folder.FolderAttributes & MailFolderAttributes.Inbox) > 0;
    }

    public static bool IsJunkFolder(this Folder folder)
    {
        return (folder.FolderAttributes & MailFolderAttributes.Junk) > 0;
    }

    public static bool IsAccountRoot(this Folder folder)
    {
        // A null parent id means nothing sits above this folder, so it is the top of the account's
        // folder tree.
        return folder.ParentFolderId == null;
    }

    public static bool FolderForDelete(this Folder folder)
    {
        // The pending-delete bit only counts for non-local folders: a local folder with
        // FolderForDelete set returns false, and FolderForCreate below follows the same rule.
        return (folder.FolderFlags & FolderFlags.FolderForDelete) > 0 && !folder.Local;
    }

    public static bool FolderForCreate(this Folder folder)
    {
        return (folder.FolderFlags & FolderFlags.FolderForCreate) > 0 && !folder.Local;
    }

    public static bool IsNamespace(this Folder folder)
    {
        // Returns the folder's own IsNamespace property, so callers can use the same method-call
        // style as the other predicates.
        return folder.IsNamespace;
    }

    public static bool IsLocalFolder(this Folder folder)
    {
        return folder.Local;
    }

    public static bool IsHiddenFolder(this Folder folder)
    {
        return folder.FolderFlags.HasFlag(FolderFlags.Hidden);
    }

    public static bool IsTempFolder(this Folder folder)
    { 
        return folder.FolderFlags.HasFlag(FolderFlags.Temp);
    }

    public static bool IsOutbox(this Folder folder)
    {
        return folder.FolderFlags.HasFlag(FolderFlags.Outbox);
    }
    public static bool IsSent(this Folder folder)
    {
        return folder.FolderAttributes.HasFlag(MailFolderAttributes.Sent);
    }

    public static bool IsDrafts(this Folder folder)
    {
        return folder.FolderAttributes.HasFlag(MailFolderAttributes.Drafts);
    }

    public static bool IsTrash(this Folder folder)
    {
        return folder.FolderAttributes.HasFlag(MailFolderAttributes.Trash);
    }

    public static bool IsCompositionFolder(this Folder folder)
    {
        return folder.FolderFlags.HasFlag(FolderFlags.Composition);
    }

    public static bool IsNewMessagesStagingFolder(this Folder folder)
    {
        return folder.FolderFlags.HasFlag(FolderFlags.NewMessagesStaging);
    }
}
