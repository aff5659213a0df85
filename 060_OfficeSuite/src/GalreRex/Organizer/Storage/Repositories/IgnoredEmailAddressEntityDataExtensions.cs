/*
 * Writes one column's boxed value into an IgnoredEmailAddress; IgnoredEmailAddressRepository's Set
 * override forwards here. DisplayName and Email are cast to string and assigned, Id throws
 * InvalidOperationException, and an unknown column throws NotImplementedException.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Storage.Repositories;

public static class IgnoredEmailAddressEntityDataExtensions
{
    public static void Set(this IgnoredEmailAddress item, in ColumnValue<IgnoredEmailAddressColumn> value)
    {
        switch (value.Column)
        {
            case IgnoredEmailAddressColumn.Id:
                throw new InvalidOperationException("Setting IgnoredEmailAddressColumn.Id is forbidden.");
            // Null is stored as null, and a value that is not a string throws
            // InvalidCastException.
            case IgnoredEmailAddressColumn.DisplayName: item.DisplayName = (string)value.Value;
                break;
                
            case IgnoredEmailAddressColumn.Email: item.Email = (string)value.Value;
                break;
            
            default: throw new NotImplementedException($"Unsupported type IgnoredEmailAddressColumn.{value.Column}");
        }
    }
}
