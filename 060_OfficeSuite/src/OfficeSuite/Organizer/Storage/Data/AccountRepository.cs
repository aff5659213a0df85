/*
 * Maps rows of the Account table to AccountEntity objects for the generic DataRepository base.
 * When a row is read, CreateItem builds the entity from the reader's Guid column and assigns the
 * id it is given. The column maps link each column enum to its SQL name and reader index, and enum
 * values convert to and from ulong by a plain cast. On writes, GetValue, AddToModificationGroups
 * and the Set extension handle only Guid; Id is never written through them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Organizer.Storage.Data;

[AutoGenerateRepository("Account")]
internal class AccountRepository :
        DataRepository<AccountEntity, AccountEntityColumn>, IAccountRepository
{
    /// <summary>
    /// Whatever options the caller passes, PreserveNextId is always OR-ed in before reaching the
    /// base.
    /// </summary>
    public AccountRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Default) 
            : base(dataContext, options | DataRepositoryOptions.PreserveNextId)
    {
    }

    /// <summary>
    /// Built lazily on the first read of ColumnToIndexMap and reused afterwards.
    /// </summary>
    Dictionary<AccountEntityColumn, int> columnToIndexMap;

    protected override Dictionary<AccountEntityColumn, int> ColumnToIndexMap {
        get {
            if (columnToIndexMap == null)
            {
                columnToIndexMap = new Dictionary<AccountEntityColumn, int>()
                {
                    { AccountEntityColumn.Id, 0 },
                    { AccountEntityColumn.Guid, 1 },
                };
            }
            return columnToIndexMap;
        }
    }

    /// <summary>
    /// Both conversions are plain casts, so GetColumnByValue(GetColumnValue(c)) returns c.
    /// </summary>
    protected override ulong GetColumnValue(AccountEntityColumn column) => (ulong)column;
    protected override AccountEntityColumn GetColumnByValue(ulong column) => (AccountEntityColumn)column;

    protected override string TableName => "Account";

    protected override AccountEntity CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Index 1 is Guid in ColumnToIndexMap; a database null becomes a null Guid, and the id
        // comes from the argument, not the reader.
        var item = new AccountEntity(
                dataReader.IsDBNull(1) ? null : dataReader.GetString(1));
        SetId(item, id);
        return item;
    }

    protected override Dictionary<AccountEntityColumn, string> CreateMap() => new()
    {
        { AccountEntityColumn.Id, "Id" },
        { AccountEntityColumn.Guid, "Guid" },
    };

    protected override object GetValue(AccountEntity item, AccountEntityColumn field)
    {
        if (field == AccountEntityColumn.Guid)
        {
            // A null Guid is written as DBNull.Value so the column stores a database null.
            return (object)item.Guid ?? DBNull.Value;
        }
        else
        {
            throw new NotImplementedException($"Unsupported type AccountEntityColumn.{field}");
        }
    }

    protected override void Set(AccountEntity item, in ColumnValue<AccountEntityColumn> value)
    {
        item.Set(value);
    }

    protected override void AddToModificationGroups(AccountEntity item,
            ModificationGrouping<AccountEntityColumn> modificationGrouping)
    {
        // Only a modified Guid is queued; an entity with no changes adds nothing to the grouping.
        if (IsModified(item, (ulong)AccountEntityColumn.Guid))
        {
            modificationGrouping.Add(item.Id, AccountEntityColumn.Guid, item.Guid);
        }
    }

	protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader,
			 params AccountEntityColumn[] columnsToRead)
	{
		// The requested columns are ignored and the reader is returned unchanged.
		return dbDataReader;
	}
}

/// <summary>
/// Extensions for <see cref="AccountEntity"/>.
/// </summary>
public static class AccountEntityEntityDataExtensions
{
    /// <summary>
    /// Set a column in the entity from a <see cref="ColumnValue"/>.
    /// </summary>
    /// <param name="item">The entity to set the column in.</param>
    /// <param name="value">The column value to set.</param>
    /// <exception cref="NotImplementedException">Thrown if the column type is not implemented.</exception>
    public static void Set(this AccountEntity item, in ColumnValue<AccountEntityColumn> value)
    {
        switch (value.Column)
        {
        case AccountEntityColumn.Id:
            // Id is assigned only through SetId when a row is read, so a column value cannot
            // change it.
            throw new InvalidOperationException("Setting AccountEntityColumn.Id is forbidden.");

        case AccountEntityColumn.Guid:
            // A null Value clears Guid; a non-string Value makes the cast throw
            // InvalidCastException.
            item.Guid = (string)value.Value;
            break;

        default:
            throw new NotImplementedException($"Unsupported type AccountEntityColumn.{value.Column}");
        }
    }
}
