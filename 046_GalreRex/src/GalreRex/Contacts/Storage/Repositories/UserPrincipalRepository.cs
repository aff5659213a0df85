/*
 * Maps the user principal table onto UserPrincipal objects for the shared data repository base,
 * supplying table-specific column maps, row materialisation, per-column value access and change
 * tracking. The constructor registers a prepared query that selects rows by the Principal value.
 * FindUserPrincipalByPrincipalUri runs that query inside Read and keeps only the first row. By
 * default the repository caches without logging.
 */
using System.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;

namespace OfficeSuite.Contacts.Storage.Repositories;

[AutoGenerateRepository("UserPrincipal")]
public class UserPrincipalRepository : DataRepository<UserPrincipal, UserPrincipalColumn>, IUserPrincipalRepository
{
	/// <summary>
	/// Filled on first access to ColumnToIndexMap and then kept for later lookups.
	/// </summary>
	private Dictionary<UserPrincipalColumn, int> columnToIndexMap;

	public UserPrincipalRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Caching) : base(dataContext, options)
	{
		// Registration must happen here, because FindUserPrincipalByPrincipalUri looks up the
		// prepared command by its method name.
		CreatePrepareCommands();
	}

	private void CreatePrepareCommands()
	{
		// Selects all fields and binds one placeholder, which receives the principal URI.
		var command = new QueryBuilder<UserPrincipalColumn>()
			.Select(AllFields)
			.Where(UserPrincipalColumn.Principal, MatchOperator.Equal, SqlParameter.Next)
			.Build();

		AddPreparedCommand(nameof(FindUserPrincipalByPrincipalUri), command);
	}

	public UserPrincipal FindUserPrincipalByPrincipalUri(string principalUri)
	{
		// Returns the first matching row, or the type's default when no row matches. Any further
		// matches are discarded.
		return Read(ce => ExecuteReadPreparedCommand(nameof(FindUserPrincipalByPrincipalUri), ce, [principalUri])).FirstOrDefault();
	}

protected override Dictionary<UserPrincipalColumn, int> ColumnToIndexMap
{
	get
	{
		if (columnToIndexMap == null)
		{
			// Ordinal 0 is the Id. The remaining ordinals must match the indexes used in
			// CreateItem: Principal at 1, PrincipalRoot at 2 and IsCurrentPrincipal at 3.
			columnToIndexMap = new Dictionary<UserPrincipalColumn, int>
			{	
				{UserPrincipalColumn.Id, 0},
				{UserPrincipalColumn.Principal, 1},
				{UserPrincipalColumn.PrincipalRoot, 2},
				{UserPrincipalColumn.IsCurrentPrincipal, 3}
			};
		}

		return columnToIndexMap;
	}
}
	/// <summary>
	/// Returns unique id representing column
	/// </summary>
	/// <param name="column"></param>
	/// <returns></returns>
	protected override ulong GetColumnValue(UserPrincipalColumn column) => (ulong) column;
	
	/// <summary>
	/// Returns column representing unique id
	/// </summary>
	/// <param name="column"></param>
	/// <returns></returns>
	protected override UserPrincipalColumn GetColumnByValue(ulong column) => (UserPrincipalColumn) column;
	
	protected override string TableName => "UserPrincipal";

	/// <summary>
	/// Creates <see cref="UserPrincipal"/> from data reader.
	/// </summary>
	/// <param name="id">The item's unique identifier.</param>
	/// <param name="dataReader">The <see cref="IDataReader"/> instance.</param>
	/// <returns>Entity instance</returns>
	protected override UserPrincipal CreateItem<TDataReader>(ulong id, TDataReader dataReader)
	{
		// Principal and PrincipalRoot accept database nulls as null strings. IsCurrentPrincipal is
		// read with GetBoolean and no null check.
		var item = new UserPrincipal
		(
			!dataReader.IsDBNull(1) ? dataReader.GetString(1) : null,
			!dataReader.IsDBNull(2) ? dataReader.GetString(2) : null,
			dataReader.GetBoolean(3)
		);
		
		// The id read separately by the base class is attached after construction.
		SetId(item, id);
		
		return item;
	}

	protected override Dictionary<UserPrincipalColumn, string> CreateMap() =>
		new()
		{
			{UserPrincipalColumn.Id, nameof(UserPrincipal.Id)},
			{UserPrincipalColumn.Principal, nameof(UserPrincipal.Principal)},
			{UserPrincipalColumn.PrincipalRoot, nameof(UserPrincipal.PrincipalRoot)},
			{UserPrincipalColumn.IsCurrentPrincipal, nameof(UserPrincipal.IsCurrentPrincipal)},
		};

	protected override object GetValue(UserPrincipal item, UserPrincipalColumn field)
	{
		switch (field)
		{
			case UserPrincipalColumn.Principal:
				// A null string is written as DBNull.Value, so it reads back as null through
				// CreateItem.
				return item.Principal ?? (object)DBNull.Value;
			case UserPrincipalColumn.PrincipalRoot:
				return item.PrincipalRoot ?? (object)DBNull.Value;
			case UserPrincipalColumn.IsCurrentPrincipal:
				return item.IsCurrentPrincipal;
			default:
				// Id and any unlisted column reach this branch and throw.
				throw new NotImplementedException($"Unsupported type {nameof(UserPrincipalColumn)}.{field}");
		}
	}
	
	protected override void Set(UserPrincipal item, in ColumnValue<UserPrincipalColumn> value)
	{
		item.Set(value);
	}

	protected override void AddToModificationGroups(UserPrincipal item, ModificationGrouping<UserPrincipalColumn> modificationGrouping)
	{
		// Only flagged columns are added under the item's Id, so unchanged fields stay out of the
		// update.
		if (IsModified(item, (ulong)UserPrincipalColumn.Principal))
		{
			modificationGrouping.Add(item.Id, UserPrincipalColumn.Principal, item.Principal);
		}
		if (IsModified(item, (ulong)UserPrincipalColumn.PrincipalRoot))
		{
			modificationGrouping.Add(item.Id, UserPrincipalColumn.PrincipalRoot, item.PrincipalRoot);
		}
		if (IsModified(item, (ulong)UserPrincipalColumn.IsCurrentPrincipal))
		{
			modificationGrouping.Add(item.Id, UserPrincipalColumn.IsCurrentPrincipal, item.IsCurrentPrincipal);
		}
	}
	
	/// <summary>
	/// Passes the database reader through as is, without narrowing it to columnsToRead.
	/// </summary>
	protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params UserPrincipalColumn[] columnsToRead) => dbDataReader;
}
