using System.IO;
using System.Threading;
using MailKit;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Fetches one part of a message from the server (its body section, and its MIME header section
    /// where the part has none stored yet) and stores them as the part's encoded header and body.
    /// </summary>
    internal class MessagePartDownloader : IMessagePartDownloader
    {
        private readonly IMessagePartDataService messagePartDataService;

        public MessagePartDownloader(IMessagePartDataService messagePartDataService)
        {
            this.messagePartDataService = messagePartDataService;
        }

        public void DownloadMessagePartContent(MailMessagePartMetadata partMetadata, RemoteFolder remoteFolder, long uniqueId, CancellationToken cancellationToken)
        {
            if (!remoteFolder.IsOpen)
            {
                remoteFolder.Open(FolderAccess.ReadOnly, cancellationToken);
            }

            var uid = new UniqueId((uint)uniqueId);
            var part = partMetadata.MessagePart;

            using (var header = new MemoryStream())
            using (var body = new MemoryStream())
            {
                using (var section = remoteFolder.GetStream(uid, partMetadata.BodyQuery, cancellationToken))
                {
                    section.CopyTo(body);
                }

                body.Position = 0;
                messagePartDataService.UpdatePartBody(part, body);

                if (messagePartDataService.GetPartHeaderAndBody(part.Id).Header == null)
                {
                    using (var section = remoteFolder.GetStream(uid, partMetadata.HeaderQuery, cancellationToken))
                    {
                        section.CopyTo(header);
                    }

                    header.Position = 0;
                    messagePartDataService.UpdatePartHeader(part, header);
                }
            }
        }
    }
}
