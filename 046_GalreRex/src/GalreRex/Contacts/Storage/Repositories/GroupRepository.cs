/*
 * Stores Group rows in the Group table through the shared DataRepository base and keeps each
 * group's GroupContacts child collection in step through a GroupContactRepository. The constructor
 * registers two prepared queries, an exact case-insensitive name match and a name prefix LIKE,
 * which the two find methods run by key. Insert and Update wrap the base write and the child sync
 * in one transaction, and the OnAddedItemsInTransaction hook inserts the children of newly added
 * groups. Materialized groups get a lazy child collection loaded by group id on first access,
 * while cached copies have their children cleared.
 */
using System.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public interface IGroupRepository : IDataRepository<Group, GroupColumn>
{
    /// <summary>
    /// Returns group with given name
    /// </summary>
    /// <param name="name">Group name</param>
    IReadOnlyList<Group> FindGroupsByName(string name);
    
    /// <summary>
    /// Matches groups whose Name begins with the given text, through the LIKE prepared command.
    /// </summary>
    IReadOnlyList<Group> FindGroupsByNameStartingWith(string name);
}

[AutoGenerateRepository("Group")]
public class GroupRepository : DataRepository<Group, GroupColumn>, IGroupRepository
{
    /// <summary>
    /// Child repository for GroupContact rows, used to insert, sync and lazily load each group's
    /// contacts.
    /// </summary>
    private readonly GroupContactRepository groupContactsRepository;

    /// <summary>
    /// Key under which the prefix query is registered and later looked up; the exact-match query
    /// uses a literal key, which must match between CreatePrepareCommands and FindGroupsByName.
    /// </summary>
    private const string FindGroupsByNameLikeCommandName = "FindGroupsByNameLike";
    
    /// <summary>
    /// Built on first access to ColumnToIndexMap and reused afterwards.
    /// </summary>
    private Dictionary<GroupColumn, int>? columnToIndexMap;

    public GroupRepository(DataContext dataContext, GroupContactRepository groupContactsRepository, DataRepositoryOptions options = DataRepositoryOptions.CacheItems)
        : base(dataContext, options)
    {
        this.groupContactsRepository = groupContactsRepository;
        
        // Prepared commands must exist before any find method looks them up by key.
        CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        // One positional parameter compared to Name without regard to case.
        var findGroup = new QueryBuilder<GroupColumn>()
            .Select(SelectPreparedCommandFields)
            .Where(GroupColumn.Name, CaseInsensitiveMatchOperator.Equal, SqlParameter.Next)
            .Build();

        AddPreparedCommand("FindGroupsByName", findGroup);

        var findGroupsLike = new QueryBuilder<GroupColumn>()
            .Select(SelectPreparedCommandFields)
            .WhereLike(GroupColumn.Name, SqlParameter.Next)
            .Build();

        AddPreparedCommand(FindGroupsByNameLikeCommandName, findGroupsLike);
    }


    public IReadOnlyList<Group> FindGroupsByName(string name)
    {
        return Read(ce =>
        {
            // The parameter array fills the SqlParameter.Next placeholders in order; this query
            // has exactly one.
            return ExecuteReadPreparedCommand("FindGroupsByName", ce, new object[]{name});
        });
    }
    
    public IReadOnlyList<Group> FindGroupsByNameStartingWith(string name)
    {
        return Read(ce =>
        {
            // The input is escaped and then % is appended, so for example Sales becomes the
            // pattern Sales% and matches both Sales and Sales Team.
            return ExecuteReadPreparedCommand(FindGroupsByNameLikeCommandName, ce, new object[]{SqlStringFactory.EscapeLikeClauseString(name) + "%"});
        });
    }

    protected override object PrepareItemForCache(Group item)
    {
        // Clear any cached child item relations. They are fetched separately.
        var cachableItem = (Group)base.PrepareItemForCache(item);
        // Cached copies carry no children; each materialized group gets a fresh lazy collection
        // instead.
        cachableItem.GroupContacts = null;
        return cachableItem;
    }

    /// <summary>
    /// Stamps groupId onto entries whose Id is 0, which are not yet stored, takes a snapshot of
    /// pending changes, then clears removed-item tracking so those removals are not reported again.
    /// </summary>
    private CollectionState<TEntity> CreateCollectionState<TEntity>(ulong groupId, IDataCollection<TEntity> collection)
        where TEntity : DataItem, IHasGroupId
    {
        foreach (var entity in collection.Where(x => x.Id == 0))
        {
            entity.GroupId = groupId;
        }

        // The snapshot must be taken before the clear, otherwise removed items would be lost from
        // the state.
        var collectionState = collection.GetCollectionState();
        collection.ClearRemovedItems();

        return collectionState;
    }

    private void UpdateEntityChildItems(IReadOnlyList<Group> items)
    {
        // States from all groups are merged so the child repository applies every change in one
        // call.
        var collectionState = new CollectionState<GroupContact>();
        
        for (var i = 0; i < items.Count; i++)
        {
            var relatedCollectionState = CreateCollectionState(items[i].Id, (IDataCollection<GroupContact>)items[i].GroupContacts);
            collectionState.Merge(relatedCollectionState);
        }
        
        
        groupContactsRepository.ApplyCollectionState(collectionState);
    }

    public override void Insert(IReadOnlyList<Group> items)
    {
        // Group rows and child changes commit together; if anything throws before Commit, the
        // using block disposes the transaction uncommitted.
        using (var transaction = BeginTransaction())
        {
            base.Insert(items);
            
            UpdateEntityChildItems(items);

            transaction.Commit();
        }
    }

    public override void Update(IReadOnlyList<Group> items)
    {
        using (var transaction = BeginTransaction())
        {
            base.Update(items);
            
            UpdateEntityChildItems(items);

            transaction.Commit();
        }
    }

    protected override void OnAddedItemsInTransaction(IReadOnlyList<Group> items)
    {
        // We insert child objects here to make sure they are not inserted if the parent insert fails.
        // This is not needed for junction tables, as they are inserted in the parent repository.
        
        for (var i = 0; i < items.Count; i++)
        {
            var group = items[i];
            
            if (group.GroupContacts != null)
            {
                var groupContacts = new List<GroupContact>();
                foreach (var groupContact in group.GroupContacts)
                {
                    // Every child must be new, with Id and GroupId both 0; otherwise the whole
                    // insert throws.
                    if (groupContact.Id != 0 || groupContact.GroupId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    // The parent's Id is set by this point, so children receive the real foreign
                    // key.
                    groupContact.GroupId = group.Id;
                    groupContacts.Add(groupContact);
                }
                
                groupContactsRepository.Insert(groupContacts);
            }
        }
    }

    protected override void OnItemsMaterialized(IReadOnlyList<Group> items)
    {
        for (var i = 0; i < items.Count; i++)
        {
            var group = items[i];
            
            // Loaded once, on first access; the lambda reads group.Id at that time.
            group.GroupContacts = new LazyDataItemCollection<GroupContact>(new Lazy<DataItemCollection<GroupContact>>(() =>
                CreateGroupContactsCollection(group.Id)));
        }
    }

    protected override Dictionary<GroupColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap == null)
            {
                // Positions match the reader ordinals in CreateItem: 0 Id, 1 FolderId, 2 Name, 3
                // Notes.
                columnToIndexMap = new Dictionary<GroupColumn, int>()
                {
                    [GroupColumn.Id] = 0,
                    [GroupColumn.FolderId] = 1,
                    [GroupColumn.Name] = 2,
                    [GroupColumn.Notes] = 3
                };
            }

            return columnToIndexMap;
        }
    }

    protected override ulong GetColumnValue(GroupColumn column)
    {
        // Enum values round-trip through ulong, so GetColumnByValue(GetColumnValue(c)) returns c.
        return (ulong)column;
    }

    protected override GroupColumn GetColumnByValue(ulong column)
    {
        return (GroupColumn)column;
    }

    protected override string TableName => "Group";

    protected override Group CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // NULL Name or Notes become null strings; the id at ordinal 0 arrives separately and is
        // applied with SetId.
        var item = new Group(
            (ulong)dataReader.GetInt64(1),
            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
            dataReader.IsDBNull(3) ? null : dataReader.GetString(3)
            );

        SetId(item, id);

        return item;
    }

    protected override Dictionary<GroupColumn, string> CreateMap()
    {
        var map = new Dictionary<GroupColumn, string>
        {
            { GroupColumn.Id, "Id" },
            { GroupColumn.FolderId, "FolderId" },
            { GroupColumn.Name, "Name" },
            { GroupColumn.Notes, "Notes" },
        };
        return map;
    }

    protected override object GetValue(Group item, GroupColumn field)
    {
        // Id has no case here, so asking for it throws NotImplementedException.
        return field switch
        {
            GroupColumn.FolderId => item.FolderId,
            GroupColumn.Name => (object?)item.Name ?? DBNull.Value,
            GroupColumn.Notes => (object?)item.Notes ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type GroupColumn.{field}")
        };
    }

    protected override void Set(Group item, in ColumnValue<GroupColumn> value)
    {
        item.Set(value);
    }

    protected override void AddToModificationGroups(Group item,
        ModificationGrouping<GroupColumn> modificationGrouping)
    {
        // Only modified columns are added, so an update writes just the changed fields.
        if (IsModified(item, (ulong)GroupColumn.FolderId)) modificationGrouping.Add(item.Id, GroupColumn.FolderId, item.FolderId);
        if (IsModified(item, (ulong)GroupColumn.Name)) modificationGrouping.Add(item.Id, GroupColumn.Name, item.Name);
        if (IsModified(item, (ulong)GroupColumn.Notes)) modificationGrouping.Add(item.Id, GroupColumn.Notes, item.Notes);
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params GroupColumn[] columnsToRead)
        => dbDataReader;

    /// <summary>
    /// Loads all GroupContact rows whose GroupId equals groupId.
    /// </summary>
    private DataItemCollection<GroupContact> CreateGroupContactsCollection(ulong groupId)
    {
        // We must load the entire collection because adding items to a collection that is already synced with database is more challenging.
        return new DataItemCollection<GroupContact>(groupContactsRepository.Find(GroupContactColumn.GroupId, groupId));
    }
}
