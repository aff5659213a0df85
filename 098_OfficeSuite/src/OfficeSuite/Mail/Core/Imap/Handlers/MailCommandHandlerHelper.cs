/*
 * Searches the remote IMAP folder for messages whose Message-ID header contains the given id,
 * removes the UIDs already stored locally for that id and folder, and reports a match only when
 * exactly one UID is left.
 */
using MailKit;
using MailKit.Search;
using OfficeSuite.Mail.Storage.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal static class MailCommandHandlerHelper
{
    public static bool CheckIfMessageIdAlreadyPresentOnServerButNotInLocalCache(IMailFolder remoteFolder,
            IMailAccountDbContext mailAccountDbContext, string messageId, ulong folderId, out string newUniqueId, CancellationToken cancellationToken)
    {
        bool result = false;

        newUniqueId = null;

        HashSet<string> dupedEmailUids = new HashSet<string>();

        IList<UniqueId> uids = remoteFolder.Search(SearchQuery.HeaderContains("Message-ID", messageId), cancellationToken);

        dupedEmailUids.AddRange(uids.Select(uid => uid.Id.ToString()));

        HashSet<string> localUids = mailAccountDbContext.MailMessageSummaries.GetRemoteMessageUniqueIdsByMessageId(messageId, folderId);

        // Example: the server returns UIDs 5 and 9 and the local store holds 5, leaving 9, so the
        // method returns true with newUniqueId "9"; zero or two or more leftovers return false
        // with null.
        dupedEmailUids.ExceptWith(localUids);

        if (dupedEmailUids.Count == 1)
        {
            //so we already have the email on the server, but with a different ID
            result = true;

            newUniqueId = dupedEmailUids.First();
        }

        return result;
    }
}
