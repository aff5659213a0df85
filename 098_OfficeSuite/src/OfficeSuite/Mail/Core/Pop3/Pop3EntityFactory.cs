using MailKit;
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Core.Pop3;

/// <summary>
/// An entity factory for POP3.
/// </summary>
public class Pop3EntityFactory
{
	/// <summary>
	/// Supplies the content types that mark a body part as calendar data.
	/// </summary>
	private readonly IGlobalSettings settings;

	/// <summary>
	/// Initializes a new instance of the <see cref="Pop3EntityFactory"/> class.
	/// </summary>
	/// <param name="settings">The settings.</param>
	public Pop3EntityFactory(IGlobalSettings settings)
	{
		this.settings = settings;
	}

	/// <summary>
	/// Creates a MailMessageSummary from mime message.
	/// </summary>
	/// <param name="account">The account.</param>
	/// <param name="folderId">The folder id.</param>
	/// <param name="mimeMessage">The MIME message.</param>
	/// <param name="messageUid">The message UID.</param>
	/// <param name="messageSize">Size of the message.</param>
	/// <returns> The mail message summary.</returns>
	public MailMessageSummary CreateMailMessageSummary(Account account, ulong folderId, MimeMessage mimeMessage, string messageUid, int messageSize)
	{
		var mailMessageSummary = BaseEntityFactory.CreateMailMessageSummary(account, mimeMessage, settings.CalendarContentTypes);

		mailMessageSummary.FolderId = folderId;
		mailMessageSummary.RemoteId = messageUid;
		// The size from the server is stored unsigned; a negative value would wrap to a very large
		// number.
		mailMessageSummary.Size = (ulong)messageSize;

		// Sets the ICS flag if any body part matches a calendar type; further matches leave it
		// set.
		foreach (var mimeEntity in mimeMessage.BodyParts)
		{
			if (mimeEntity.MatchAnyMimeType(settings.CalendarContentTypes))
			{
				mailMessageSummary.ClientFlags |= ClientFlags.ContainsCalendar;
			}
		}

		return mailMessageSummary;
	}
}
