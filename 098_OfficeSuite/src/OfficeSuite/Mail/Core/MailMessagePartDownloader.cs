/*
 * Fetches a message part's content from the remote service when it is not already stored locally.
 * It does nothing for id zero or when the data service reports that content exists. Otherwise it
 * looks up the folder that owns the part and asks the remote service to download the part in that
 * folder at the given priority.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Exceptions;

namespace OfficeSuite.Mail.Core;

internal class MailMessagePartDownloader : IMailMessagePartDownloader
{
    private readonly IMessagePartDataService messagePartDataService;
    private readonly IRemoteService remoteService;

    public MailMessagePartDownloader(IMessagePartDataService messagePartDataService, IRemoteService remoteService)
    {
        this.messagePartDataService = messagePartDataService;
        this.remoteService = remoteService;
    }

    public async Task DownloadMessagePartContentAsync(
        ulong messagePartId,
        ExecutionPriority executionPriority,
        CancellationToken cancellationToken = default)
    {
        // ulong cannot be negative, so this comparison only catches zero.
        if (messagePartId <= 0 || this.messagePartDataService.HasContent(messagePartId))
        {
            return;
        }

        ulong? folderId = this.messagePartDataService.GetFolderIdForMessagePartId(messagePartId);
        // When no folder is known for the part, the task completes without error and no content is
        // fetched.
        if (folderId.HasValue)
        {
            await this.remoteService.DownloadMessagePartContentAsync(folderId.Value, messagePartId, executionPriority, CancellationToken.None);
        }
    }
}
