/*
 * Writes one column value onto a ContactTelephone entity, mapping ContactId, Telephone, Purpose
 * and Preference to their properties and refusing the Id column.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class ContactTelephoneEntityDataExtensions
{
    public static void Set(this ContactTelephone item, in ColumnValue<ContactTelephoneColumn> value)
    {
        switch (value.Column)
        {
            case ContactTelephoneColumn.Id:
                throw new InvalidOperationException("Setting ContactTelephoneColumn.Id is forbidden.");
            case ContactTelephoneColumn.ContactId:
                item.ContactId = (ulong)value.Value;
                break;
            case ContactTelephoneColumn.Telephone:
                item.Telephone = (string)value.Value;
                break;
            case ContactTelephoneColumn.Purpose:
                item.Purpose = (string)value.Value;
                break;
            // Preference is a plain int, so unlike Telephone and Purpose it can't store a null
            // payload.
            case ContactTelephoneColumn.Preference:
                item.Preference = (int)value.Value;
                break;
            // A column without a case throws rather than being silently ignored.
            default:
                throw new NotImplementedException($"Unsupported type ContactTelephoneColumn.{value.Column}");
        }
    }
}
