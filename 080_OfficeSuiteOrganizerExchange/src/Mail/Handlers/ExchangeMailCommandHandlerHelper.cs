/*
 * Looks up the destination Exchange folder for an existing copy of a message and decides whether
 * exactly one server copy is not yet tracked in the local cache. It pages through items whose
 * Internet message ID matches, collecting their unique IDs, then removes every unique ID the local
 * summaries already record for that message in the destination folder. If exactly one ID is left,
 * it is returned through newUniqueId and the method returns true. With zero or several left it
 * returns false and newUniqueId stays null.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Mail.Storage.Data;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal static class ExchangeMailCommandHandlerHelper
{
    public static bool CheckIfMessageIdAlreadyPresentOnServerButNotInLocalCache(
        ExchangeService exchangeService,
        IMailAccountDbContext mailAccountDbContext,
        string messageId,
        ulong destinationFolderId,
        string destinationFolderUniqueId,
        out string? newUniqueId,
        CancellationToken cancellationToken)
    {
        var exchangeMessageIdsMatching = false;
        newUniqueId = null;

        var remoteUniqueIdsMatchingInternetMessageId = new HashSet<string>();
        var pageFromIndex = 0;
        var pageSize = 10;
        bool moreAvailable;
        do
        {
            var itemView = new ItemView(pageSize, pageFromIndex, OffsetBasePoint.Beginning)
            {
                PropertySet = new PropertySet(BasePropertySet.IdOnly),
            };
            // The stored message ID has no angle brackets, while the server property includes
            // them, so they are added here.
            var filter = new SearchFilter.IsEqualTo(EmailMessageSchema.InternetMessageId,
                $"<{messageId}>");
            var items = exchangeService.FindItems(new FolderId(destinationFolderUniqueId), filter, itemView, cancellationToken);
            remoteUniqueIdsMatchingInternetMessageId.AddRange(items.Select(x => x.Id.UniqueId));

            // Each pass asks for the next page of 10 from the start, so the offsets run 0, 10, 20
            // and so on until the server reports no more items.
            moreAvailable = items.MoreAvailable;
            if (moreAvailable)
            {
                pageFromIndex += pageSize;
            }
        }
        while (moreAvailable);

        var localUniqueIdsMatchingInternetMessageId = mailAccountDbContext.MailMessageSummaries
            .GetRemoteMessageUniqueIdsByMessageId(messageId, destinationFolderId);

        remoteUniqueIdsMatchingInternetMessageId.ExceptWith(localUniqueIdsMatchingInternetMessageId);

        if (remoteUniqueIdsMatchingInternetMessageId.Count == 1)
        {
            exchangeMessageIdsMatching = true;
            newUniqueId = remoteUniqueIdsMatchingInternetMessageId.First();
        }

        return exchangeMessageIdsMatching;
    }
}
