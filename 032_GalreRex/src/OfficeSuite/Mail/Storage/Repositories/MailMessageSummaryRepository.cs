using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Storage.Repositories;

/// <summary>
/// The MailMessageSummary table of a mail account. Every write tells, in its transaction, how many unread messages
/// each folder gained or lost, so the folder counts stay in step with the summaries.
/// </summary>
[AutoGenerateRepository("MailMessageSummary")]
public class MailMessageSummaryRepository : ObservableDataRepository<MailMessageSummary, MailMessageSummaryColumn>, IMailMessageSummaryRepository
{
    /// <summary>
    /// The combined flags of a row, as MailItemFlagsHelper.CalculateCombinedFlags works them out.
    /// </summary>
    private const string CombinedFlagsSql = "((OriginalFlags | (ModifiedFlagsBits & 65535)) & ~((ModifiedFlagsBits >> 16) & 65535))";
    private const string PendingModificationsSql = "(ModifiedFlagsBits <> 0 OR Append <> 0 OR FolderId <> RemoteFolderId)";
    private const string RemoteSql = "RemoteId IS NOT NULL";

    private static readonly MailMessageSummaryColumn[] unreadCountColumns =
        [MailMessageSummaryColumn.FolderId, MailMessageSummaryColumn.OriginalFlags, MailMessageSummaryColumn.ModifiedFlagsBits];

    private readonly FolderRepository folders;
    private readonly Account account;
    private Dictionary<MailMessageSummaryColumn, int> columnToIndexMap;

    public event EventHandler<FolderUnreadCountChangedEventArgs> FolderUnreadCountChanged;

    public event EventHandler<DataItemIdsEventArgs> NewMailMessagesCreated;

    public event EventHandler<IReadOnlyList<MailMessageSummary>> RemovedItems;

    public MailMessageSummaryRepository(DataContext dataContext, FolderRepository folders, Account account)
        : base(dataContext, DataRepositoryOptions.ReturnGeneratedIds | DataRepositoryOptions.UseReadCache)
    {
        this.folders = folders;
        this.account = account;
    }

    public new bool CacheEnabled => base.CacheEnabled;

    public void RemoveFromCache(IEnumerable<ulong> ids) => base.RemoveFromCache(ids.ToList());

    #region Unread counts

    private static bool IsUnread(MailMessageSummary summary) => !summary.CombinedFlags.HasFlag(MailMessageFlags.Seen);

    private static void CountUnread(Dictionary<ulong, long> changes, IEnumerable<MailMessageSummary> summaries, int sign)
    {
        foreach (var summary in summaries.Where(IsUnread))
        {
            changes.TryGetValue(summary.FolderId, out long change);
            changes[summary.FolderId] = change + sign;
        }
    }

    private void RaiseFolderUnreadCountChanged(Dictionary<ulong, long> changes)
    {
        var nonZero = changes.Where(change => change.Value != 0).ToDictionary(change => change.Key, change => change.Value);
        if (nonZero.Count > 0)
        {
            FolderUnreadCountChanged?.Invoke(this, new FolderUnreadCountChangedEventArgs(nonZero));
        }
    }

    protected override void OnAddedItemsInTransaction(IReadOnlyList<MailMessageSummary> items)
    {
        base.OnAddedItemsInTransaction(items);
        var changes = new Dictionary<ulong, long>();
        CountUnread(changes, items, 1);
        RaiseFolderUnreadCountChanged(changes);
    }

    protected override void OnAddedItemsCommitted(IReadOnlyList<MailMessageSummary> items)
    {
        base.OnAddedItemsCommitted(items);
        NewMailMessagesCreated?.Invoke(this, new DataItemIdsEventArgs(SelectIds(items)));
    }

    /// <summary>
    /// The folder and flags of the changed rows are read before the update, so the counts can move from the old
    /// state to the new one.
    /// </summary>
    protected override void OnModifyingItemsInTransaction(Dictionary<ulong, List<ColumnValue<MailMessageSummaryColumn>>> values, Dictionary<MailMessageSummaryColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<MailMessageSummaryColumn, List<ulong>> groupIdsByColumn, out object context)
    {
        base.OnModifyingItemsInTransaction(values, groupValuesByColumn, groupIdsByColumn, out context);
        context = unreadCountColumns.Any(groupValuesByColumn.ContainsKey) ? FindPartial(values.Keys.ToList(), unreadCountColumns) : null;
    }

    protected override void OnModifedItemsInTransaction(Dictionary<ulong, List<ColumnValue<MailMessageSummaryColumn>>> groupByItemId, Dictionary<MailMessageSummaryColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<MailMessageSummaryColumn, List<ulong>> groupIdsByColumn, object context)
    {
        base.OnModifedItemsInTransaction(groupByItemId, groupValuesByColumn, groupIdsByColumn, context);
        if (context is IReadOnlyList<MailMessageSummary> before)
        {
            var changes = new Dictionary<ulong, long>();
            CountUnread(changes, before, -1);
            CountUnread(changes, FindPartial(before.Select(summary => summary.Id).ToList(), unreadCountColumns), 1);
            RaiseFolderUnreadCountChanged(changes);
        }
    }

    protected override void OnRemovingItemsInTransaction(IReadOnlyList<MailMessageSummary> items, out IReadOnlyList<ulong> ids, out object context)
    {
        base.OnRemovingItemsInTransaction(items, out ids, out context);
        context = Find(ids);
    }

    protected override void OnRemovedItemsInTransaction(IReadOnlyList<ulong> ids, object context)
    {
        base.OnRemovedItemsInTransaction(ids, context);
        var changes = new Dictionary<ulong, long>();
        CountUnread(changes, (IReadOnlyList<MailMessageSummary>)context, -1);
        RaiseFolderUnreadCountChanged(changes);
    }

    protected override void OnRemovedItemsCommitted(IReadOnlyList<ulong> ids, object context)
    {
        base.OnRemovedItemsCommitted(ids, context);
        RemovedItems?.Invoke(this, (IReadOnlyList<MailMessageSummary>)context);
    }

    #endregion

    #region Queries

    /// <summary>
    /// Runs a SELECT whose first column is a value of type <typeparamref name="TValue"/>; every value goes in as a
    /// parameter.
    /// </summary>
    private List<TValue> SelectValues<TValue>(string sql, params object[] parameters) => Read(executionContext =>
    {
        var values = new List<TValue>();
        using DataCommand command = CreateCommand(executionContext, sql, parameters.Length);
        for (int i = 0; i < parameters.Length; i++)
        {
            command.SetParameter(i, parameters[i]);
        }

        using IDataReader reader = executionContext.ExecuteReader(command);
        while (reader.Read())
        {
            values.Add(reader.IsDBNull(0) ? default : (TValue)Convert.ChangeType(reader.GetValue(0), typeof(TValue)));
        }

        return values;
    });

    private static string Parameter(int index) => DataCommand.GetParameterName(index);

    private static string InList(int first, int count) => "(" + string.Join(", ", Enumerable.Range(first, count).Select(Parameter)) + ")";

    private IReadOnlyList<ulong> FindIdsWhere(string where, params object[] parameters)
        => SelectValues<ulong>($"SELECT Id FROM {TableName} WHERE {where};", parameters);

    private IReadOnlyList<MailMessageSummary> FindWhere(string where, params object[] parameters) => Find(FindIdsWhere(where, parameters));

    private void DeleteWhere(string where, params object[] parameters) => Delete(FindWhere(where, parameters));

    private static object[] With(object first, IEnumerable<object> rest) => new[] { first }.Concat(rest).ToArray();

    public bool DoesFolderHasPendingModifications(ulong folderId)
        => FindIdsWhere($"FolderId = {Parameter(0)} AND {PendingModificationsSql} LIMIT 1", folderId).Count > 0;

    public ulong GetCountByFolderId(ulong folderId) => SelectValues<ulong>($"SELECT COUNT(*) FROM {TableName} WHERE FolderId = {Parameter(0)};", folderId)[0];

    public ulong GetCountByRemoteFolderId(ulong folderId) => SelectValues<ulong>($"SELECT COUNT(*) FROM {TableName} WHERE RemoteFolderId = {Parameter(0)};", folderId)[0];

    public IReadOnlyList<MailMessageSummary> GetMessagesForAppend(ulong folderId) => FindWhere($"FolderId = {Parameter(0)} AND Append <> 0", folderId);

    public IReadOnlyList<string> GetDeletedRemoteMessageUniqueIds(ulong folderId)
        => SelectValues<string>($"SELECT RemoteId FROM {TableName} WHERE RemoteFolderId = {Parameter(0)} AND {RemoteSql} AND ({CombinedFlagsSql} & {Parameter(1)}) <> 0;", folderId, (int)MailMessageFlags.Deleted);

    public bool MessageExists(ulong messageId) => FindIdsWhere($"Id = {Parameter(0)}", messageId).Count > 0;

    public IReadOnlyList<MailMessageSummary> GetUnreadMessagesByFolderId(ulong folderId)
        => FindWhere($"FolderId = {Parameter(0)} AND ({CombinedFlagsSql} & {Parameter(1)}) = 0", folderId, (int)MailMessageFlags.Seen);

    public IReadOnlyList<MailMessageSummary> GetMessagesByFolderAndNotIn(ulong folderId, IReadOnlyList<ulong> messageIds)
        => FindWhere($"FolderId = {Parameter(0)} AND Id NOT IN {InList(1, messageIds.Count)}", With(folderId, messageIds.Cast<object>()));

    public void DeleteAllMessageSummariesInFolder(ulong folderId) => DeleteWhere($"FolderId = {Parameter(0)}", folderId);

    public IReadOnlyList<MailMessageSummary> FindRemoteMessagesIn(IReadOnlyList<ulong> messageIds) => Find(messageIds).Where(m => m.RemoteId != null).ToList();

    public IReadOnlyList<MailMessageSummary> FindRemoteMessagesInFolder(ulong folderId, IReadOnlyList<ulong> messageIds)
        => FindRemoteMessagesIn(messageIds).Where(m => m.RemoteFolderId == folderId).ToList();

    public IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithModifiedSetFlags(ulong folderId)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND {RemoteSql} AND (ModifiedFlagsBits & 65535) <> 0", folderId);

    public IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithModifiedClearFlags(ulong folderId)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND {RemoteSql} AND ((ModifiedFlagsBits >> 16) & 65535) <> 0", folderId);

    public IReadOnlyList<MailMessageSummary> GetRemoteMessagesWithClientFlags(ulong remoteFolderId, ClientFlags flag)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND {RemoteSql} AND (ClientFlags & {Parameter(1)}) <> 0", remoteFolderId, (long)flag);

    public void DeleteLocalMessages(ulong folderId) => DeleteWhere($"FolderId = {Parameter(0)} AND RemoteId IS NULL", folderId);

    public IReadOnlyList<string> GetRemoteMessageUniqueIds(ulong folderId)
        => SelectValues<string>($"SELECT RemoteId FROM {TableName} WHERE RemoteFolderId = {Parameter(0)} AND {RemoteSql};", folderId);

    public IReadOnlyList<MailMessageSummary> GetRemoteMessagesByUniqueIds(ulong folderId, IReadOnlyList<string> uniqueIds)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND RemoteId IN {InList(1, uniqueIds.Count)}", With(folderId, uniqueIds));

    public IReadOnlyList<MailMessageSummary> GetMessagesWithDuplicateUniqueIdsByFolder(ulong remoteFolderId)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND RemoteId IN (SELECT RemoteId FROM {TableName} WHERE RemoteFolderId = {Parameter(0)} AND {RemoteSql} GROUP BY RemoteId HAVING COUNT(*) > 1)", remoteFolderId);

    /// <summary>
    /// Moves the remote messages that were moved here but not on the server back to their server folder.
    /// </summary>
    public void ResetMessageFolderIdsToRemote()
    {
        var moved = FindWhere($"{RemoteSql} AND FolderId <> RemoteFolderId");
        foreach (var summary in moved)
        {
            summary.FolderId = summary.RemoteFolderId;
        }

        Update(moved);
    }

    public void DeleteCopiedMessagesWithoutUniqueId() => DeleteWhere("CopyOf IS NOT NULL AND RemoteId IS NULL");

    /// <summary>
    /// One row a message: the values of the sort properties, in their order. The where text is the list's filter
    /// (as the query builder of the message list writes it) and goes into the SQL as it is.
    /// </summary>
    public List<IComparable[]> GetMailMessageSummaries(SortProperty[] sortProperties, string where)
    {
        var sql = new StringBuilder("SELECT ");
        sql.Append(string.Join(", ", sortProperties.Select(property => GetSortColumnSql(property.Type))));
        sql.Append(" FROM ").Append(TableName);
        if (!string.IsNullOrWhiteSpace(where))
        {
            sql.Append(" WHERE ").Append(where);
        }

        return Read(executionContext =>
        {
            var rows = new List<IComparable[]>();
            using DataCommand command = CreateCommand(executionContext, sql.Append(';').ToString());
            using IDataReader reader = executionContext.ExecuteReader(command);
            while (reader.Read())
            {
                var row = new IComparable[sortProperties.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = ReadSortValue(reader, i, sortProperties[i].Type);
                }

                rows.Add(row);
            }

            return rows;
        });
    }

    private static string GetSortColumnSql(SortPropertyType type) => type switch
    {
        SortPropertyType.UniqueId or SortPropertyType.Id => "Id",
        SortPropertyType.ReceivedDate => "UtcDeliveryDate",
        SortPropertyType.Size => "Size",
        SortPropertyType.Subject => "Subject",
        SortPropertyType.From => "SenderCache",
        SortPropertyType.To => "ToCache",
        SortPropertyType.Unread => $"({CombinedFlagsSql} & {(int)MailMessageFlags.Seen}) = 0",
        SortPropertyType.Flagged => $"({CombinedFlagsSql} & {(int)MailMessageFlags.Flagged}) <> 0",
        SortPropertyType.Importance => "Importance",
        SortPropertyType.HasAttachments => "AttachmentsCount > 0",
        SortPropertyType.IsDraft => $"({CombinedFlagsSql} & {(int)MailMessageFlags.Draft}) <> 0",
        _ => throw new NotSupportedException($"Messages are not sorted by {type}."),
    };

    private IComparable ReadSortValue(IDataReader reader, int i, SortPropertyType type) => type switch
    {
        SortPropertyType.UniqueId or SortPropertyType.Id => new ListItemId(account, (int)reader.GetInt64(i)),
        SortPropertyType.ReceivedDate => new DateTime(reader.GetInt64(i), DateTimeKind.Utc),
        SortPropertyType.Size => (ulong)reader.GetInt64(i),
        SortPropertyType.Subject or SortPropertyType.From or SortPropertyType.To => reader.IsDBNull(i) ? string.Empty : reader.GetString(i),
        SortPropertyType.Importance => (MailImportance)reader.GetInt32(i),
        _ => reader.GetInt64(i) != 0,
    };

    public IReadOnlyList<ImmutableMailMessageSummary> GetImmutableMailMessageSummaries(IReadOnlyList<ulong> excludedFolderIds, Func<string, string> normalizedSubjectFactory)
        => GetImmutableMailMessageSummaries($"FolderId NOT IN {InList(0, excludedFolderIds.Count)}", excludedFolderIds.Cast<object>().ToArray(), normalizedSubjectFactory);

    public IReadOnlyList<ImmutableMailMessageSummary> GetImmutableMailMessageSummaries(IReadOnlyList<ulong> summaryIds, IReadOnlyList<ulong> excludedFolderIds, Func<string, string> normalizedSubjectFactory)
        => GetImmutableMailMessageSummaries($"Id IN {InList(0, summaryIds.Count)} AND FolderId NOT IN {InList(summaryIds.Count, excludedFolderIds.Count)}",
            summaryIds.Concat(excludedFolderIds).Cast<object>().ToArray(), normalizedSubjectFactory);

    /// <summary>
    /// References are stored as one string of message ids separated by white space.
    /// </summary>
    private IReadOnlyList<ImmutableMailMessageSummary> GetImmutableMailMessageSummaries(string where, object[] parameters, Func<string, string> normalizedSubjectFactory) => Read(executionContext =>
    {
        var summaries = new List<ImmutableMailMessageSummary>();
        using DataCommand command = CreateCommand(executionContext, $"SELECT Id, Subject, MessageId, [References], InReplyTo, ThreadUid FROM {TableName} WHERE {where};", parameters.Length);
        for (int i = 0; i < parameters.Length; i++)
        {
            command.SetParameter(i, parameters[i]);
        }

        using IDataReader reader = executionContext.ExecuteReader(command);
        while (reader.Read())
        {
            string GetString(int i) => reader.IsDBNull(i) ? null : reader.GetString(i);
            summaries.Add(new ImmutableMailMessageSummary((ulong)reader.GetInt64(0), GetString(1), GetString(2),
                GetString(3)?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), GetString(4), GetString(5), normalizedSubjectFactory));
        }

        return summaries;
    });

    public IReadOnlyList<ulong> GetDirtyFolderIds() => SelectValues<ulong>($"SELECT DISTINCT FolderId FROM {TableName} WHERE {PendingModificationsSql};");

    public string GetColumnName(MailMessageSummaryColumn folderColumn) => FieldsToColumnNameMap[folderColumn];

    public HashSet<string> GetRemoteMessageUniqueIdsByMessageId(string messageId, ulong folderId)
        => new(SelectValues<string>($"SELECT RemoteId FROM {TableName} WHERE MessageId = {Parameter(0)} AND RemoteFolderId = {Parameter(1)} AND {RemoteSql};", messageId, folderId));

    public HashSet<string> GetMessageIdsByFolderId(ulong folderId)
        => new(SelectValues<string>($"SELECT MessageId FROM {TableName} WHERE FolderId = {Parameter(0)} AND MessageId IS NOT NULL;", folderId));

    public IReadOnlyDictionary<string, string> GetRemoteIdSyncKeyMapByFolderId(ulong folderId)
        => FindWhere($"RemoteFolderId = {Parameter(0)} AND {RemoteSql}", folderId).GroupBy(m => m.RemoteId).ToDictionary(g => g.Key, g => g.First().RemoteVersionId);

    public IReadOnlyList<ulong> GetRemoteMessageIdsByFolderId(ulong folderId) => FindIdsWhere($"RemoteFolderId = {Parameter(0)} AND {RemoteSql}", folderId);

    #endregion

    #region Mapping

    protected override Dictionary<MailMessageSummaryColumn, int> ColumnToIndexMap => columnToIndexMap ??= Enum.GetValues(typeof(MailMessageSummaryColumn)).Cast<MailMessageSummaryColumn>()
        .Select((column, index) => (column, index)).ToDictionary(pair => pair.column, pair => pair.index);

    protected override ulong GetColumnValue(MailMessageSummaryColumn column) => (ulong)column;

    protected override MailMessageSummaryColumn GetColumnByValue(ulong column) => (MailMessageSummaryColumn)column;

    protected override string TableName => "MailMessageSummary";

    /// <summary>
    /// Dates are stored as ticks (UTC), as the query language compares them.
    /// </summary>
    protected override MailMessageSummary CreateItem<TDataReader>(ulong id, TDataReader r)
    {
        string GetString(int i) => r.IsDBNull(i) ? null : r.GetString(i);
        ulong? GetULong(int i) => r.IsDBNull(i) ? null : (ulong?)r.GetInt64(i);
        var summary = new MailMessageSummary(r.GetBoolean(1), GetULong(2), GetString(3), GetString(4), GetString(5), GetString(6), GetString(7),
            (ulong)r.GetInt64(8), (ulong)r.GetInt64(9), GetString(10) ?? string.Empty, GetString(11) ?? string.Empty, GetString(12) ?? string.Empty,
            new DateTime(r.GetInt64(13), DateTimeKind.Utc), new DateTime(r.GetInt64(14), DateTimeKind.Utc), (MailImportance)r.GetInt32(15),
            (ulong)r.GetInt64(16), (MailMessageFlags)r.GetInt32(17), r.GetInt32(18), r.GetInt32(19), (ClientFlags)r.GetInt64(20), GetString(21),
            GetULong(22), GetString(23)) { Account = account };
        SetId(summary, id);
        return summary;
    }

    protected override Dictionary<MailMessageSummaryColumn, string> CreateMap() => ColumnToIndexMap.Keys.ToDictionary(column => column, column => column.ToString());

    protected override object GetValue(MailMessageSummary item, MailMessageSummaryColumn field) => field switch
    {
        MailMessageSummaryColumn.Append => item.Append,
        MailMessageSummaryColumn.CopyOf => (object)item.CopyOf ?? DBNull.Value,
        MailMessageSummaryColumn.RemoteId => (object)item.RemoteId ?? DBNull.Value,
        MailMessageSummaryColumn.MessageId => (object)item.MessageId ?? DBNull.Value,
        MailMessageSummaryColumn.References => (object)item.References ?? DBNull.Value,
        MailMessageSummaryColumn.InReplyTo => (object)item.InReplyTo ?? DBNull.Value,
        MailMessageSummaryColumn.ContentPreview => (object)item.ContentPreview ?? DBNull.Value,
        MailMessageSummaryColumn.FolderId => item.FolderId,
        MailMessageSummaryColumn.RemoteFolderId => item.RemoteFolderId,
        MailMessageSummaryColumn.Subject => item.Subject,
        MailMessageSummaryColumn.SenderCache => item.SenderCache,
        MailMessageSummaryColumn.ToCache => item.ToCache,
        MailMessageSummaryColumn.UtcDate => item.UtcDate.Ticks,
        MailMessageSummaryColumn.UtcDeliveryDate => item.UtcDeliveryDate.Ticks,
        MailMessageSummaryColumn.Importance => (int)item.Importance,
        MailMessageSummaryColumn.Size => item.Size,
        MailMessageSummaryColumn.OriginalFlags => (int)item.OriginalFlags,
        MailMessageSummaryColumn.ModifiedFlagsBits => item.ModifiedFlagsBits,
        MailMessageSummaryColumn.AttachmentsCount => item.AttachmentsCount,
        MailMessageSummaryColumn.ClientFlags => (long)item.ClientFlags,
        MailMessageSummaryColumn.ThreadUid => (object)item.ThreadUid ?? DBNull.Value,
        MailMessageSummaryColumn.GmailMessageId => (object)item.GmailMessageId ?? DBNull.Value,
        MailMessageSummaryColumn.RemoteVersionId => (object)item.RemoteVersionId ?? DBNull.Value,
        _ => throw new NotImplementedException($"Unsupported type {nameof(MailMessageSummaryColumn)}.{field}"),
    };

    protected override void Set(MailMessageSummary item, in ColumnValue<MailMessageSummaryColumn> value)
    {
        object v = value.Value is DBNull ? null : value.Value;
        switch (value.Column)
        {
            case MailMessageSummaryColumn.Id: throw new InvalidOperationException($"Setting {nameof(MailMessageSummaryColumn)}.{MailMessageSummaryColumn.Id} is forbidden.");
            case MailMessageSummaryColumn.Append: item.Append = (bool)v; return;
            case MailMessageSummaryColumn.CopyOf: item.CopyOf = (ulong?)v; return;
            case MailMessageSummaryColumn.RemoteId: item.RemoteId = (string)v; return;
            case MailMessageSummaryColumn.MessageId: item.MessageId = (string)v; return;
            case MailMessageSummaryColumn.References: item.References = (string)v; return;
            case MailMessageSummaryColumn.InReplyTo: item.InReplyTo = (string)v; return;
            case MailMessageSummaryColumn.ContentPreview: item.ContentPreview = (string)v; return;
            case MailMessageSummaryColumn.FolderId: item.FolderId = (ulong)v; return;
            case MailMessageSummaryColumn.RemoteFolderId: item.RemoteFolderId = (ulong)v; return;
            case MailMessageSummaryColumn.Subject: item.Subject = (string)v; return;
            case MailMessageSummaryColumn.SenderCache: item.SenderCache = (string)v; return;
            case MailMessageSummaryColumn.ToCache: item.ToCache = (string)v; return;
            case MailMessageSummaryColumn.UtcDate: item.UtcDate = (DateTime)v; return;
            case MailMessageSummaryColumn.UtcDeliveryDate: item.UtcDeliveryDate = (DateTime)v; return;
            case MailMessageSummaryColumn.Importance: item.Importance = (MailImportance)v; return;
            case MailMessageSummaryColumn.Size: item.Size = (ulong)v; return;
            case MailMessageSummaryColumn.OriginalFlags: item.OriginalFlags = (MailMessageFlags)v; return;
            case MailMessageSummaryColumn.ModifiedFlagsBits: item.ModifiedFlagsBits = (int)v; return;
            case MailMessageSummaryColumn.AttachmentsCount: item.AttachmentsCount = (int)v; return;
            case MailMessageSummaryColumn.ClientFlags: item.ClientFlags = (ClientFlags)v; return;
            case MailMessageSummaryColumn.ThreadUid: item.ThreadUid = (string)v; return;
            case MailMessageSummaryColumn.GmailMessageId: item.GmailMessageId = (ulong?)v; return;
            case MailMessageSummaryColumn.RemoteVersionId: item.RemoteVersionId = (string)v; return;
            default: throw new NotImplementedException($"Unsupported type {nameof(MailMessageSummaryColumn)}.{value.Column}");
        }
    }

    protected override void AddToModificationGroups(MailMessageSummary item, ModificationGrouping<MailMessageSummaryColumn> modificationGrouping)
    {
        foreach (MailMessageSummaryColumn column in ColumnToIndexMap.Keys)
        {
            if (column != MailMessageSummaryColumn.Id && IsModified(item, (ulong)column))
                modificationGrouping.Add(item.Id, column, GetValue(item, column));
        }
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailMessageSummaryColumn[] columnsToRead) => dbDataReader;

    #endregion
}
