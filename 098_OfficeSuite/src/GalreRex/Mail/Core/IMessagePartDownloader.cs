/*
 * Declares how one message part's content is downloaded from a remote folder, by message unique
 * id, with cancellation.
 */
using OfficeSuite.Mail.Core.Imap;
using System.Threading;

namespace OfficeSuite.Mail.Core
{
    internal interface IMessagePartDownloader
    {
        void DownloadMessagePartContent(MailMessagePartMetadata partMetadata, RemoteFolder remoteFolder, long uniqueId, CancellationToken cancellationToken);
    }
}
