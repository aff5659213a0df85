using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Fetches the content of one message part of a folder from the server.
    /// </summary>
    public class DownloadMessagePartContentCommand : IFolderCommand
    {
        public DownloadMessagePartContentCommand(ulong folderId, ulong messagePartId)
        {
            FolderId = folderId;
            MessagePartId = messagePartId;
        }

        public ulong FolderId { get; }

        public ulong MessagePartId { get; }
    }
}
