using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// Derives display flags for a mail folder from its storage attributes, so views need not test
/// attributes themselves.
/// </summary>
public static class FolderExtensions
{
    public static FolderOptions GetOptions(this Folder folder)
    {
        FolderOptions options = FolderOptions.None;

        // A null folder yields None, so neither ShowRecipients nor ShowSenders is set.
        if (folder == null)
            return options;

        // Each attribute is tested on its own, so a folder carrying several attributes gets every
        // matching flag.
        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Archive))
            options |= FolderOptions.Archive;

        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Trash))
            options |= FolderOptions.Trash;

        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Junk))
            options |= FolderOptions.Junk;

        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Drafts))
            options |= FolderOptions.Drafts;

        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Inbox))
            options |= FolderOptions.Inbox;

        if (folder.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Sent))
            options |= FolderOptions.Sent;

        if (folder.IsOutbox())
            options |= FolderOptions.Outbox;

        if (folder.Local)
            options |= FolderOptions.Local;

        // Exactly one of the two address flags is always set for a non-null folder: ShowRecipients for sent,
        // drafts and outbox, ShowSenders otherwise.
        if (folder.IsSent() || folder.IsDrafts() || folder.IsOutbox())
            options |= FolderOptions.ShowRecipients;
        else
            options |= FolderOptions.ShowSenders;

        return options;
    }
}
