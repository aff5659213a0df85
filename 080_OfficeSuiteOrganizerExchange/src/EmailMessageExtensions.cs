/*
 * Applies and removes mail state bits on an EWS EmailMessage object. Seen maps to IsRead and
 * Flagged to the item's Flag status. Answered and Forwarded both write the same three extended
 * properties: last verb, its UTC time and icon index. ClearFlags undoes these, but it leaves the
 * shared reply/forward properties in place while combinedFlags still holds either bit. Changes are
 * made only on the passed object.
 */
using System;

using Microsoft.Exchange.WebServices.Data;

using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Exchange.Helpers;

internal static class EmailMessageExtensions
{
	public static void SetFlags(this EmailMessage emailMessage, MailMessageFlags flagsToSet)
	{
		if (flagsToSet.HasFlag(MailMessageFlags.Seen))
		{
			emailMessage.IsRead = true;
		}

		if (flagsToSet.HasFlag(MailMessageFlags.Flagged))
		{
			emailMessage.Flag = new Flag()
			{
				FlagStatus = ItemFlagStatus.Flagged,
			};
		}

		if (flagsToSet.HasFlag(MailMessageFlags.Answered))
		{
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTED,
				PR_LAST_VERB_EXECUTED.EXCHIVERB_REPLYTOSENDER);
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTION_TIME,
				DateTime.UtcNow);
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_ICON_INDEX,
				PR_ICON_INDEX.ICON_REPLIED);
		}

		// When both Answered and Forwarded are set, this block runs after the reply block and
		// overwrites the same three properties, so the message ends up marked as forwarded.
		if (flagsToSet.HasFlag(MailMessageFlags.Forwarded))
		{
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTED,
				PR_LAST_VERB_EXECUTED.EXCHIVERB_FORWARD);
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTION_TIME,
				DateTime.UtcNow);
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_ICON_INDEX,
				PR_ICON_INDEX.ICON_FORWARDED);
		}
	}

	public static void ClearFlags(
		this EmailMessage emailMessage,
		MailMessageFlags flagsToClear,
		MailMessageFlags combinedFlags)
	{
		if (flagsToClear.HasFlag(MailMessageFlags.Seen))
		{
			emailMessage.IsRead = false;
		}

		if (flagsToClear.HasFlag(MailMessageFlags.Flagged))
		{
			emailMessage.Flag = new Flag()
			{
				FlagStatus = ItemFlagStatus.NotFlagged,
			};
		}

		// Answered and Forwarded share one set of properties, so they are removed only when
		// combinedFlags keeps neither bit. For example, clearing Answered while combinedFlags
		// still has Forwarded leaves all three properties untouched.
		var shouldClearRepliedFlag = flagsToClear.HasFlag(MailMessageFlags.Answered) ||
									 flagsToClear.HasFlag(MailMessageFlags.Forwarded);
		var checkForRepliedFlag = combinedFlags.HasFlag(MailMessageFlags.Answered) ||
								  combinedFlags.HasFlag(MailMessageFlags.Forwarded);
		if (shouldClearRepliedFlag && !checkForRepliedFlag)
		{
			emailMessage.RemoveExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTED);
			emailMessage.RemoveExtendedProperty(ExchangeHelper.PR_LAST_VERB_EXECUTION_TIME);
			// The icon index is reset to the default value rather than removed like the other two
			// properties.
			emailMessage.SetExtendedProperty(ExchangeHelper.PR_ICON_INDEX, PR_ICON_INDEX.ICON_DEFAULT);
		}
	}
}
