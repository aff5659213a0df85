/*
 * Writes one column's boxed value into an ApplicationSetting. Key and Value take the value cast to
 * string, Id throws InvalidOperationException because it cannot be changed, and any other column
 * throws NotImplementedException.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Repositories;

public static class ApplicationSettingEntityDataExtensions
{
    public static void Set(this ApplicationSetting item, in ColumnValue<SettingColumn> value)
    {
        switch (value.Column)
        {
            case SettingColumn.Id:
                throw new InvalidOperationException("Setting SettingColumn.Id is forbidden.");
            // The cast throws InvalidCastException for a value that is not a string, and null
            // passes through as null.
            case SettingColumn.Key: item.Key = (string)value.Value;
                break;
                
            case SettingColumn.Value: item.Value = (string)value.Value;
                break;
            
            default: throw new NotImplementedException($"Unsupported type SettingColumn.{value.Column}");
        }
    }
}
