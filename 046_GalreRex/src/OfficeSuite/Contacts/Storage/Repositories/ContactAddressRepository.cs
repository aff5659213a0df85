/*
 * Maps ContactAddress entities to and from the ContactAddress table by supplying the
 * table-specific overrides a generic DataRepository base needs. CreateItem reads rows by ordinal,
 * and those ordinals must agree with ColumnToIndexMap. GetValue supplies the values to write under
 * the column names from CreateMap. Because modification tracking is the default option,
 * AddToModificationGroups queues only the changed columns of each item. Enum members pass to and
 * from their numeric values through GetColumnValue and GetColumnByValue, and IsModified checks
 * those same numbers. FindAddressesById is the one query added on top of the base.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

[AutoGenerateRepository("ContactAddress")]
internal class ContactAddressRepository :
    DataRepository<ContactAddress, ContactAddressColumn>, IContactAddressRepository
{
    /// <summary>
    /// Cached ordinal map, built on the first read of ColumnToIndexMap and reused after that.
    /// </summary>
    private Dictionary<ContactAddressColumn, int> columnToIndexMap;

    public ContactAddressRepository(DataContext dataContext,
        DataRepositoryOptions options = DataRepositoryOptions.EnableModificationTracking) : base(dataContext, options)
    {
    }

    /// <summary>
    /// Filters on the ContactId column, not on the address Id, so one contact can yield several
    /// addresses.
    /// </summary>
    public IReadOnlyList<ContactAddress> FindAddressesById(ulong contactId)
    {
        return Find(ContactAddressColumn.ContactId, contactId);
    }

    protected override Dictionary<ContactAddressColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap == null)
            {
                // Id is at ordinal 0, then ContactId through Preference at 1 to 11, which is the
                // fixed layout CreateItem reads by position.
                columnToIndexMap = new Dictionary<ContactAddressColumn, int>
                {
                    [ContactAddressColumn.Id] = 0,
                    [ContactAddressColumn.ContactId] = 1,
                    [ContactAddressColumn.MailingName] = 2,
                    [ContactAddressColumn.Street] = 3,
                    [ContactAddressColumn.City] = 4,
                    [ContactAddressColumn.County] = 5,
                    [ContactAddressColumn.Country] = 6,
                    [ContactAddressColumn.Zip] = 7,
                    [ContactAddressColumn.Purpose] = 8,
                    [ContactAddressColumn.ExtendedAddress] = 9,
                    [ContactAddressColumn.GEO] = 10,
                    [ContactAddressColumn.Preference] = 11
                };
            }

            return columnToIndexMap;
        }
    }

    /// <summary>
    /// The enum's underlying value is used as the column number, so GetColumnByValue inverts this
    /// exactly: a member with value 3 becomes 3 and maps back to the same member.
    /// </summary>
    protected override ulong GetColumnValue(ContactAddressColumn column)
    {
        return (ulong)column;
    }

    protected override ContactAddressColumn GetColumnByValue(ulong column)
    {
        return (ContactAddressColumn)column;
    }

    protected override string TableName => "ContactAddress";

    /// <summary>
    /// The row id is applied through SetId instead of the constructor, so reading starts at ordinal
    /// 1. String columns 2 to 10 become null when the database holds NULL. ContactId (1) and
    /// Preference (11) are read with no null check, so they are expected to be non-NULL.
    /// </summary>
    protected override ContactAddress CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        var item = new ContactAddress(
            (ulong)dataReader.GetInt64(1),
            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
            dataReader.IsDBNull(3) ? null : dataReader.GetString(3),
            dataReader.IsDBNull(4) ? null : dataReader.GetString(4),
            dataReader.IsDBNull(5) ? null : dataReader.GetString(5),
            dataReader.IsDBNull(6) ? null : dataReader.GetString(6),
            dataReader.IsDBNull(7) ? null : dataReader.GetString(7),
            dataReader.IsDBNull(8) ? null : dataReader.GetString(8),
            dataReader.IsDBNull(9) ? null : dataReader.GetString(9),
            dataReader.IsDBNull(10) ? null : dataReader.GetString(10),
            dataReader.GetInt32(11)
        );
        SetId(item, id);
        return item;
    }

    protected override Dictionary<ContactAddressColumn, string> CreateMap()
    {
        return new Dictionary<ContactAddressColumn, string>
        {
            [ContactAddressColumn.Id] = "Id",
            [ContactAddressColumn.ContactId] = "ContactId",
            [ContactAddressColumn.MailingName] = "MailingName",
            [ContactAddressColumn.Street] = "Street",
            [ContactAddressColumn.City] = "City",
            [ContactAddressColumn.County] = "County",
            [ContactAddressColumn.Country] = "Country",
            [ContactAddressColumn.Zip] = "Zip",
            [ContactAddressColumn.Purpose] = "Purpose",
            [ContactAddressColumn.ExtendedAddress] = "ExtendedAddress",
            [ContactAddressColumn.GEO] = "GEO",
            [ContactAddressColumn.Preference] = "Preference"
        };
    }

    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeEnumCasesNoDefault",
        Justification =
            "I encountered a compiler bug which gets angry about the fields not being handled if I supply a default case.")]
    protected override object GetValue(ContactAddress item, ContactAddressColumn field)
    {
        // Id has no arm here and reaches the default arm, which throws NotImplementedException.
        // Null strings are turned into DBNull.Value so they are written as SQL NULL. ContactId and
        // Preference are value types and are returned boxed as they are.
        return field switch
        {
            ContactAddressColumn.ContactId => item.ContactId,
            ContactAddressColumn.MailingName => (object)item.MailingName ?? DBNull.Value,
            ContactAddressColumn.Street => (object)item.Street ?? DBNull.Value,
            ContactAddressColumn.City => (object)item.City ?? DBNull.Value,
            ContactAddressColumn.County => (object)item.County ?? DBNull.Value,
            ContactAddressColumn.Country => (object)item.Country ?? DBNull.Value,
            ContactAddressColumn.Zip => (object)item.Zip ?? DBNull.Value,
            ContactAddressColumn.Purpose => (object)item.Purpose ?? DBNull.Value,
            ContactAddressColumn.ExtendedAddress => (object)item.ExtendedAddress ?? DBNull.Value,
            ContactAddressColumn.GEO => (object)item.GEO ?? DBNull.Value,
            ContactAddressColumn.Preference => item.Preference,
            _ => throw new NotImplementedException($"Unsupported type ContactAddressColumn.{field}")
        };
    }

    protected override void Set(ContactAddress item, in ColumnValue<ContactAddressColumn> value)
    {
        // Applying one column value to the entity is handed to the
        // ContactAddressEntityDataExtensions.Set helper.
        ContactAddressEntityDataExtensions.Set(item, in value);
    }

    protected override void AddToModificationGroups(ContactAddress item,
        ModificationGrouping<ContactAddressColumn> modificationGrouping)
    {
        // Each column is added only when IsModified reports it changed, keyed by item.Id, and Id
        // itself is never added. For example, changing only City and Zip adds exactly two entries
        // for this item.
        if (IsModified(item, (ulong)ContactAddressColumn.ContactId))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.ContactId, item.ContactId);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.MailingName))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.MailingName, item.MailingName);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.Street))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.Street, item.Street);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.City))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.City, item.City);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.County))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.County, item.County);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.Country))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.Country, item.Country);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.Zip))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.Zip, item.Zip);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.Purpose))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.Purpose, item.Purpose);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.ExtendedAddress))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.ExtendedAddress, item.ExtendedAddress);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.GEO))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.GEO, item.GEO);
        }

        if (IsModified(item, (ulong)ContactAddressColumn.Preference))
        {
            modificationGrouping.Add(item.Id, ContactAddressColumn.Preference, item.Preference);
        }
    }

    /// <summary>
    /// Returns the incoming reader unchanged and ignores columnsToRead, so CreateItem always sees
    /// the full row at the fixed ordinals.
    /// </summary>
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader,
        params ContactAddressColumn[] columnsToRead)
    {
        return dbDataReader;
    }
}
