/*
 * Downloads and stores part content for selected messages in a remote folder. For each index it
 * looks up the unique id and pairs the stored summary with the remote summary. Only when the
 * stored message has no parts yet does it turn the remote body structure into part descriptors and
 * save them. It then fetches each part's raw header bytes and its body in fixed-size chunks, and
 * inserts both into the account database. After each matched message the callback receives the
 * same growing list of local ids; cancellationToken is checked between steps, while shutdownToken
 * goes to every fetch.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using MailKit;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Core.Mime;
    using OfficeSuite.Mail.Storage.Data;
    using OfficeSuite.Mail.Storage.Entities;
    using OfficeSuite.Mail.Storage.Utils;
    using OfficeSuite.Storage.Interfaces;

    public class MessageDownloader : BaseMessageDownloader, IMessageDownloader
    {
        /// <summary>
        /// Creates a new database context for each part, so that part's header and body inserts
        /// share one context, which is disposed before the next part is fetched.
        /// </summary>
        private readonly IDbContextFactory<MailAccountDbContext> storageFactory;
        private readonly MessagePartUtils messagePartUtils;

        public MessageDownloader(
            ILogger logger,
            IDbContextFactory<MailAccountDbContext> storageFactory,
            MessagePartUtils messagePartUtils)
            : base(logger)
        {
            this.storageFactory = storageFactory;
            this.messagePartUtils = messagePartUtils;
        }

        /// <summary>
        ///     Gets message bodies for all attachments in the messages.
        /// </summary>
        /// <param name="messageDownloadCompletedCallback">Callback that is called when message bodies are ready to be viewed.</param>
        public void FetchMessageBodies(List<MailMessageSummary> localMessages, List<IMessageSummary> remoteMessages,
            List<int> indexes, RemoteFolder remoteFolder, Dictionary<int, uint> indexToUniqueIdMap, Action<IEnumerable<int>> messageDownloadCompletedCallback,
            CancellationToken cancellationToken = default, CancellationToken shutdownToken = default)
        {
            // Shared across all indexes and never cleared, so each callback call also sees ids
            // from every earlier matched message.
            var downloadedMessageList = new List<int>();

            foreach (int index in indexes)
            {
                // Throws KeyNotFoundException if an index has no entry in the map; nothing here
                // catches it.
                var uniqueId = indexToUniqueIdMap[index];

                // Fetching this many bytes at a time.
                // Larger message part bodies will be streamed.
                int streamChunkSize = 102400;
                // A message missing on either side is skipped, with no storage work and no
                // callback for it.
                var localMessage = localMessages.FirstOrDefault(m => m.UniqueId == uniqueId);
                var remoteMessage = remoteMessages.FirstOrDefault(r => r.UniqueId.Id == uniqueId);

                if (localMessage != null && remoteMessage != null)
                {
                    // Messages that already have stored parts are not downloaded again and go
                    // straight to the callback.
                    if (localMessage.MessageParts == null || localMessage.MessageParts.Count() == 0)
                    {
                        var messagePartVisitor = new MessagePartVisitor();

                        // Builds part descriptors from the remote summary's Body structure, so
                        // that structure has to be present in remoteMessages.
                        messagePartVisitor.Visit(remoteMessage.Body);

                        var parts = messagePartVisitor.MessageParts.ToList();
                        this.messagePartUtils.PopulateMissingAttachmentFileNames(parts);

                        // Links the parts to localMessage.Id before any content is fetched; the
                        // header and body rows below are keyed by each part's MessagePart.Id.
                        this.messagePartUtils.SaveMessageParts(parts, localMessage.Id);

                        foreach (var messagePart in parts)
                        {
                            byte[] contentHeaders = null;
                            cancellationToken.ThrowIfCancellationRequested();

                            // The header section is fetched in one request and read whole, using
                            // the stream length as the byte count.
                            using (Stream stream = remoteFolder.GetStream(index, messagePart.HeaderQuery, shutdownToken))
                            using (var reader = new BinaryReader(stream))
                            {
                                contentHeaders = reader.ReadBytes((int)stream.Length);
                            }

                            // Stays null when the part reports no ContentLength; the body row is
                            // then stored with null content.
                            MemoryStream contentBody = null;

                            // Stores all bytes (scalable) or null (not scalable)
                            try
                            {
                                cancellationToken.ThrowIfCancellationRequested();

                                if (messagePart.MessagePart.ContentLength.HasValue)
                                {
                                    // Preallocates the declared length plus 1000 bytes, e.g. 5000
                                    // gives a 6000-byte capacity; the stream still grows if more
                                    // arrives.
                                    contentBody = new MemoryStream(messagePart.MessagePart.ContentLength.Value + 1000);

                                    // Load MIME body as memory stream
                                    int startIndex = 0;

                                    // When DownloadBody is false the stream stays empty, so an
                                    // empty array rather than null is stored as the body.
                                    if (messagePart.DownloadBody)
                                    {
                                        int bytesRead = -1;

                                        // Requests the body in windows of streamChunkSize bytes
                                        // and continues while a full window came back. A
                                        // 250000-byte body reads 102400, 102400 and 45200 bytes
                                        // and stops after the short third read. A body of exactly
                                        // 204800 bytes needs a third request that returns nothing
                                        // and ends the loop.
                                        do
                                        {
                                            // Reset on each pass so that an empty response leaves
                                            // it at 0 and stops the loop.
                                            bytesRead = 0;

                                            using (Stream stream = remoteFolder.GetStream(index, messagePart.BodyQuery, startIndex, streamChunkSize, shutdownToken))
                                            {
                                                // Advanced by the requested size rather than by the
                                                // bytes received; the loop stops at the first short
                                                // read, so the two differ only on the last pass.
                                                startIndex += streamChunkSize;

                                                cancellationToken.ThrowIfCancellationRequested();

                                                if (stream.Length > 0)
                                                using (var reader = new BinaryReader(stream))
                                                {
                                                    try
                                                    {
                                                        byte[] buffer = reader.ReadBytes((int)stream.Length);

                                                        bytesRead = (int)stream.Length;
                                                        contentBody.Write(buffer, 0, buffer.Length);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        this.logger.LogException(ex);
                                                        // Propagates the failure so that a partial body
                                                        // is not stored as if it were complete.
                                                        throw;
                                                    }
                                                }
                                            }
                                        }
                                        while (bytesRead == streamChunkSize);
                                    }
                                }

                                // Saving header and body
                                using (var storage = this.storageFactory.Create())
                                {
                                    storage.MailMessagePartHeaders.Insert(new MailMessagePartHeader()
                                    {
                                        Id = messagePart.MessagePart.Id,
                                        Content = contentHeaders,
                                    });

                                    storage.MailMessagePartBodies.Insert(new MailMessagePartBody()
                                    {
                                        Id = messagePart.MessagePart.Id,
                                        Content = contentBody != null ? contentBody.ToArray() : null,
                                    });
                                }
                            }
                            finally
                            {
                                // Released even when cancellation or a failed chunk read leaves
                                // the part unstored.
                                contentBody?.Dispose();
                            }

                            downloadedMessageList.Add(localMessage.Id);
                        }
                    }

                    // This method can called per message
                    if (messageDownloadCompletedCallback != null)
                    {
                        messageDownloadCompletedCallback(downloadedMessageList);
                    }
                }
            }
        }

        private void CheckVisitors(int index, RemoteFolder remoteFolder, MessagePartVisitor messagePartVisitor)
        {
        }
    }
}
