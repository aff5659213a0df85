/*
 * Sets one column of an OperationQueueItem entity from a column value, covering EntityId,
 * ItemType, Key and Value. Id and unknown columns throw.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class OperationQueueItemEntityDataExtensions
{
    public static void Set(this OperationQueueItem item, in ColumnValue<OperationQueueItemColumn> value)
    {
        switch (value.Column)
        {
            case OperationQueueItemColumn.Id:
                throw new InvalidOperationException("Setting OperationQueueItemColumn.Id is forbidden.");
            case OperationQueueItemColumn.EntityId:
                item.EntityId = (ulong)value.Value;
                break;
            // ItemType takes the OperationQueueItemType enum as given, with no mapping.
            case OperationQueueItemColumn.ItemType:
                item.ItemType = (OperationQueueItemType)value.Value;
                break;
            case OperationQueueItemColumn.Key:
                item.Key = (string)value.Value;
                break;
            // item.Value is the entity's own string property, while value.Value is the column
            // payload being copied into it.
            case OperationQueueItemColumn.Value:
                item.Value = (string)value.Value;
                break;
            default:
                throw new NotImplementedException($"Unsupported type OperationQueueItemColumn.{value.Column}");
        }
    }
}
