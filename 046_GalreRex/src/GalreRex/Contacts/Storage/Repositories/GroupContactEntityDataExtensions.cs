/*
 * Sets one column of a GroupContact entity from a column value, casting the payload to the
 * matching property type. Id is refused and unknown columns throw.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class GroupContactEntityDataExtensions
{
    public static void Set(this GroupContact item, in ColumnValue<GroupContactColumn> value)
    {
        switch (value.Column)
        {
            case GroupContactColumn.Id:
                throw new InvalidOperationException("Setting GroupContactColumn.Id is forbidden.");
            case GroupContactColumn.GroupId:
                item.GroupId = (ulong)value.Value;
                break;
            // ContactId and ContactAccountId are nullable, so a null payload clears them, while
            // GroupId above needs a non-null ulong.
            case GroupContactColumn.ContactId:
                item.ContactId = (ulong?)value.Value;
                break;
            case GroupContactColumn.ContactAccountId:
                item.ContactAccountId = (int?)value.Value;
                break;
            // The ContactEmail, ContactDisplayName, ContactOrganization and ContactTitle columns
            // are plain strings copied as given, with no checks on format or length.
            case GroupContactColumn.ContactEmail:
                item.ContactEmail = (string)value.Value;
                break;
            case GroupContactColumn.ContactDisplayName:
                item.ContactDisplayName = (string)value.Value;
                break;
            case GroupContactColumn.ContactOrganization:
                item.ContactOrganization = (string)value.Value;
                break;
            case GroupContactColumn.ContactTitle:
                item.ContactTitle = (string)value.Value;
                break;
            default:
                throw new NotImplementedException($"Unsupported type GroupContactColumn.{value.Column}");
        }
    }
}
