/*
 * Declares the storage contract for mail message summaries, joining a generic data repository and
 * an observable repository over the same entity and column enum with folder-scoped queries,
 * counts, deletions and two change events. Most members take a folder id as a ulong and return
 * read-only lists, hash sets or counts.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

/// <summary>
/// Both base interfaces share the MailMessageSummary and MailMessageSummaryColumn type arguments,
/// so one implementation serves both plain and observable access.
/// </summary>
public interface IMailMessageSummaryRepository : IDataRepository<MailMessageSummary, MailMessageSummaryColumn>, IObservableDataRepository<MailMessageSummary, MailMessageSummaryColumn>
{
    event EventHandler<DataItemIdsEventArgs> NewMailMessagesCreated;
    /// <summary>
    /// Unlike the creation event, which carries id-based event args, this event hands subscribers
    /// the removed summary objects themselves.
    /// </summary>
    event EventHandler<IReadOnlyList<MailMessageSummary>> RemovedItems;

    bool DoesFolderHasPendingModifications(ulong folderId);

    ulong GetCountByFolderId(ulong folderId);

    ulong GetCountByRemoteFolderId(ulong folderId);

    IReadOnlyList<MailMessageSummary> GetMessagesForAppend(ulong folderId);

    IReadOnlyList<string> GetDeletedRemoteMessageUniqueIds(ulong folderId);

    bool MessageExists(ulong messageId);

    IReadOnlyList<MailMessageSummary> GetUnreadMessagesByFolderId(ulong folderId);

    /// <summary>
    /// The second argument is an exclusion list of message ids within the given folder.
    /// </summary>
    IReadOnlyList<MailMessageSummary> GetMessagesByFolderAndNotIn(ulong folderId, IReadOnlyList<ulong> messageIds);

    void DeleteAllMessageSummariesInFolder(ulong folderId);

    IReadOnlyList<MailMessageSummary> FindRemoteMessagesIn(IReadOnlyList<ulong> messageIds);

    IReadOnlyList<MailMessageSummary> FindRemoteMessagesInFolder(ulong folderId, IReadOnlyList<ulong> messageIds);

    IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithModifiedSetFlags(ulong folderId);

    IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithModifiedClearFlags(ulong folderId);

    IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithClientFlags(ulong remoteFolderId, ClientFlags flag);

    void DeleteLocalMessages(ulong folderId);

    IReadOnlyList<string> GetRemoteMessageUniqueIds(ulong folderId);

    IReadOnlyList<MailMessageSummary> GetRemoteMessagesByUniqueIds(ulong folderId, IReadOnlyList<string> uniqueIds);

    IReadOnlyList<MailMessageSummary> GetMessagesWithDuplicateUniqueIdsByFolder(ulong remoteFolderId);

    void ResetMessageFolderIdsToRemote();

    void DeleteCopiedMessagesWithoutUniqueId();

    /// <summary>
    /// Each returned row is an array of IComparable values, and the filter arrives as a plain
    /// string.
    /// </summary>
    List<IComparable[]> GetMailMessageSummaries(SortProperty[] sortProperties, string where);

    /// <summary>
    /// The caller supplies the subject normalization as a delegate, so the repository does not fix
    /// how subjects are normalized.
    /// </summary>
    IReadOnlyList<ImmutableMailMessageSummary> GetImmutableMailMessageSummaries(IReadOnlyList<ulong> excludedFolderIds, Func<string, string> normalizedSubjectFactory);

    /// <summary>
    /// This overload also takes summary ids, alongside the same folder exclusions and delegate.
    /// </summary>
    IReadOnlyList<ImmutableMailMessageSummary> GetImmutableMailMessageSummaries(IReadOnlyList<ulong> summaryIds, IReadOnlyList<ulong> excludedFolderIds, Func<string, string> normalizedSubjectFactory);

    IReadOnlyList<ulong> GetDirtyFolderIds();

    /// <summary>
    /// Maps a column enum value to its storage column name.
    /// </summary>
    string GetColumnName(MailMessageSummaryColumn folderColumn);

    HashSet<string> GetRemoteMessageUniqueIdsByMessageId(string messageId, ulong folderId);

    HashSet<string> GetMessageIdsByFolderId(ulong folderId);

    IReadOnlyDictionary<string, string> GetRemoteIdSyncKeyMapByFolderId(ulong folderId);

    IReadOnlyList<ulong> GetRemoteMessageIdsByFolderId(ulong folderId);
}
