/*
 * Declares how a message being composed is loaded from a source message: its summary, a part by
 * content id into a caller's stream, its HTML body, and whether a part download is needed.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
  using System.IO;

  public interface IMailCompositionMessageLoader
  {
    Task<MailMessageSummary> LoadAsync(int sourceMessageId, int messageId, CancellationToken cancellationToken = default(CancellationToken));

    Task<bool> LoadMessagePartAsync(int sourceMessageId, int messageId, string cid, Stream outputStream,
      CancellationToken cancellationToken);
    string LoadHtmlBody(MailMessageSummary message);
    bool RequiredMessagePartDownload(int sourceMessageId, int messageId);
  }
}
