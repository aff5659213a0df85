/*
 * Reports mailbox quota figures from Exchange for every folder of the mail class under the message
 * root, including nested ones, fetched in a single FindFolders call. Each folder's extended
 * message size and prohibit-receive quota are read if present. The byte total is divided by 1024,
 * and the result is returned with the summed receive quota. A figure stays null when no folder
 * carries its property.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Sums size and receive-quota properties over every mail folder under the message root and reports
/// both in KB.
/// </summary>
internal class GetQuotaCommandHandler(ILogger logger) : ICommandHandler<GetQuotaCommand, ExchangeCommandExecutionContext, Quota>
{
    public Task<Quota> Execute(GetQuotaCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        uint? storageQuotaUsedMB = null;
        long? storageQuotaUsedBytes = null;
        uint? prohibitReceiveQuotaMB = null;

        // A page size of int.MaxValue asks for all matching folders in one response, so no paging
        // loop is needed. Deep traversal also includes subfolders.
        var folderView = new FolderView(int.MaxValue)
        {
            PropertySet = ExchangeHelper.QuotaFolderPropertySet,
            Traversal = FolderTraversal.Deep,
        };
        var filter = new SearchFilter.IsEqualTo(FolderSchema.FolderClass, ExchangeHelper.MailFolderClassName);
        var folders = context.ExchangeService.FindFolders(WellKnownFolderName.MsgFolderRoot, filter, folderView, gracefulCancellationToken);

        foreach (var folder in folders)
        {
            if (folder.TryGetProperty<long>(ExchangeHelper.PR_EXTENDED_MESSAGE_SIZE, out var extendedSize))
            {
                storageQuotaUsedBytes = (storageQuotaUsedBytes ?? 0) + extendedSize;
            }

            if (folder.TryGetProperty<int>(ExchangeHelper.PR_PROHIBIT_RECEIVE_QUOTA, out var prohibitIncomingSize))
            {
                // Each folder's int value is cast to uint and added to the running total.
                prohibitReceiveQuotaMB = (prohibitReceiveQuotaMB ?? 0) + (uint)prohibitIncomingSize;
            }
        }

        // For example, 3,145,728 bytes becomes 3072. A null byte total stays null.
        storageQuotaUsedMB = (uint?)(storageQuotaUsedBytes / 1024);

        return Task.FromResult(new Quota(storageQuotaUsedMB, prohibitReceiveQuotaMB));
    }
}
