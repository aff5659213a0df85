/*
 * Applies one column's boxed value to a Signature in place; SignatureRepository's Set override
 * forwards to this method. Name and Content are cast to string and Type to SignatureFlags, Id is
 * rejected with InvalidOperationException, and any other column throws NotImplementedException.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Repositories;

public static class SignatureEntityDataExtensions
{
    public static void Set(this Signature item, in ColumnValue<SignatureColumn> value)
    {
        switch (value.Column)
        {
            case SignatureColumn.Id:
                throw new InvalidOperationException("Setting SignatureColumn.Id is forbidden.");
            case SignatureColumn.Name: item.Name = (string)value.Value;
                break;
                
            // If the value cannot be unboxed to SignatureFlags, the cast throws
            // InvalidCastException.
            case SignatureColumn.Type: item.Type = (SignatureFlags)value.Value;
                break;
                
            case SignatureColumn.Content: item.Content = (string)value.Value;
                break;
            
            default: throw new NotImplementedException($"Unsupported type SignatureColumn.{value.Column}");
        }
    }
}
