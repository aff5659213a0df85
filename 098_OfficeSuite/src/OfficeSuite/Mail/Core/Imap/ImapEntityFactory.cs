/*
 * Turns a MailKit message summary into a MailMessageSummary entity for a given account and folder.
 * It copies envelope fields, flags, size and thread ids. It sets a calendar flag when any body
 * part matches the configured calendar types, and takes the delivery date from the Received
 * header. It adds one address row per mailbox in each envelope list and caches display strings for
 * the first sender and all recipients. The injected settings, read for the calendar content types,
 * are its only state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MimeKit;
using MimeKit.Utils;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Core.Imap;

public class ImapEntityFactory
{
	private readonly IGlobalSettings settings;
	private const char newLineReplacementString = ' ';

	public ImapEntityFactory(IGlobalSettings settings)
	{
		this.settings = settings;
	}

	/// <summary>
	/// CRLF pairs are replaced first so each pair becomes one replacement character rather than
	/// two, then any lone LF or CR; "a\r\nb\nc" with ' ' gives "a b c". Null or empty input returns
	/// an empty string.
	/// </summary>
	private string ReplaceNewLines(string input, char replaceWith)
	{
		string result = input;
		if (!string.IsNullOrEmpty(input))
		{
			// The replacements are skipped when there is no line break, so such input is returned
			// as it is.
			if (input.IndexOfAny(new char[2] { '\n', '\r' }) >= 0)
			{
				result = input.Replace("\r\n", replaceWith.ToString()).Replace('\n', replaceWith).Replace('\r', replaceWith);
			}
		}
		return result ?? string.Empty;
	}

	/// <summary>
	/// imapMessage must not be null, since its UniqueId, Size, Date, Headers and BodyParts are read
	/// without a null check.
	/// </summary>
	public MailMessageSummary CreateMailMessageSummary(OfficeSuite.Organizer.Common.Data.Account account, ulong folderId, IMessageSummary imapMessage)
	{
		MailMessageSummary mailMessage = new MailMessageSummary();
		mailMessage.Account = account;
		mailMessage.FolderId = folderId;
		mailMessage.RemoteFolderId = folderId;
		// Folded subjects become a single line; a missing envelope or subject gives an empty
		// string.
		mailMessage.Subject = ReplaceNewLines(imapMessage?.Envelope?.Subject, ' ');
		mailMessage.RemoteId = imapMessage.UniqueId.Id.ToString();
		mailMessage.MessageId = imapMessage?.Envelope?.MessageId;
		// References stays at its default unless at least one reference exists; the ids are joined
		// with "|".
		if (imapMessage?.References?.Any() == true)
		{
			mailMessage.References = string.Join("|", imapMessage.References);
		}
		mailMessage.OriginalFlags = (imapMessage?.Flags).ConvertToOsmFlags(imapMessage?.Keywords);
		mailMessage.Size = imapMessage.Size ?? 0;
		// The server thread id is preferred; the Gmail thread id, as a string, is used only when
		// it is absent, and both absent leaves null.
		mailMessage.ThreadUid = imapMessage.ThreadId ?? imapMessage.GMailThreadId?.ToString();
		mailMessage.GmailMessageId = imapMessage.GMailMessageId;
		// The loop stops at the first matching part, since one match is enough to set the flag.
		foreach (BodyPartBasic part in imapMessage.BodyParts)
		{
			if (part.MatchAnyMimeType(settings.CalendarContentTypes))
			{
				mailMessage.ClientFlags |= ClientFlags.ContainsCalendar;
				break;
			}
		}
		mailMessage.UtcDate = imapMessage.Date.UtcDateTime;
		string deliveryDateStr = imapMessage.Headers[HeaderId.Received.ToHeaderName()];
		if (!string.IsNullOrEmpty(deliveryDateStr))
		{
			// The delivery date follows the last ';' in the Received header: "from x by y; Tue, 1
			// Jan 2030 10:00:00 +0000" gives that date. If parsing fails, the message date is
			// used instead.
			string[] parts = deliveryDateStr.Split(';');
			// With no ';' in the header, the whole header value is what gets parsed.
			mailMessage.UtcDeliveryDate = DateUtils.TryParse(parts[parts.Length - 1], out var date) ? date.UtcDateTime : mailMessage.UtcDate;
		}
		else
		{
			// With no Received header, the delivery date equals the message date.
			mailMessage.UtcDeliveryDate = mailMessage.UtcDate;
		}
		mailMessage.Importance = BaseEntityFactory.GetImportance(imapMessage?.Headers);
		mailMessage.InReplyTo = imapMessage?.Envelope?.InReplyTo;
		// OfType<MailboxAddress> skips group addresses, so group members get no rows. The lists
		// are added in the order From, Sender, To, Cc, Bcc, ReplyTo, which is the order of
		// Addresses.
		List<MailMessageSummaryAddress> fromAddresses = imapMessage?.Envelope?.From?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.From)).ToList();
		fromAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		List<MailMessageSummaryAddress> senderAddresses = imapMessage?.Envelope?.Sender?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Sender)).ToList();
		senderAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		List<MailMessageSummaryAddress> toAddresses = imapMessage?.Envelope?.To?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.To)).ToList();
		toAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		List<MailMessageSummaryAddress> ccAddresses = imapMessage?.Envelope?.Cc?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Cc)).ToList();
		ccAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		List<MailMessageSummaryAddress> bccAddresses = imapMessage?.Envelope?.Bcc?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Bcc)).ToList();
		bccAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		List<MailMessageSummaryAddress> replyToAddresses = imapMessage?.Envelope?.ReplyTo?.ToList().OfType<MailboxAddress>()
			.Select(box => GetMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.ReplyTo)).ToList();
		replyToAddresses?.ForEach(delegate(MailMessageSummaryAddress a)
		{
			mailMessage.Addresses.Add(a);
		});
		// Only the first From address is cached; with none the cache is an empty string.
		mailMessage.SenderCache = fromAddresses?.FirstOrDefault()?.ToNameOrAddressString() ?? string.Empty;
		// Every To entry is joined with the mailbox separator; no To list gives an empty string.
		mailMessage.ToCache = string.Join(values: toAddresses?.Select((MailMessageSummaryAddress x) => x.ToNameOrAddressString()) ?? Enumerable.Empty<string>(), separator: StringConstants.MailboxAddressSeparator);
		return mailMessage;
	}

	/// <summary>
	/// Single quotes are trimmed from both ends of the name, so "'Ann Lee'" becomes "Ann Lee"; a
	/// null name stays null.
	/// </summary>
	private static MailMessageSummaryAddress GetMailMessageSummaryAddress(MailboxAddress mailBox, MailMessageSummaryAddressTypes type)
	{
		return new MailMessageSummaryAddress
		{
			Type = type,
			Address = mailBox.Address,
			Name = mailBox.Name?.Trim('\'')
		};
	}
}
