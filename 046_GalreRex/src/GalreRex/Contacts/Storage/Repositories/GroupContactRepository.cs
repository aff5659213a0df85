/*
 * Maps rows of the GroupContact table to GroupContact entities on top of the generic
 * DataRepository, which drives the reads and writes through the overrides here. Reads go through
 * CreateItem, which builds each entity from reader ordinals, and then OnItemsMaterialized, which
 * attaches the Contact looked up in the ContactRepository passed to the constructor. Writes go
 * through Insert and Update: inside a transaction, each item's ContactId is first refreshed from
 * its attached Contact, then the base write runs. GetValue and AddToModificationGroups supply
 * column values, with C# nulls sent as DBNull.
 */
namespace OfficeSuite.Contacts.Storage.Repositories;

using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;

[AutoGenerateRepository("GroupContact")]
public class GroupContactRepository : DataRepository<GroupContact, GroupContactColumn>, IGroupContactRepository
{
	/// <summary>
	/// Used only to resolve ContactId into a Contact object after rows are materialized.
	/// </summary>
	private readonly ContactRepository contactsRepository;

	/// <summary>
	/// Built lazily on first read of ColumnToIndexMap and reused afterwards.
	/// </summary>
	private Dictionary<GroupContactColumn, int> columnToIndexMap;

	public GroupContactRepository(DataContext dataContext, ContactRepository contactsRepository, DataRepositoryOptions options = DataRepositoryOptions.CacheItems) : base(dataContext, options)
	{
		this.contactsRepository = contactsRepository;
	}

	protected override object PrepareItemForCache(GroupContact item)
	{
		GroupContact groupContact = (GroupContact)base.PrepareItemForCache(item);
		// The object handed to the cache has its contact table reference reset to default, so the
		// cached form does not carry it.
		groupContact.contactTableRef = default(TableReference<Contact>);
		return groupContact;
	}

	/// <summary>
	/// Keeps the ContactId foreign key in step with the attached Contact object before a write.
	/// Items with no Contact keep whatever ContactId they already had, which may be null.
	/// </summary>
	private void UpdateEntityChildItems(IReadOnlyList<GroupContact> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].Contact != null)
			{
				items[i].ContactId = items[i].Contact.Id;
			}
		}
	}

	public override void Insert(IReadOnlyList<GroupContact> items)
	{
		// Commit is reached only if both the key sync and the base insert return without throwing.
		using (Transaction transaction = BeginTransaction())
		{
			// Must run before base.Insert so that the written ContactId column reflects the
			// attached Contact.
			UpdateEntityChildItems(items);
			base.Insert(items);
			transaction.Commit();
		}
	}

	public override void Update(IReadOnlyList<GroupContact> items)
	{
		using (Transaction transaction = BeginTransaction())
		{
			UpdateEntityChildItems(items);
			base.Update(items);
			transaction.Commit();
		}
	}

	/// <summary>
	/// Each row with a ContactId gets one Find call. Rows whose ContactId is null are left with
	/// Contact unset.
	/// </summary>
	protected override void OnItemsMaterialized(IReadOnlyList<GroupContact> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			GroupContact groupContact = items[i];
			if (groupContact.ContactId.HasValue)
			{
				groupContact.Contact = contactsRepository.Find(groupContact.ContactId.Value);
			}
		}
	}

	protected override Dictionary<GroupContactColumn, int> ColumnToIndexMap
	{
		get
		{
			// The ordinals must match the positions CreateItem reads. For example, ContactEmail is
			// read at index 4 there.
			if (columnToIndexMap == null)
			{
				columnToIndexMap = new Dictionary<GroupContactColumn, int>
				{
					[GroupContactColumn.Id] = 0,
					[GroupContactColumn.GroupId] = 1,
					[GroupContactColumn.ContactId] = 2,
					[GroupContactColumn.ContactAccountId] = 3,
					[GroupContactColumn.ContactEmail] = 4,
					[GroupContactColumn.ContactDisplayName] = 5,
					[GroupContactColumn.ContactOrganization] = 6,
					[GroupContactColumn.ContactTitle] = 7
				};
			}
			return columnToIndexMap;
		}
	}

	protected override ulong GetColumnValue(GroupContactColumn column)
	{
		// The enum value itself is the tracking key, so IsModified(item,
		// (ulong)GroupContactColumn.GroupId) in AddToModificationGroups tests the same bit or
		// slot.
		return (ulong)column;
	}

	protected override GroupContactColumn GetColumnByValue(ulong column)
	{
		return (GroupContactColumn)column;
	}

	protected override string TableName => "GroupContact";

	/// <summary>
	/// Column 0 (Id) is not read here because the id arrives as a parameter and is applied with
	/// SetId after construction. Columns 1 to 7 follow ColumnToIndexMap.
	/// </summary>
	protected override GroupContact CreateItem<TDataReader>(ulong id, TDataReader dataReader)
	{
		long groupId = dataReader.GetInt64(1);
		ulong? contactId;
		if (!dataReader.IsDBNull(2))
		{
			// The stored value is a signed 64-bit integer that is reinterpreted as ulong, so a
			// negative stored value would wrap to a large unsigned id.
			contactId = (ulong)dataReader.GetInt64(2);
		}
		else
		{
			contactId = null;
		}
		int? contactAccountId;
		if (!dataReader.IsDBNull(3))
		{
			contactAccountId = dataReader.GetInt32(3);
		}
		else
		{
			contactAccountId = null;
		}
		// Nullable text columns become C# null rather than throwing on DBNull.
		string contactEmail = (!dataReader.IsDBNull(4)) ? dataReader.GetString(4) : null;
		string contactDisplayName = (!dataReader.IsDBNull(5)) ? dataReader.GetString(5) : null;
		string contactOrganization = (!dataReader.IsDBNull(6)) ? dataReader.GetString(6) : null;
		string contactTitle = (!dataReader.IsDBNull(7)) ? dataReader.GetString(7) : null;
		GroupContact groupContact = new GroupContact((ulong)groupId, contactId, contactAccountId, contactEmail, contactDisplayName, contactOrganization, contactTitle);
		DataRepository<GroupContact, GroupContactColumn>.SetId(groupContact, id);
		return groupContact;
	}

	protected override Dictionary<GroupContactColumn, string> CreateMap()
	{
		return new Dictionary<GroupContactColumn, string>
		{
			[GroupContactColumn.Id] = "Id",
			[GroupContactColumn.GroupId] = "GroupId",
			[GroupContactColumn.ContactId] = "ContactId",
			[GroupContactColumn.ContactAccountId] = "ContactAccountId",
			[GroupContactColumn.ContactEmail] = "ContactEmail",
			[GroupContactColumn.ContactDisplayName] = "ContactDisplayName",
			[GroupContactColumn.ContactOrganization] = "ContactOrganization",
			[GroupContactColumn.ContactTitle] = "ContactTitle"
		};
	}

	protected override object GetValue(GroupContact item, GroupContactColumn field)
	{
		// Id has no case, so asking for it falls through to the NotImplementedException. Null
		// optional values are sent to the database as DBNull.Value.
		object result = field switch
		{
			GroupContactColumn.GroupId => item.GroupId,
			GroupContactColumn.ContactId => (object)item.ContactId ?? DBNull.Value,
			GroupContactColumn.ContactAccountId => (object)item.ContactAccountId ?? DBNull.Value,
			GroupContactColumn.ContactEmail => (object)item.ContactEmail ?? DBNull.Value,
			GroupContactColumn.ContactDisplayName => (object)item.ContactDisplayName ?? DBNull.Value,
			GroupContactColumn.ContactOrganization => (object)item.ContactOrganization ?? DBNull.Value,
			GroupContactColumn.ContactTitle => (object)item.ContactTitle ?? DBNull.Value,
			_ => throw new NotImplementedException($"Unsupported type GroupContactColumn.{field}"),
		};
		return result;
	}

	protected override void Set(GroupContact item, in ColumnValue<GroupContactColumn> value)
	{
		GroupContactEntityDataExtensions.Set(item, in value);
	}

	/// <summary>
	/// Only columns flagged as modified are queued, each keyed by the item's Id. Id itself is never
	/// queued.
	/// </summary>
	protected override void AddToModificationGroups(GroupContact item, ModificationGrouping<GroupContactColumn> modificationGrouping)
	{
		if (IsModified(item, (ulong)GroupContactColumn.GroupId))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.GroupId, item.GroupId);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactId))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactId, item.ContactId);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactAccountId))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactAccountId, item.ContactAccountId);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactEmail))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactEmail, item.ContactEmail);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactDisplayName))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactDisplayName, item.ContactDisplayName);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactOrganization))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactOrganization, item.ContactOrganization);
		}
		if (IsModified(item, (ulong)GroupContactColumn.ContactTitle))
		{
			modificationGrouping.Add(item.Id, GroupContactColumn.ContactTitle, item.ContactTitle);
		}
	}

	protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params GroupContactColumn[] columnsToRead)
	{
		// The reader is returned unchanged, whatever columnsToRead asks for.
		return dbDataReader;
	}
}
