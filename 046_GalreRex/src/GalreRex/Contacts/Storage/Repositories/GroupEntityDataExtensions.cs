/*
 * Writes one column value onto a Group entity: FolderId, Name or Notes are set, Id throws
 * InvalidOperationException, and any other column throws NotImplementedException.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class GroupEntityDataExtensions
{
    public static void Set(this Group item, in ColumnValue<GroupColumn> value)
    {
        switch (value.Column)
        {
            case GroupColumn.Id:
                throw new InvalidOperationException("Setting GroupColumn.Id is forbidden.");
            // FolderId is a non-nullable ulong, so the payload must be a number and not null.
            case GroupColumn.FolderId:
                item.FolderId = (ulong)value.Value;
                break;
            case GroupColumn.Name:
                item.Name = (string)value.Value;
                break;
            case GroupColumn.Notes:
                item.Notes = (string)value.Value;
                break;
            default:
                throw new NotImplementedException($"Unsupported type GroupColumn.{value.Column}");
        }
    }
}
