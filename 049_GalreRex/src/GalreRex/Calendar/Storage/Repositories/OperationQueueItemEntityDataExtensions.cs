/*
 * Applies one column value to an OperationQueueItem, refusing Id and rejecting unlisted columns;
 * EntityId needs a non-null boxed ulong, while Key and Value accept null strings.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class OperationQueueItemEntityDataExtensions
{
	public static void Set(this OperationQueueItem item, in ColumnValue<OperationQueueItemColumn> value)
	{
		switch (value.Column)
		{
			case OperationQueueItemColumn.Id:
				throw new InvalidOperationException("Setting OperationQueueItemColumn.Id is forbidden.");
			case OperationQueueItemColumn.EntityId:
				item.EntityId = (ulong)value.Value!;
				break;
			case OperationQueueItemColumn.Key:
				item.Key = (string?)value.Value;
				break;
			// This case sets the item's own Value property, which is separate from the Value on
			// the ColumnValue being read.
			case OperationQueueItemColumn.Value:
				item.Value = (string?)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type OperationQueueItemColumn.{value.Column}");
		}
	}
}
