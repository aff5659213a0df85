/*
 * Read-only flags telling which special folder something is: inbox, junk, drafts, trash, archive
 * or sent.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IFolderIdentification
    {
        bool IsInbox { get; }

        bool IsJunk { get; }

        bool IsDrafts { get; }

        bool IsTrash { get; }

        bool IsArchive { get; }

        bool IsSent { get; }
    }
}
