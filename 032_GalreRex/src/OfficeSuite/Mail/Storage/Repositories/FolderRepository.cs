using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;

namespace OfficeSuite.Mail.Storage.Repositories;

/// <summary>
/// The Folder table of a mail account, with the account's special folders held by the folder cache of
/// <see cref="FolderRepositoryBase{T, TColumn}"/> and the unread counts that the summaries report.
/// </summary>
[AutoGenerateRepository("Folder")]
public class FolderRepository : FolderRepositoryBase<Folder, FolderColumn>, IFolderRepository
{
    /// <summary>
    /// One rule a special folder, in the order of <see cref="specialFolders"/>.
    /// </summary>
    private static readonly Func<Folder, bool>[] specialFolderRules =
    [
        f => f.IsAccountRoot(), f => f.IsInbox(), f => f.IsOutbox(), f => f.IsSent(), f => f.IsDrafts(), f => f.IsTrash(),
        f => f.IsJunkFolder(), f => f.IsArchiveFolder(), f => f.IsTempFolder(), f => f.IsCompositionFolder(),
        f => f.IsNewMessagesStagingFolder()
    ];

    private CachedFolder[] specialFolders;
    private Dictionary<FolderColumn, int> columnToIndexMap;

    public FolderRepository(DataContext dataContext) : base(dataContext)
    {
    }

    public Folder RootFolder => specialFolders[0].GetValue();
    public Folder InboxFolder => specialFolders[1].GetValue();
    public Folder OutboxFolder => specialFolders[2].GetValue();
    public Folder SentFolder => specialFolders[3].GetValue();
    public Folder DraftsFolder => specialFolders[4].GetValue();
    public Folder TrashFolder => specialFolders[5].GetValue();
    public Folder JunkFolder => specialFolders[6].GetValue();
    public Folder ArchiveFolder => specialFolders[7].GetValue();
    public Folder TempFolder => specialFolders[8].GetValue();
    public Folder CompositionFolder => specialFolders[9].GetValue();
    public Folder NewMessagesStagingFolder => specialFolders[10].GetValue();

    /// <summary>
    /// Adds the hidden local folders (temporary, composition, new messages staging) under the root folder where
    /// they are missing; the root folder itself is made by the account's folder structure.
    /// </summary>
    public void EnsureLocalFolders()
    {
        using var transaction = BeginTransaction();
        var root = FindRoot();
        if (root != null)
        {
            var folders = FindSubfolders(root.Id);
            var missing = new (string Name, FolderFlags Flags)[] { ("Temp", FolderFlags.Temp), ("Composition", FolderFlags.Composition), ("NewMessagesStaging", FolderFlags.NewMessagesStaging) }
                .Where(local => !folders.Any(f => f.FolderFlags.HasFlag(local.Flags)))
                .Select(local => new Folder { Name = local.Name, Local = true, ParentFolderId = root.Id, FolderFlags = local.Flags })
                .ToList();
            Insert(missing);
        }

        transaction.Commit();
    }

    /// <summary>
    /// Applies the unread count changes that the message summaries report; a count does not go below zero.
    /// </summary>
    public void HandleFolderUnreadCountChanged(IReadOnlyDictionary<ulong, long> folderUnreadCountChanges)
    {
        var folders = Find(folderUnreadCountChanges.Keys.ToList());
        foreach (var folder in folders)
        {
            folder.UnreadCount = (ulong)Math.Max(0, (long)folder.UnreadCount + folderUnreadCountChanges[folder.Id]);
        }

        Update(folders);
    }

    protected override IReadOnlyList<CachedFolder> GetCachedFoldersRegister()
        => specialFolders = specialFolderRules.Select(_ => new CachedFolder(this)).ToArray();

    /// <summary>
    /// The cache keeps a copy, which it freezes, so the folders that callers hold stay writable.
    /// </summary>
    protected override void UpdateCachedFolder(Folder folder)
    {
        for (int i = 0; i < specialFolderRules.Length; i++)
        {
            if (specialFolderRules[i](folder))
            {
                specialFolders[i].SetValue((Folder)folder.Clone());
            }
        }
    }

    protected override IReadOnlyList<FolderColumn> GetCacheFolderSpecificColumns() => [FolderColumn.ParentFolderId, FolderColumn.FolderAttributes, FolderColumn.FolderFlags];

    protected override FolderColumn ParentFolderIdColumn => FolderColumn.ParentFolderId;

    protected override FolderColumn FolderFlagsColumn => FolderColumn.FolderFlags;

    protected override Dictionary<FolderColumn, int> ColumnToIndexMap => columnToIndexMap ??= Enum.GetValues(typeof(FolderColumn)).Cast<FolderColumn>()
        .Select((column, index) => (column, index)).ToDictionary(pair => pair.column, pair => pair.index);

    protected override ulong GetColumnValue(FolderColumn column) => (ulong)column;

    protected override FolderColumn GetColumnByValue(ulong column) => (FolderColumn)column;

    protected override string TableName => "Folder";

    protected override Folder CreateItem<TDataReader>(ulong id, TDataReader r)
    {
        var folder = new Folder(r.IsDBNull(1) ? null : (ulong?)r.GetInt64(1), r.IsDBNull(2) ? null : r.GetString(2), r.GetInt64(3), r.GetBoolean(4),
            (MailFolderAttributes)r.GetInt64(5), (FolderFlags)r.GetInt64(6), r.GetInt64(7), r.IsDBNull(8) ? null : r.GetString(8), r.GetBoolean(9),
            r.GetBoolean(10), r.IsDBNull(11) ? null : (DateTime?)r.GetDateTime(11), r.IsDBNull(12) ? null : r.GetString(12),
            r.IsDBNull(13) ? null : r.GetString(13), (ulong)r.GetInt64(14), (ulong)r.GetInt64(15));
        SetId(folder, id);
        return folder;
    }

    protected override Dictionary<FolderColumn, string> CreateMap() => ColumnToIndexMap.Keys.ToDictionary(column => column, column => column.ToString());

    protected override object GetValue(Folder item, FolderColumn field) => field switch
    {
        FolderColumn.ParentFolderId => (object)item.ParentFolderId ?? DBNull.Value,
        FolderColumn.Name => (object)item.Name ?? DBNull.Value,
        FolderColumn.UidValidity => item.UidValidity,
        FolderColumn.Local => item.Local,
        FolderColumn.FolderAttributes => (long)item.FolderAttributes,
        FolderColumn.FolderFlags => (long)item.FolderFlags,
        FolderColumn.HighestModSeq => item.HighestModSeq,
        FolderColumn.RemoteName => (object)item.RemoteName ?? DBNull.Value,
        FolderColumn.IsNamespace => item.IsNamespace,
        FolderColumn.IsExpanded => item.IsExpanded,
        FolderColumn.LastSyncDateUtc => (object)item.LastSyncDateUtc ?? DBNull.Value,
        FolderColumn.RemoteId => (object)item.RemoteId ?? DBNull.Value,
        FolderColumn.RemoteVersionId => (object)item.RemoteVersionId ?? DBNull.Value,
        FolderColumn.SubfoldersCount => item.SubfoldersCount,
        FolderColumn.UnreadCount => item.UnreadCount,
        _ => throw new NotImplementedException($"Unsupported type {nameof(FolderColumn)}.{field}"),
    };

    protected override void Set(Folder item, in ColumnValue<FolderColumn> value)
    {
        switch (value.Column)
        {
            case FolderColumn.Id: throw new InvalidOperationException($"Setting {nameof(FolderColumn)}.{FolderColumn.Id} is forbidden.");
            case FolderColumn.ParentFolderId: item.ParentFolderId = (ulong?)value.Value; return;
            case FolderColumn.Name: item.Name = (string)value.Value; return;
            case FolderColumn.UidValidity: item.UidValidity = (long)value.Value; return;
            case FolderColumn.Local: item.Local = (bool)value.Value; return;
            case FolderColumn.FolderAttributes: item.FolderAttributes = (MailFolderAttributes)value.Value; return;
            case FolderColumn.FolderFlags: item.FolderFlags = (FolderFlags)value.Value; return;
            case FolderColumn.HighestModSeq: item.HighestModSeq = (long)value.Value; return;
            case FolderColumn.RemoteName: item.RemoteName = (string)value.Value; return;
            case FolderColumn.IsNamespace: item.IsNamespace = (bool)value.Value; return;
            case FolderColumn.IsExpanded: item.IsExpanded = (bool)value.Value; return;
            case FolderColumn.LastSyncDateUtc: item.LastSyncDateUtc = (DateTime?)value.Value; return;
            case FolderColumn.RemoteId: item.RemoteId = (string)value.Value; return;
            case FolderColumn.RemoteVersionId: item.RemoteVersionId = (string)value.Value; return;
            case FolderColumn.SubfoldersCount: item.SubfoldersCount = (ulong)value.Value; return;
            case FolderColumn.UnreadCount: item.UnreadCount = (ulong)value.Value; return;
            default: throw new NotImplementedException($"Unsupported type {nameof(FolderColumn)}.{value.Column}");
        }
    }

    protected override void AddToModificationGroups(Folder item, ModificationGrouping<FolderColumn> modificationGrouping)
    {
        foreach (FolderColumn column in ColumnToIndexMap.Keys)
        {
            if (column != FolderColumn.Id && IsModified(item, (ulong)column))
                modificationGrouping.Add(item.Id, column, GetValue(item, column));
        }
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params FolderColumn[] columnsToRead) => dbDataReader;
}
