using OfficeSuite.Organizer.Core.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Provides means for downloading mail message content.
    /// </summary>
    public interface IMailMessagePartDownloader
    {
        /// <summary>
        /// Downloads the content of the mail message part with the provided message part id.
        /// </summary>
        /// <param name="messagePartId">The id of the mail message part whose content to download.</param>
        /// <param name="executionPriority">The execution priotity of the download request.</param>
        /// <returns>A task that completes when the mail message content has been downloaded.</returns>
        Task DownloadMessagePartContentAsync(ulong messagePartId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    }
}
