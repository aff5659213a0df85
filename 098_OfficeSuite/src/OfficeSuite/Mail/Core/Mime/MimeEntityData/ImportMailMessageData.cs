/*
 * Builds MIME message data from an imported EmailData record, copying its subject, importance,
 * headers and addresses into inherited state and adding the body twice, as HTML and as plain text
 * converted from that HTML.
 */
using System.Linq;
using MimeKit;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Mime.MimeEntityData
{
  public class ImportMailMessageData : BaseMimeEntityData
  {
    public ImportMailMessageData(EmailData emailData, IMailMessageContentDecoder mailMessageContentDecoder)
    : base(mailMessageContentDecoder)
    {

      Subject = emailData.Subject ?? string.Empty;
      // The cast goes by the underlying number, so each Importance value becomes the
      // MessageImportance member with the same value.
      Importance = (MessageImportance)emailData.Importance;

      foreach (var header in emailData.AdditionalHeaders)
      {
        AddAdditionalHeader(header.Key, header.Value);
      }

      // Only the first sender is kept, and a null or empty sender list leaves Sender null.
      var senderAddress = emailData.Sender?.FirstOrDefault();
      Sender = senderAddress != null ? new MailboxAddress(senderAddress.Name, senderAddress.Address) : null;
      from.AddRange(emailData.From.Select(a => new MailboxAddress(a.Name, a.Address)));
      to.AddRange(emailData.To.Select(a => new MailboxAddress(a.Name, a.Address)));
      cc.AddRange(emailData.Cc.Select(a => new MailboxAddress(a.Name, a.Address)));
      bcc.AddRange(emailData.Bcc.Select(a => new MailboxAddress(a.Name, a.Address)));
      replyTo.AddRange(emailData.ReplyTo.Select(a => new MailboxAddress(a.Name, a.Address)));

      // The HTML part is added first, then its plain-text conversion, both from the same Body.
      var htmlMessageBody = new TextPart("html");
      htmlMessageBody.Text = emailData.Body;
      bodies.Add(htmlMessageBody);

      var textMessageBody = new TextPart("plain");
      textMessageBody.Text = new HtmlToTextConverter().Convert(emailData.Body);
      bodies.Add(textMessageBody);
    }
  }
}
