using MailKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
	public static class FlagsHelper
	{
		static Dictionary<string, MailMessageFlags> mailMessageFlagsMap;
		static Dictionary<string, MailMessageFlags> MailMessageFlagsMap
		{
			get
			{
				// Built lazily without locking, so two threads may both build it; both results are
				// identical.
				if (mailMessageFlagsMap == null)
				{
					// Keys are each flag's description; two flags sharing a description would make
					// ToDictionary throw.
					mailMessageFlagsMap = ((MailMessageFlags[])Enum.GetValues(typeof(MailMessageFlags)))
						.ToDictionary(x => x.GetDescription(), x => x);
				}

				return mailMessageFlagsMap;
			}
		}

		/// <summary>
		/// The flags that can be SET will be included in the enum value.
		/// </summary>
		/// <param name="messageFlags">MailKit MessageFlags</param>
		/// <param name="keywords">The mime keywords of the email.</param>
		/// <returns>OSM Flags</returns>
		public static MailMessageFlags ConvertToOsmFlags(this MessageFlags? messageFlags, ISet<string> keywords)
		{
			MailMessageFlags mailMessageFlags = MailMessageFlags.None;

			if (messageFlags != null)
			{
				// A direct cast, so MailMessageFlags must share bit values with MailKit's
				// MessageFlags.
				mailMessageFlags = (MailMessageFlags)messageFlags.Value;
			}

			if (keywords != null && keywords.Count > 0 )
			{
				foreach(string keyword in keywords)
				{
					// Keywords whose text matches no flag description are skipped.
					if (MailMessageFlagsMap.ContainsKey(keyword))
					{
						mailMessageFlags |= MailMessageFlagsMap[keyword];
					}
				}
			}

			return mailMessageFlags;
		}

		/// <summary>
		/// This method is used to detect which flags have to be SET on the new MessageFlags mailkit flag, if it does not exist
		/// it must be added as category which will be set on the mail message through keywords mechanism.
		/// Bear in mind that there are some flags that have the same value as some keywords and that are important for the mechanism,
		/// so when they are to be transfered to mailkit flags, they will be ignored, and the existing ones will be kept.
		/// </summary>
		/// <param name="mailMessageFlags">OSM Flags</param>
		/// <returns>MailKit flags, and String hash set of categories.</returns>
		public static (MessageFlags, HashSet<string>) ConvertToMailKitFlags(MailMessageFlags mailMessageFlags)
		{
			MessageFlags messageFlags = MessageFlags.None;
			HashSet<string> categories = new HashSet<string>();

			// Only the five settable bits are passed on as MailKit flags; for example,
			// Seen|Flagged plus a keyword flag sends Seen|Flagged.
			messageFlags = (MessageFlags)(mailMessageFlags & SettableFlags);

			// Exclude the ones that we have ignored earlier that MailKit set. Those must be kept from their original value.
			foreach(MailMessageFlags parsedMailMessageFlag in (mailMessageFlags & ~SettableFlags)
				.GetFlagValues())
			{
				categories.Add(parsedMailMessageFlag.GetDescription());
			}

			return (messageFlags, categories);
		}

		static readonly MailMessageFlags SettableFlags =
			MailMessageFlags.Answered |
			MailMessageFlags.Deleted |
			MailMessageFlags.Draft |
			MailMessageFlags.Flagged |
			MailMessageFlags.Seen;
	}
}
