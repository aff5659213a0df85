/*
 * Turns one PST message into a stored mail summary. The injected MIME factory rebuilds a MIME
 * message, and the summary, its parts and its size are read from that message. The MIME message is
 * then disposed. Last, the PST's own read, flag, reply, forward and draft state is merged into the
 * summary's flags.
 */
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal class ImportPstMailMessageFactory : IImportPstMailMessageFactory
{
    readonly IImportPstMimeMessageFactory importPstMimeMessageFactory;
    readonly MimeMessageUtils mimeMessageUtils;
    readonly OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings;

    public ImportPstMailMessageFactory(IImportPstMimeMessageFactory importPstMimeMessageFactory, MimeMessageUtils mimeMessageUtils, OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings)
    {
        this.importPstMimeMessageFactory = importPstMimeMessageFactory;
        this.mimeMessageUtils = mimeMessageUtils;
        this.globalSettings = globalSettings;
    }

    /// <summary>
    /// The MIME message lives only inside the using block, so all the summary needs from it is
    /// taken there; the flags come from the PST message afterwards and need no MIME data.
    /// </summary>
    public MailMessageSummary Create(PstMessage pstMessage)
    {
        var mailMessage = default(MailMessageSummary);
        using (var mimeMessage = importPstMimeMessageFactory.Create(pstMessage))
        {
            mailMessage = BuildMailMessageSummary(mimeMessage);
        }
        SetOriginalFlags(mailMessage, pstMessage);
        return mailMessage;
    }

    /// <summary>
    /// Each check is independent and adds a bit, so flags accumulate: a read message that was
    /// replied to ends with Seen and Answered. Verbs other than reply, reply-all and forward add
    /// nothing.
    /// </summary>
    void SetOriginalFlags(MailMessageSummary mailMessage, PstMessage pstMessage)
    {
        if (pstMessage.Flags.HasFlag(MessageFlags.MSGFLAG_READ))
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Seen);
        }
        if (pstMessage.FlagStatus == FlagStatus.MarkedAsReminder)
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Flagged);
        }
        switch (pstMessage.LastVerbExecuted)
        {
            case LastVerbExecuted.olReplyToSender:
            case LastVerbExecuted.olReplyToAll:
                SetOriginalFlags(mailMessage, MailMessageFlags.Answered);
                break;
            case LastVerbExecuted.olForward:
                SetOriginalFlags(mailMessage, MailMessageFlags.Forwarded);
                break;
        }
        // An unsent message (the MSGFLAG_UNSENT bit) is kept as a draft.
        if (pstMessage.Flags.HasFlag(MessageFlags.MSGFLAG_UNSENT))
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Draft);
        }
    }

    void SetOriginalFlags(MailMessageSummary mailMessage, MailMessageFlags mailMessageFlags)
    {
        // Bitwise OR keeps bits already set, including any set while building the summary, so this
        // only adds flags.
        mailMessage.OriginalFlags |= mailMessageFlags;
    }

    MailMessageSummary BuildMailMessageSummary(MimeKit.MimeMessage mimeMessage)
    {
        var messageSummary = mimeMessageUtils.CreateMailMessageSummary(null, mimeMessage, globalSettings.CalendarContentTypes);
        if (messageSummary != null)
        {
            var messageParts = mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage);
            messageSummary.MessageParts = messageParts.Select(m => m.MessagePart).ToList();
            // Size is every part's known content length plus every part's header content length,
            // with missing values counted as zero. For example, parts of 100 and unknown bytes
            // with headers of 20 and 30 give 150.
            messageSummary.Size = (ulong)messageSummary.MessageParts.Where(x => x.ContentLength.HasValue).Select(x => (int)x.ContentLength!.Value).Sum()
                                + (ulong)messageSummary.MessageParts.Select(x => x.Header?.Content?.Length ?? 0).Sum();
        }
        return messageSummary;
    }
}
