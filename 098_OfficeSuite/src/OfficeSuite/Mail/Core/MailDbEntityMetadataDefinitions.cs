/*
 * Static keys for storing a composition's state as metadata on a message summary entity. Each key
 * is a named entry typed by the stored value, and most match a MailCompositionMetadata property.
 */
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Configuration;

namespace OfficeSuite.Mail.Core
{
	public class MailDbEntityMetadataDefinitions
	{
		/// <summary>
		/// All members are static, so an instance carries no state and the definitions are reached
		/// through the class name.
		/// </summary>
		public MailDbEntityMetadataDefinitions()
		{ }

		/// <summary>
		/// Ids and account ids are stored as separate int entries, so a reader must load both
		/// halves of a pair to identify a message.
		/// </summary>
		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataNewMessageId =
			new("composition_data_new_message_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataNewMessageAccountId =
			new("composition_data_new_message_account_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataInReplyOfMessageId =
			new("composition_data_in_reply_of_message_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataInReplyOfMessageAccountId =
			new("composition_data_in_reply_of_message_account_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataOutgoingAccountId =
			new("composition_data_outgoing_account_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, MailComposeType> CompositionDataMailComposeType =
			new("composition_data_mail_compose_type", false);

		/// <summary>
		/// This is stored as a string, whereas MailCompositionMetadata.MessageParts is a
		/// SingleColumnAccountMessagePartIdCollection, so saving and loading must convert between
		/// the two.
		/// </summary>
		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, string> CompositionDataMessageParts =
			new("composition_data_message_parts", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataLastSavedDraftMessageId =
			new("composition_data_last_saved_draft_message_id", false);

		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, int> CompositionDataLastSavedDraftAccountId =
			new("composition_data_last_saved_draft_account_id", false);

		/// <summary>
		/// This has no matching property in MailCompositionMetadata. Renaming any key string in
		/// this class changes which stored entries are found.
		/// </summary>
		public readonly static DbEntityMetadataDefinition<MailMessageSummaryMetadata, string> CompositionDataGroupMetadatas =
			new("composition_data_group_metadatas", false);
	}
}
