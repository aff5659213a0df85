/*
 * Provides two conversions from the message-summary interface to the concrete
 * MailMessageSummaryLight class. One reuses the object when it already is that class. The other
 * always builds a new instance by copying properties.
 */
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf
{
	public static class IMailMessageSummaryLightExtensions
	{
		public static MailMessageSummaryLight ToSummaryLight(this IMailMessageSummaryLight summaryLight)
		{
			// No copy is made when the input already has the concrete type, so changes to the
			// result also change the caller's object.
			if (summaryLight is MailMessageSummaryLight mailMessageSummaryLight)
			{
				return mailMessageSummaryLight;
			}

			return new MailMessageSummaryLight
			{
				Account = summaryLight.Account,
				Id = summaryLight.Id,
				AttachmentsCountCache = summaryLight.AttachmentsCountCache,
				FolderId = summaryLight.FolderId,
				OldFolderId = summaryLight.OldFolderId,
				Size = summaryLight.Size,
				ModifiedFlagsBits = summaryLight.ModifiedFlagsBits,
				OriginalFlags = summaryLight.OriginalFlags,
				SenderCache = summaryLight.SenderCache,
				Subject = summaryLight.Subject,
				ToCache = summaryLight.ToCache,
				UtcDeliveryDate = summaryLight.UtcDeliveryDate,
				Importance = summaryLight.Importance,
				ClientFlags = summaryLight.ClientFlags,
				ThreadUid = summaryLight.ThreadUid,
			};
		}

		public static IMailMessageSummaryLight Copy(this IMailMessageSummaryLight summaryLight)
		{
			// A new object is always allocated, even when the input is already a
			// MailMessageSummaryLight, so setting properties on the copy does not touch the source
			// object.
			return new MailMessageSummaryLight
			{
				Account = summaryLight.Account,
				Id = summaryLight.Id,
				AttachmentsCountCache = summaryLight.AttachmentsCountCache,
				FolderId = summaryLight.FolderId,
				OldFolderId = summaryLight.OldFolderId,
				Size = summaryLight.Size,
				ModifiedFlagsBits = summaryLight.ModifiedFlagsBits,
				OriginalFlags = summaryLight.OriginalFlags,
				SenderCache = summaryLight.SenderCache,
				Subject = summaryLight.Subject,
				ToCache = summaryLight.ToCache,
				UtcDeliveryDate = summaryLight.UtcDeliveryDate,
				Importance = summaryLight.Importance,
				ClientFlags = summaryLight.ClientFlags
			};
		}
	}
}
