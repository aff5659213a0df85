/*
 * Tells which special mail folder an object is: inbox, junk, drafts, trash, archive or sent.
 */
namespace OfficeSuite.Organizer.Common.Interfaces; 

public interface IFolderIdentification
{
    bool IsInbox { get; }
    bool IsJunk { get; }
    bool IsDrafts { get; }
    bool IsTrash { get; }
    bool IsArchive { get; }
    bool IsSent { get; }
}
