/*
 * Settable data about a message being composed: its own ids, the message it replies to, the
 * sending account, the compose type, its parts and the last saved draft. Message ids are paired
 * with account ids.
 */
using OfficeSuite.Mail.Core.Collections;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core
{
	public class MailCompositionMetadata : ICompositionMetadata
	{
		public int NewMessageId { get; set; }

		public int NewMessageAccountId { get; set; }

		public int InReplyOfMessageId { get; set; }

		public int InReplyOfMessageAccountId { get; set; }

		public int OutgoingAccountId { get; set; }

		public MailComposeType MailComposeType { get; set; }

		public SingleColumnAccountMessagePartIdCollection MessageParts { get; set; }

		public int LastSavedDraftMessageId { get; set; }

		public int LastSavedDraftAccountId { get; set; }
	}
}
