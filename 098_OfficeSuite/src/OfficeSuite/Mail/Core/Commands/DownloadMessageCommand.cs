using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Saves a whole message, as the server holds it, to a file.
    /// </summary>
    public class DownloadMessageCommand : ICommand
    {
        public DownloadMessageCommand(long messageId, string filePath)
        {
            MessageId = messageId;
            FilePath = filePath;
        }

        public long MessageId { get; }

        public string FilePath { get; }
    }
}
