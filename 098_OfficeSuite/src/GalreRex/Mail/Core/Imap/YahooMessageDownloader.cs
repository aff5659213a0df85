/*
 * Fetches each selected message whole, parses it with MimeKit, and saves only part metadata for
 * messages that have no stored parts yet. No header or body bytes are stored here. The local id of
 * every matched message is collected, including messages that already have parts, and the callback
 * runs once after all indexes are processed.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using MailKit;
    using MimeKit;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;

    /// <summary>
    ///     Handler for body download errors on Yahoo.
    /// </summary>
    public class YahooMessageDownloader : BaseMessageDownloader, IMessageDownloader
    {
        private readonly MessagePartUtils messagePartUtils;

        public YahooMessageDownloader(
            ILogger logger,
            MessagePartUtils messagePartUtils)
            : base(logger)
        {
            this.messagePartUtils = messagePartUtils;
        }

        public void FetchMessageBodies(List<OfficeSuite.Mail.Storage.Entities.MailMessageSummary> localMessages, List<IMessageSummary> remoteMessages,
            List<int> indexes, RemoteFolder remoteFolder, Dictionary<int, uint> indexToUniqueIdMap, Action<IEnumerable<int>> messageDownloadCompletedCallback,
            CancellationToken cancellationToken = default, CancellationToken shutdownToken = default)
        {
            var downloadedMessageList = new List<int>();

            foreach (int index in indexes)
            {
                // Checked once per index, so cancellation stops between messages and the callback
                // is then never invoked.
                cancellationToken.ThrowIfCancellationRequested();

                // Throws KeyNotFoundException if the index has no mapped unique id.
                var uniqueId = indexToUniqueIdMap[index];
                var localMessage = localMessages.FirstOrDefault(m => m.UniqueId == uniqueId);
                var remoteMessage = remoteMessages.FirstOrDefault(r => r.UniqueId.Id == uniqueId);

                if (localMessage != null && remoteMessage != null)
                {
                    // Check if it is a full download or incremental
                    if (localMessage.MessageParts == null || localMessage.MessageParts.Count() == 0)
                    {
                        // The fetch and parse run inside the base class's FetchMessageRetryAction,
                        // whose result is the parsed message.
                        var message = this.FetchMessageRetryAction(() =>
                        {
                            // shutdownToken covers only the fetch; parsing is given
                            // CancellationToken.None.
                            using (var stream = remoteFolder.GetStream(index, string.Empty, shutdownToken))
                            {
                                // Here GetStream project is used to get the email message, use MimeMessage to parse the email message directly
                                return MimeMessage.Load(stream, CancellationToken.None);
                            }
                        });

                        // Part metadata comes from the parsed MIME tree rather than a server body
                        // structure; it then gets file names filled in and is saved against
                        // localMessage.Id.
                        var parts = this.messagePartUtils.CreateMessagePartMetadatas(message).ToList();
                        this.messagePartUtils.PopulateMissingAttachmentFileNames(parts);
                        this.messagePartUtils.SaveMessageParts(parts, localMessage.Id);
                    }

                    downloadedMessageList.Add(localMessage.Id);
                }
            }

            if (messageDownloadCompletedCallback != null)
            {
                messageDownloadCompletedCallback(downloadedMessageList);
            }
        }
    }
}
