/*
 * Applies one column's new value to an AccountSetting in place. Key and Value are cast from the
 * boxed value to string and assigned, Id is rejected with InvalidOperationException, and any other
 * column throws NotImplementedException.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Repositories;

public static class AccountSettingEntityDataExtensions
{
    public static void Set(this AccountSetting item, in ColumnValue<SettingColumn> value)
    {
        switch (value.Column)
        {
            case SettingColumn.Id:
                throw new InvalidOperationException("Setting SettingColumn.Id is forbidden.");
            // A value that is not a string throws InvalidCastException, while a null value is
            // stored as null.
            case SettingColumn.Key: item.Key = (string)value.Value;
                break;
                
            case SettingColumn.Value: item.Value = (string)value.Value;
                break;
            
            default: throw new NotImplementedException($"Unsupported type SettingColumn.{value.Column}");
        }
    }
}
