/*
 * Contract for fetching message bodies from a remote IMAP folder. Indexes pick entries from the
 * local and remote summary lists, an index-to-unique-id map goes with them, and finished messages
 * come back through a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap;

public interface IMessageDownloader
{
    void FetchMessageBodies(List<MailMessageSummary> localMessages, List<IMessageSummary> remoteMessages, List<int> indexes, ImapFolder remoteFolder, Dictionary<int, string> indexToUniqueIdMap, Action<IEnumerable<MailMessageSummary>> messageDownloadCompletedCallback, CancellationToken cancellationToken = default, CancellationToken shutdownTokenToken = default);
}
