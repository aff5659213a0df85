/*
 * Reads and writes the state of a mail being composed as separate metadata values attached to one
 * message summary id. All storage goes through the injected summary metadata service, with each
 * value under its own definition key. Loading composition data rebuilds an object only when its
 * key values are present. Message parts and address group data are each stored as one serialized
 * string in a single column. The loaders turn that string back into a collection through the same
 * SerializedValue property the savers read.
 */
using OfficeSuite.Mail.Core.Collections;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Services
{
    internal class MailMetadataService : IMailMetadataService
    {
        /// <summary>
        /// Backing store for every value this class reads or writes. Each call is keyed by the
        /// summary id plus a metadata definition.
        /// </summary>
        private readonly IMailMessageSummaryMetadataService mailMessageSummaryMetadataService;

        public MailMetadataService(IMailMessageSummaryMetadataService mailMessageSummaryMetadataService)
        {
            this.mailMessageSummaryMetadataService = mailMessageSummaryMetadataService;
        }

        /// <summary>
        /// Reads all eight scalar values first, then decides. It returns null unless the new
        /// message id, its account id, the outgoing account id and the compose type are all
        /// nonzero. For example, new message id 5 and account 2 with outgoing account 0 yields
        /// null, even if reply and draft ids are set.
        /// </summary>
        public ICompositionMetadata LoadMailCompositionMetadata(ulong summaryId)
        {
            MailCompositionMetadata metadata = null;

            int newMessageId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataNewMessageId);
            int newMessageAccountId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataNewMessageAccountId);
            int inReplyOfMessageId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataInReplyOfMessageId);
            int inReplyOfMessageAccountId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataInReplyOfMessageAccountId);
            int outgoingAccountid = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataOutgoingAccountId);
            MailComposeType mailComposeType = mailMessageSummaryMetadataService.GetValue<MailComposeType>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataMailComposeType);
            int lastSavedDraftMessageId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataLastSavedDraftMessageId);
            int lastSavedDraftAccountId = mailMessageSummaryMetadataService.GetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataLastSavedDraftAccountId);

            // The compose type is checked against the zero enum value. The reply and last-draft
            // ids are not checked, so zero is accepted for them.
            if (newMessageId != 0 && newMessageAccountId != 0 && outgoingAccountid != 0 && mailComposeType != 0)
            {
                metadata = new MailCompositionMetadata
                {
                    NewMessageId = newMessageId,
                    NewMessageAccountId = newMessageAccountId,
                    InReplyOfMessageId = inReplyOfMessageId,
                    InReplyOfMessageAccountId = inReplyOfMessageAccountId,
                    OutgoingAccountId = outgoingAccountid,
                    MailComposeType = mailComposeType,
                    LastSavedDraftMessageId = lastSavedDraftMessageId,
                    LastSavedDraftAccountId = lastSavedDraftAccountId
                };
                // Message parts are read only when the metadata is kept, so an incomplete record
                // costs no extra lookup for them.
                SingleColumnAccountMessagePartIdCollection accountMessagePartIds = new SingleColumnAccountMessagePartIdCollection();
                // The stored string is handed to the collection through SerializedValue. This is
                // the same property the save method reads, so both directions must keep the same
                // format.
                accountMessagePartIds.SerializedValue = mailMessageSummaryMetadataService.GetValue<string>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataMessageParts);

                metadata.MessageParts = accountMessagePartIds;
            }
            return metadata;
        }

        /// <summary>
        /// Writes all nine values unconditionally, zeros included, overwriting whatever the summary
        /// held. The write order differs from the load order, but each key is independent, so order
        /// does not matter. MessageParts must be set, since its SerializedValue is read.
        /// </summary>
        public void SaveMailCompositionMetadata(ulong summaryId, ICompositionMetadata compositionMetadata)
        {
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataNewMessageId, compositionMetadata.NewMessageId);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataNewMessageAccountId, compositionMetadata.NewMessageAccountId);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataInReplyOfMessageId, compositionMetadata.InReplyOfMessageId);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataInReplyOfMessageAccountId, compositionMetadata.InReplyOfMessageAccountId);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataOutgoingAccountId, compositionMetadata.OutgoingAccountId);
            mailMessageSummaryMetadataService.SetValue<MailComposeType>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataMailComposeType, compositionMetadata.MailComposeType);
            mailMessageSummaryMetadataService.SetValue<string>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataMessageParts, compositionMetadata.MessageParts.SerializedValue);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataLastSavedDraftMessageId, compositionMetadata.LastSavedDraftMessageId);
            mailMessageSummaryMetadataService.SetValue<int>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataLastSavedDraftAccountId, compositionMetadata.LastSavedDraftAccountId);
        }

        /// <summary>
        /// Returns the collection object itself as the enumerable, built from the one stored
        /// string.
        /// </summary>
        public IEnumerable<MailMessageAddressGroupMetadata> LoadAddressGroupMetadatas(ulong summaryId)
        {
            string serialized = mailMessageSummaryMetadataService.GetValue<string>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataGroupMetadatas);

            return new SingleColumnMailMessageAddressGroupMetadataCollection
            {
                SerializedValue = serialized
            };
        }

        public void SaveAddressGroupMetadatas(ulong summaryId, IEnumerable<MailMessageAddressGroupMetadata> groupMetadatas)
        {
            // Wrapping the caller's items in the collection is what produces the serialized
            // string. The previous group data under this key is replaced, not merged.
            var colection = new SingleColumnMailMessageAddressGroupMetadataCollection(groupMetadatas);
            mailMessageSummaryMetadataService.SetValue<string>(summaryId, MailDbEntityMetadataDefinitions.CompositionDataGroupMetadatas, colection.SerializedValue);
        }
    }
}
