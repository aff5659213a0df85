/*
 * Reads and writes mail address rows (Id, Address, Name, IsDeleted) through the DataRepository
 * base class, and adds two prepared queries that are built once in the constructor.
 * FindByAddressAndName and Search run those commands by name inside Read. The overrides below give
 * the base class the table name, the column names and the reader ordinals, build MailAddress
 * objects from rows, and turn changed properties back into column values. The ordinals in
 * ColumnToIndexMap and CreateItem, and the names in CreateMap, must stay in step.
 */
using System.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using System.Text;

namespace OfficeSuite.Mail.Storage.Repositories;

[AutoGenerateRepository("MailAddress")]
internal partial class MailAddressRepository : DataRepository<MailAddress, MailAddressColumn>, IMailAddressRepository
{
    /// <summary>
    /// Cache behind ColumnToIndexMap. It stays null until that property is first read and is reused
    /// after that.
    /// </summary>
    private Dictionary<MailAddressColumn, int>? columnToIndexMap;

    public MailAddressRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.UseReadCache)
        : base(dataContext, options)
    {
        // Runs during construction, so both named commands exist before either query method can
        // execute them. The builders read TableName and FieldsToColumnNameMap, so those members
        // must already work at this point.
        this.CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        var findByAddressAndNameCommandText = this.BuildFindByAddressAndNameQuery();
        // The count matches the parameter indices used in the SQL: 0 to 2 here, and 0 to 1 for
        // Search.
        this.AddPreparedCommand("FindByAddressAndName", findByAddressAndNameCommandText, 3);
        var searchCommandText = this.BuildSearchQuery();

        this.AddPreparedCommand("Search", searchCommandText, 2);
    }

    private string BuildFindByAddressAndNameQuery()
    {
        StringBuilder command = new StringBuilder();
        command.Append("SELECT");
        SqlStringFactory.AppendColumnNames(command, this.SelectPreparedCommandColumns);
        command.Append("FROM");
        SqlStringFactory.AppendTableName(command, this.TableName);
        // Shape: Address against parameter 0 through the lower-case helpers, AND (Name = p1 OR
        // (Name = p2 AND p1 IS NULL)). In SQL, Name = NULL is never true, so a null name needs the
        // second branch.
        command.Append("WHERE");
        SqlStringFactory.AppendLowerColumnName(command, this.FieldsToColumnNameMap[MailAddressColumn.Address]);
        command.Append("=");
        SqlStringFactory.AppendLowerParameter(command, 0);
        SqlStringFactory.AppendAnd(command);
        command.Append('(');
        SqlStringFactory.AppendColumnEqualsParameter(command, this.FieldsToColumnNameMap[MailAddressColumn.Name], 1);
        SqlStringFactory.AppendOr(command);
        // Trace: for name "Ann" only Name = 'Ann' can match, because p1 IS NULL fails. For a null
        // name only rows whose Name equals p2 (the empty string) match. Rows with a NULL Name
        // match in neither case.
        command.Append('(');
        SqlStringFactory.AppendColumnEqualsParameter(command, this.FieldsToColumnNameMap[MailAddressColumn.Name], 2);
        SqlStringFactory.AppendAnd(command);
        SqlStringFactory.AppendParameterIsNull(command, 1);
        command.Append(')');
        command.Append(')');
        command.Append(';');
        return command.ToString();
    }

    private string BuildSearchQuery()
    {
        StringBuilder command = new StringBuilder();
        command.Append("SELECT");
        SqlStringFactory.AppendColumnNames(command, this.SelectPreparedCommandColumns);
        command.Append("FROM");
        SqlStringFactory.AppendTableName(command, this.TableName);
        command.Append("WHERE");
        // Search binds false to parameter 0, so deleted addresses are left out.
        SqlStringFactory.AppendColumnEqualsParameter(command, this.FieldsToColumnNameMap[MailAddressColumn.IsDeleted], 0);
        SqlStringFactory.AppendAnd(command);
        command.Append('(');
        // Both LIKE tests use parameter 1, so one text is tried against the name and the address,
        // and either match is enough.
        SqlStringFactory.AppendLikeLower(command, this.FieldsToColumnNameMap[MailAddressColumn.Name], 1);
        SqlStringFactory.AppendOr(command);
        SqlStringFactory.AppendLikeLower(command, this.FieldsToColumnNameMap[MailAddressColumn.Address], 1);
        command.Append(')');
        command.Append(';');

        return command.ToString();
    }

    /// <summary>
    /// Searches for a mail address that has the specified email address.
    /// </summary>
    /// <param name="address">The email address to find.</param>
    /// <param name="name">The name to match; when undefined, only addresses with an empty name match.</param>
    public IReadOnlyList<MailAddress> FindByAddressAndName(string address, string? name)
    {
        return this.Read((ce) =>
        {
            // The third value, string.Empty, is p2. This is what makes a null name select rows
            // with an empty Name.
            var items = this.ExecuteReadPreparedCommand("FindByAddressAndName", ce, [address, name, string.Empty]);
            return items;
        });
    }

    public IReadOnlyList<MailAddress> Search(string searchText)
    {
        return this.Read((ce) =>
        {
            var items = this.ExecuteReadPreparedCommand(
                "Search",
                ce,
                [false, SqlStringFactory.EscapeLikeClauseString(searchText) + "%"]);
            return items;
        });
    }

    /// <inheritdoc />
    protected override Dictionary<MailAddressColumn, int> ColumnToIndexMap
        => this.columnToIndexMap ??= new Dictionary<MailAddressColumn, int>()
        {
            [MailAddressColumn.Id] = 0,
            [MailAddressColumn.Address] = 1,
            [MailAddressColumn.Name] = 2,
            [MailAddressColumn.IsDeleted] = 3,
        };

    /// <inheritdoc />
    protected override ulong GetColumnValue(MailAddressColumn column) => (ulong)column;

    /// <inheritdoc />
    protected override MailAddressColumn GetColumnByValue(ulong column) => (MailAddressColumn)column;

    /// <inheritdoc />
    protected override string TableName => "MailAddress";

    /// <inheritdoc />
    protected override MailAddress CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Ordinals 1 to 3 are the ones ColumnToIndexMap gives to Address, Name and IsDeleted. Id
        // comes in as the id argument. NULL text becomes null, while IsDeleted has no null check.
        var result = new MailAddress(
            address: !dataReader.IsDBNull(1) ? dataReader.GetString(1) : null,
            name: !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null,
            isDeleted: dataReader.GetBoolean(3));
        SetId(result, id);
        return result;
    }

    /// <inheritdoc />
    protected override Dictionary<MailAddressColumn, string> CreateMap()
        => new()
        {
            [MailAddressColumn.Id] = "Id",
            [MailAddressColumn.Address] = "Address",
            [MailAddressColumn.Name] = "Name",
            [MailAddressColumn.IsDeleted] = "IsDeleted",
        };

    /// <inheritdoc />
    protected override object GetValue(MailAddress item, MailAddressColumn field)
    {
        // A null property becomes DBNull.Value, so the database stores SQL NULL. Id has no arm, so
        // asking for it throws NotImplementedException.
        return field switch
        {
            MailAddressColumn.Address => (object?)item.Address ?? DBNull.Value,
            MailAddressColumn.Name => (object?)item.Name ?? DBNull.Value,
            MailAddressColumn.IsDeleted => item.IsDeleted,
            _ => throw new NotImplementedException($"Unsupported type MailAddressColumn.{field}")
        };
    }

    /// <inheritdoc />
    protected override void Set(MailAddress item, in ColumnValue<MailAddressColumn> value)
        => MailAddressEntityDataExtensions.Set(item, in value);

    /// <inheritdoc />
    protected override void AddToModificationGroups(MailAddress item, ModificationGrouping<MailAddressColumn> modificationGrouping)
    {
        // Only properties whose modified flag is set are added, so an unchanged item adds nothing.
        if (IsModified(item, ReferenceModified_Address))
        {
            modificationGrouping.Add(item.Id, MailAddressColumn.Address, item.Address);
        }

        if (IsModified(item, ReferenceModified_Name))
        {
            modificationGrouping.Add(item.Id, MailAddressColumn.Name, item.Name);
        }

        if (IsModified(item, ReferenceModified_IsDeleted))
        {
            modificationGrouping.Add(item.Id, MailAddressColumn.IsDeleted, item.IsDeleted);
        }
    }

    /// <inheritdoc />
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailAddressColumn[] columnsToRead)
        => dbDataReader;
}
