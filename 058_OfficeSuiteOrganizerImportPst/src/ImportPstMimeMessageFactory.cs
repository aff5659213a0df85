/*
 * Produces a MimeKit message for a PST message. The stored transport headers are tried first as
 * MIME text, then as base64-encoded text. When neither parses, a message is assembled from the
 * PST's own properties: ID, subject, dates, importance, threading headers and addresses. Whichever
 * header source wins, the body is always replaced by one built from the PST content through the
 * injected entity-data delegate. Only the stream factory and that delegate are held, so an
 * instance keeps no per-message state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using MimeKit;
using MimeKit.Encodings;
using MimeKit.Utils;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Framework.Interfaces;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal class ImportPstMimeMessageFactory : IImportPstMimeMessageFactory
{
    readonly IMemoryStreamFactory memoryStreamFactory;
    /// <summary>
    /// Called once per Create to wrap the PST message for MimeBodyBuilder.
    /// </summary>
    readonly Func<PstMessage, IMimeEntityData> mimeEntityDataFactory;

    public ImportPstMimeMessageFactory(IMemoryStreamFactory memoryStreamFactory, Func<PstMessage, IMimeEntityData> mimeEntityDataFactory)
    {
        this.memoryStreamFactory = memoryStreamFactory;
        this.mimeEntityDataFactory = mimeEntityDataFactory;
    }

    public MimeMessage Create(PstMessage pstMessage)
    {
        // The fallback order is raw headers, then base64-decoded headers, then properties;
        // mimeMessage is still null only when the headers are empty or both load attempts fail.
        if (!TryLoadMimeMessage(pstMessage.TransportMessageHeaders, out var mimeMessage))
        {
            if (TryDecodeHeaders(pstMessage.TransportMessageHeaders, out var transportMessageHeaders))
            {
                TryLoadMimeMessage(transportMessageHeaders, out mimeMessage);
            }
        }
        
        mimeMessage ??= BuildMimeMessage(pstMessage);
        var mimeBodyBuilder = new MimeBodyBuilder(mimeEntityDataFactory(pstMessage));
        // The body is set on the header path too, so a parsed message keeps its headers while its
        // body always comes from MimeBodyBuilder.
        mimeMessage.Body = mimeBodyBuilder.Build();
        return mimeMessage;
    }

    private bool TryLoadMimeMessage(string transportMessageHeaders, out MimeMessage mimeMessage)
    {
        bool success = false;
        mimeMessage = null;
        if (!string.IsNullOrEmpty(transportMessageHeaders))
        {
            // Any exception while writing or parsing is swallowed and reported as false with a
            // null message, which sends Create on to its next fallback.
            try
            {
                using (var memoryStream = memoryStreamFactory.GetStream())
                {
                    // The text is written as UTF-8 and the stream is rewound to position 0 so
                    // MimeMessage.Load reads from the start.
                    var bytes = Encoding.UTF8.GetBytes(transportMessageHeaders);
                    memoryStream.Write(bytes, 0, bytes.Length);
                    memoryStream.Position = 0;
                    mimeMessage = MimeMessage.Load(memoryStream, CancellationToken.None);
                }
                success = true;
            }
            catch {}
        }
        return success;
    }

    private bool TryDecodeHeaders(string transportMessageHeaders, out string decodedTransportMessageHeaders)
    {
        bool success = false;
        decodedTransportMessageHeaders = null;
        if (!string.IsNullOrEmpty(transportMessageHeaders))
        {
            try
            {
                // The buffer is sized by EstimateOutputLength, the decoder's bound for this input
                // length, and the decoded bytes are read back as UTF-8 text for Create to parse
                // again.
                var decoder = new Base64Decoder();
                var bytes = Encoding.UTF8.GetBytes(transportMessageHeaders);
                var decodedBytes = new byte[decoder.EstimateOutputLength(bytes.Length)];
                decoder.Decode(bytes, 0, bytes.Length, decodedBytes);
                decodedTransportMessageHeaders = Encoding.UTF8.GetString(decodedBytes);
                success = true;
            }
            catch {}
        }
        return success;
    }

    MimeMessage BuildMimeMessage(PstMessage pstMessage)
    {
        var mimeMessage = new MimeMessage();
        // Removes whatever headers the MimeMessage constructor added, so the headers come only
        // from the PST properties set below.
        mimeMessage.Headers.Clear();
        if (!string.IsNullOrEmpty(pstMessage.InternetMessageId))
        {
            mimeMessage.MessageId = pstMessage.InternetMessageId;
        }
        if (pstMessage.Subject != null)
        {
            mimeMessage.Subject = pstMessage.Subject;
        }
        // An unset (default) submit or delivery time is written as DateTimeOffset.MinValue rather
        // than skipped, so Date and Received are always present.
        mimeMessage.Headers.Add(HeaderId.Date, DateUtils.FormatDate(pstMessage.ClientSubmitTime != default ? pstMessage.ClientSubmitTime : DateTimeOffset.MinValue));
        mimeMessage.Headers.Add(HeaderId.Received, DateUtils.FormatDate(pstMessage.MessageDeliveryTime != default ? pstMessage.MessageDeliveryTime : DateTimeOffset.MinValue));
        mimeMessage.Importance = pstMessage.Importance;
        mimeMessage.InReplyTo = pstMessage.InReplyTo;
        if (!string.IsNullOrEmpty(pstMessage.InternetReferences))
        {
            mimeMessage.Headers.Add(HeaderId.References, pstMessage.InternetReferences);
        }
        AssignAddresses(mimeMessage, pstMessage);
        return mimeMessage;
    }

    void AssignAddresses(MimeMessage mimeMessage, PstMessage pstMessage)
    {
        if (!string.IsNullOrEmpty(pstMessage.SenderAddress))
        {
            // The sender is parsed from its own address first. If that fails, the account name is
            // used when the account stamp contains the raw sender address.
            var senderAddress = GetAddress(pstMessage.SenderAddressType, pstMessage.SenderAddress, pstMessage.SenderSmtpAddress);
            if (TryCreateMailboxAddress(senderAddress, pstMessage.SenderName, out var mailboxAddress))
            {
                mimeMessage.Sender = mailboxAddress;
            }
            else if (TryCreateMailboxAddressFromX500DnAddress(pstMessage.InternetAccountName, pstMessage.InternetAccountStamp, pstMessage.SenderAddress, pstMessage.SenderName, out mailboxAddress))
            {
                mimeMessage.Sender = mailboxAddress;
            }
        }

        var from = new List<MailboxAddress>();
        var to = new List<MailboxAddress>();
        var cc = new List<MailboxAddress>();
        var bcc = new List<MailboxAddress>();

        if (!string.IsNullOrEmpty(pstMessage.FromAddress))
        {
            var address = GetAddress(pstMessage.FromAddressType, pstMessage.FromAddress, pstMessage.FromSmtpAddress);
            if (TryCreateMailboxAddress(address, pstMessage.FromName, out var mailboxAddress))
            {
                from.Add(mailboxAddress);
            }
            else if (TryCreateMailboxAddressFromX500DnAddress(pstMessage.InternetAccountName, pstMessage.InternetAccountStamp, pstMessage.FromAddress, pstMessage.FromName, out mailboxAddress))
            {
                from.Add(mailboxAddress);
            }
        }

        // Recipient entries are appended after the From property's address, so Originator
        // recipients follow it in From; recipient types other than the four handled are dropped.
        foreach (var recipient in pstMessage.Recipients!)
        {
            switch (recipient.RecipientType)
            {
                case RecipientType.Originator:
                    if (TryCreateMailboxAddress(recipient, out var fromMailboxAddress))
                    {
                        from.Add(fromMailboxAddress);
                    }
                    break;

                case RecipientType.To:
                    if (TryCreateMailboxAddress(recipient, out var toMailboxAddress))
                    {
                        to.Add(toMailboxAddress);
                    }
                    break;

                case RecipientType.Cc:
                    if (TryCreateMailboxAddress(recipient, out var ccMailboxAddress))
                    {
                        cc.Add(ccMailboxAddress);
                    }
                    break;

                case RecipientType.Bcc:
                    if (TryCreateMailboxAddress(recipient, out var bccMailboxAddress))
                    {
                        bcc.Add(bccMailboxAddress);
                    }
                    break;
            }
        }

        mimeMessage.From.AddRange(from);
        mimeMessage.To.AddRange(to);
        mimeMessage.Cc.AddRange(cc);
        mimeMessage.Bcc.AddRange(bcc);
    }

    string GetAddress(string addressType, string address, string smtpAddress)
    {
        var effectiveAddress = address;
        if (addressType == "EX")
        {
            // Only "EX" entries switch to the SMTP form, falling back to the raw address when it
            // is null. An empty SMTP string is kept, and TryCreateMailboxAddress then rejects it.
            effectiveAddress = smtpAddress ?? address;
        }
        return effectiveAddress;
    }

    bool TryCreateMailboxAddress(Recipient recipient, out MailboxAddress mailboxAddress)
    {
        var address = GetAddress(recipient.AddressType, recipient.EmailAddress, recipient.SmtpAddress);
        return TryCreateMailboxAddress(address, recipient.DisplayName, out mailboxAddress);
    }

    bool TryCreateMailboxAddress(string address, string name, out MailboxAddress mailboxAddress)
    {
        var success = false;
        mailboxAddress = null;
        if (!string.IsNullOrEmpty(address) && MailboxAddress.TryParse(address, out mailboxAddress))
        {
            // The PST display name replaces any name parsed from the address, even when it is
            // null.
            mailboxAddress.Name = name;
            success = true;
        }
        return success;
    }

    bool TryCreateMailboxAddressFromX500DnAddress(string internetAccountName, string internetAccountStamp, string x500DnAddress, string name, out MailboxAddress mailboxAddress)
    {
        var success = false;
        mailboxAddress = null;
        // The DN is non-empty here because both callers check it first; the address parsed is the
        // account name itself, not the DN.
        if (!string.IsNullOrEmpty(internetAccountName) && !string.IsNullOrEmpty(internetAccountStamp)
            && internetAccountStamp.Contains(x500DnAddress))
        {
            success = TryCreateMailboxAddress(internetAccountName, name, out mailboxAddress);
        }
        return success;
    }
}
