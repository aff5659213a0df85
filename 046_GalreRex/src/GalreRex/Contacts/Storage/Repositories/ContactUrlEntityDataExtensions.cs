/*
 * Sets one column of a ContactUrl entity from a column value: ContactId, Url and Purpose are
 * written, Id throws InvalidOperationException, and any other column throws
 * NotImplementedException.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class ContactUrlEntityDataExtensions
{
    public static void Set(this ContactUrl item, in ColumnValue<ContactUrlColumn> value)
    {
        switch (value.Column)
        {
            case ContactUrlColumn.Id:
                throw new InvalidOperationException("Setting ContactUrlColumn.Id is forbidden.");
            // ContactId is a non-nullable ulong, so the payload must be a number and not null.
            case ContactUrlColumn.ContactId:
                item.ContactId = (ulong)value.Value;
                break;
            case ContactUrlColumn.Url:
                item.Url = (string)value.Value;
                break;
            case ContactUrlColumn.Purpose:
                item.Purpose = (string)value.Value;
                break;
            default:
                throw new NotImplementedException($"Unsupported type ContactUrlColumn.{value.Column}");
        }
    }
}
