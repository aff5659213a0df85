/*
 * Reads lightweight summaries of contact groups from the Group table for one Account.
 * GetGroupMinData returns, for each requested id, the group's folder, name and number of
 * GroupContact rows, keyed by ListItemId. GetGroups selects only the columns needed for the
 * requested sort properties and returns one array of comparable sort values per row.
 * BuildSortPropertiesString and ReadSortProperties must agree on which sort types have a column,
 * because the reader ordinals depend on it.
 */
namespace OfficeSuite.Contacts.Storage.Repositories;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;

public class GroupMinDataRepository : BaseDataRepository, IGroupMinDataRepository
{
	/// <summary>
	/// Stamped onto every returned GroupMinData and ListItemId.
	/// </summary>
	private readonly Account account;

	public GroupMinDataRepository(DataContext dataContext, Account account) : base(dataContext, false)
	{
		this.account = account;
	}

	protected override string TableName => "Group";

	public Dictionary<ListItemId, GroupMinData> GetGroupMinData(IEnumerable<ulong> uniqueItemIds)
	{
		return Read((IExecutionContext executionContext) =>
		{
			Dictionary<ListItemId, GroupMinData> groupsById = new Dictionary<ListItemId, GroupMinData>();
			// The id list is joined into the IN clause, and the correlated subquery counts
			// GroupContact rows per group.
			using (DataCommand cmd = CreateCommand(executionContext, $"SELECT\r\ng.Id,\r\ng.FolderId,\r\ng.Name,\r\n(SELECT COUNT(Id) FROM GroupContact WHERE GroupId = g.Id)\r\nFROM \"{TableName}\" g\r\nWHERE g.Id IN({string.Join(",", uniqueItemIds)});"))
			{
				using IDataReader dataReader = executionContext.ExecuteReader(cmd);
				while (dataReader.Read())
				{
					GroupMinData groupMinData = new GroupMinData
					{
						Id = (ulong)dataReader.GetInt64(0),
						Account = account,
						FolderId = (ulong)dataReader.GetInt64(1),
						DisplayName = (dataReader.GetValue(2) as string),
						ContactsCount = (ulong)dataReader.GetInt64(3)
					};
					// The key uses the id narrowed to int together with the constant 1, the same
					// form ReadSortProperties builds for Id and Date.
					groupsById.Add(new ListItemId(groupMinData.Account, (int)groupMinData.Id, 1), groupMinData);
				}
				return groupsById;
			}
		});
	}

	public List<IComparable[]> GetGroups(SortProperty[] sortProperties, string @where)
	{
		string sortPropertiesString = BuildSortPropertiesString(sortProperties);
		return Read(delegate(IExecutionContext executionContext)
		{
			using (DataCommand cmd = CreateCommand(executionContext, $"\r\n                    SELECT {sortPropertiesString} FROM [{TableName}] g WHERE {@where};"))
			{
				List<IComparable[]> groups = new List<IComparable[]>();
				using (IDataReader dataReader = executionContext.ExecuteReader(cmd))
				{
					while (dataReader.Read())
					{
						IComparable[] sortValues = ReadSortProperties(dataReader, account, sortProperties);
						groups.Add(sortValues);
					}
				}
				return groups;
			}
		});
	}

	private string BuildSortPropertiesString(SortProperty[] sortProperties)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (SortProperty sortProperty in sortProperties)
		{
			// Sort types with no column add nothing to the select list.
			bool hasNoColumn = false;
			switch (sortProperty.Type)
			{
				case SortPropertyType.Id:
				case SortPropertyType.Date:
					stringBuilder.Append("g.Id");
					break;
				case SortPropertyType.DisplayName:
				case SortPropertyType.ContactName:
				case SortPropertyType.ContactGroupName:
					stringBuilder.Append("g.Name");
					break;
				default:
					hasNoColumn = true;
					break;
			}
			if (!hasNoColumn && sortProperty != sortProperties.Last())
			{
				stringBuilder.Append(",");
			}
		}
		// Removes a comma left behind when the last property has no column. For example, [Id,
		// AlphabetGrouping] builds "g.Id," and trims it to "g.Id". An empty result falls back to
		// "g.Id".
		string sortColumns = stringBuilder.ToString().TrimEnd(',');
		return (sortColumns.Length > 0) ? sortColumns : "g.Id";
	}

	private IComparable[] ReadSortProperties(IDataReader reader, Account account, SortProperty[] sortProperties)
	{
		IComparable[] sortValues = new IComparable[sortProperties.Length];
		// AlphabetGrouping has no selected column, so later ordinals shift left. For example, with
		// [AlphabetGrouping, DisplayName] the query selects only g.Name, and i=1 reads ordinal 0.
		int columnlessCount = 0;
		for (int i = 0; i < sortProperties.Length; i++)
		{
			switch (sortProperties[i].Type)
			{
				case SortPropertyType.Id:
				case SortPropertyType.Date:
					sortValues[i] = new ListItemId(account, reader.GetInt32(i - columnlessCount), 1);
					break;
				case SortPropertyType.DisplayName:
				case SortPropertyType.ContactName:
				case SortPropertyType.ContactGroupName:
					// A NULL name sorts as an empty string rather than null.
					sortValues[i] = (reader.GetValue(i - columnlessCount) as string ?? string.Empty);
					break;
				case SortPropertyType.AlphabetGrouping:
					sortValues[i] = string.Empty;
					columnlessCount++;
					break;
			}
		}
		return sortValues;
	}
}
