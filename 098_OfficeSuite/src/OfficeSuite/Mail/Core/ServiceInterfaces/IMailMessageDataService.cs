/*
 * Declares the stored-message contract: reading summaries at several levels of detail, moving,
 * copying, flagging and deleting messages, editing their addresses, and importing messages into a
 * folder. Members identify messages, folders and parts by ulong ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailMessageDataService
{
    MailMessageSummary GetMessageSummary(ulong messageId);

    IReadOnlyList<IMailMessageSummaryLight> GetMailMessageSummariesLight(IEnumerable<ulong> ids);

    /// <summary>
    /// Source and destination are both ulong folder ids, so swapping them still compiles;
    /// CopyMessagesTo and CloneMessageSummaries take them in the same order.
    /// </summary>
    void MoveMessagesTo(ulong sourceFolderId, ulong destinationFolderId, IEnumerable<ulong> messageIds);

    void CopyMessagesTo(ulong sourceFolderId, ulong destinationFolderId, IReadOnlyList<ulong> messageIds, bool copyAttachments);

    void MarkAllMessagesAsRead(ulong folderId);

    /// <summary>
    /// Here the id batch comes before the folder id, the reverse of the move and copy methods.
    /// </summary>
    void MarkMessagesAsDeleted(IEnumerable<ulong> messageIds, ulong folderId);

    ulong MoveToDrafts(ulong messageId);

    /// <summary>
    /// SetFlags and ClearFlags each change MailMessageFlags in one direction, while
    /// UpdateClientFlags handles the separate ClientFlags type with both sets in a single call.
    /// </summary>
    void SetFlags(IEnumerable<ulong> messageIds, MailMessageFlags flagsToSet);

    void ClearFlags(IEnumerable<ulong> messageIds, MailMessageFlags flagsToClear);

    MailMessageSummary GetWithAddresses(ulong summaryId);

    MailMessageSummary GetWithAddressesAndBodies(ulong summaryId);

    MailMessageSummary GetWithAddressesAndParts(ulong summaryId);

    IEnumerable<MailMessageSummaryAddress> GetAddresses(ulong messageId, MailMessageSummaryAddressTypes type);

    void DeleteMessage(ulong messageId);

    ulong MoveToOutbox(ulong messageId);

    ulong SetAnsweredFlag(ulong messageId);

    ulong SetForwardedFlag(ulong messageId);

    ulong MarkDraftAsDeleted(ulong draftMessageId);

    void CopyMailMessagePartHeaderAndBody(ulong partId, ulong copiedPartId);

    void DeleteFailedOutboxMessage(ulong messageId);

    ulong GetCount(ulong folderId);

    bool MessageExists(ulong messageId);

    Stream GetMimeMessageStream(ulong messageId);

    void UpdateClientFlags(IEnumerable<ulong> messageIds, ClientFlags flagsToSet, ClientFlags flagsToClear);

    void SaveMessage(MailMessageSummary mailMessage);

    void DeleteMailAddresses(ulong mailMessageId);

    void InsertMailAddress(ulong mailMessageId, MailMessageSummaryAddress address);

    void UpdateMailAddress(ulong mailMessageId, MailMessageSummaryAddress address);

    void UpdateSummary(MailMessageSummary mailSummary);

    IMailMessageSummary SaveStreamAsSummary(Stream contentStream);

    IEnumerable<IMailMessageSummaryLight> GetMailMessageSummariesByFolderId(ulong folderId);

    IEnumerable<IMailMessageSummaryLight> GetUnreadMailMessageSummariesByFolderId(ulong folderId);

    /// <summary>
    /// Ids go in as plain ulongs but results come back keyed by ListItemId, so lookups need that
    /// key type.
    /// </summary>
    Dictionary<ListItemId, IMailMessageSummaryLight> GetMailMessageSummariesData(IReadOnlyList<ulong> uniqueItemIds);

    /// <summary>
    /// Returns one IComparable array per row rather than summary objects; the @ prefix lets where
    /// serve as the parameter name.
    /// </summary>
    List<IComparable[]> GetMailMessageSummaries(SortProperty[] sortProperties, string @where);

    IEnumerable<MailMessageSummary> GetMailMessagesPartial(IReadOnlyList<ulong> ids, IReadOnlyList<MailMessageSummaryColumn> columnsToLoad);

    void CloneMessageSummaries(IEnumerable<MoveMessageMetadata> messageMetadatas, ulong sourceRemoteFolderId, ulong destinationRemoteFolderId);

    IReadOnlyList<MailMessageSummary> GetMailMessageSummaries(IReadOnlyList<ulong> messageIds);

    void ImportMessages(List<MailMessageSummary> mailMessages, ulong destinationFolderId, IProgressReportObserver progressReportObserver);

    IReadOnlyList<string> GetMessageIdsForImport(HashSet<string> existingMessageIds,
        IEnumerable<string> messageIds,
        ulong destinationFolderId);

    /// <summary>
    /// The returned HashSet&lt;string&gt; has the same type as the existingMessageIds parameter of
    /// GetMessageIdsForImport, so it can be passed straight in.
    /// </summary>
    HashSet<string> GetMessageIds(ulong folderId);
}
