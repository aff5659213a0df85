/*
 * Maps ContactCard entities to the ContactCard table with the same override pattern as the address
 * repository, but with four columns: Id, ContactId, Content and Version. CreateItem reads rows by
 * ordinal, GetValue supplies values written under the names from CreateMap, and
 * AddToModificationGroups queues only the columns that changed. Unlike the address repository, it
 * implements no repository interface and adds no query of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

[AutoGenerateRepository("ContactCard")]
internal class ContactCardRepository : DataRepository<ContactCard, ContactCardColumn>
{
    private Dictionary<ContactCardColumn, int> columnToIndexMap;

    public ContactCardRepository(DataContext dataContext,
        DataRepositoryOptions options = DataRepositoryOptions.EnableModificationTracking) : base(dataContext, options)
    {
    }

    protected override Dictionary<ContactCardColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap == null)
            {
                // Id is at 0, ContactId at 1, Content at 2 and Version at 3; CreateItem depends on
                // these positions.
                columnToIndexMap = new Dictionary<ContactCardColumn, int>
                {
                    [ContactCardColumn.Id] = 0,
                    [ContactCardColumn.ContactId] = 1,
                    [ContactCardColumn.Content] = 2,
                    [ContactCardColumn.Version] = 3
                };
            }

            return columnToIndexMap;
        }
    }

    /// <summary>
    /// Column numbers are the enum's underlying values, matching the casts passed to IsModified
    /// below.
    /// </summary>
    protected override ulong GetColumnValue(ContactCardColumn column)
    {
        return (ulong)column;
    }

    protected override ContactCardColumn GetColumnByValue(ulong column)
    {
        return (ContactCardColumn)column;
    }

    protected override string TableName => "ContactCard";

    /// <summary>
    /// Content and Version are read as strings and become null when the column is NULL. ContactId
    /// is read as a signed 64-bit value and cast to ulong. The row id is set afterwards through
    /// SetId.
    /// </summary>
    protected override ContactCard CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        var item = new ContactCard(
            (ulong)dataReader.GetInt64(1),
            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
            dataReader.IsDBNull(3) ? null : dataReader.GetString(3)
        );
        SetId(item, id);
        return item;
    }

    protected override Dictionary<ContactCardColumn, string> CreateMap()
    {
        return new Dictionary<ContactCardColumn, string>
        {
            [ContactCardColumn.Id] = "Id",
            [ContactCardColumn.ContactId] = "ContactId",
            [ContactCardColumn.Content] = "Content",
            [ContactCardColumn.Version] = "Version"
        };
    }

    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeEnumCasesNoDefault",
        Justification =
            "I encountered a compiler bug which gets angry about the fields not being handled if I supply a default case.")]
    protected override object GetValue(ContactCard item, ContactCardColumn field)
    {
        // Asking for Id reaches the default arm and throws; a null Content or Version is written
        // as DBNull.Value.
        return field switch
        {
            ContactCardColumn.ContactId => item.ContactId,
            ContactCardColumn.Content => (object)item.Content ?? DBNull.Value,
            ContactCardColumn.Version => (object)item.Version ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type ContactCardColumn.{field}")
        };
    }

    protected override void Set(ContactCard item, in ColumnValue<ContactCardColumn> value)
    {
        ContactCardEntityDataExtensions.Set(item, in value);
    }

    protected override void AddToModificationGroups(ContactCard item,
        ModificationGrouping<ContactCardColumn> modificationGrouping)
    {
        // Only columns reported as changed are queued, so updating just Content adds a single
        // entry for this item.Id.
        if (IsModified(item, (ulong)ContactCardColumn.ContactId))
        {
            modificationGrouping.Add(item.Id, ContactCardColumn.ContactId, item.ContactId);
        }

        if (IsModified(item, (ulong)ContactCardColumn.Content))
        {
            modificationGrouping.Add(item.Id, ContactCardColumn.Content, item.Content);
        }

        if (IsModified(item, (ulong)ContactCardColumn.Version))
        {
            modificationGrouping.Add(item.Id, ContactCardColumn.Version, item.Version);
        }
    }

    /// <summary>
    /// The reader is passed through regardless of columnsToRead, so every read uses the full
    /// ordinal layout above.
    /// </summary>
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader,
        params ContactCardColumn[] columnsToRead)
    {
        return dbDataReader;
    }
}
