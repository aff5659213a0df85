/*
 * Copies one column value onto a Contact entity, using a switch that maps each ContactColumn to
 * its property and casts the payload to that property's type. The column enum and the entity must
 * stay in step: each settable column needs its own case, the Id column is refused, and a column
 * without a case ends in the default branch. No state is kept between calls, so each call changes
 * at most the one property named by the column.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class ContactEntityDataExtensions
{
    /// <summary>
    /// Extension method, so callers write contact.Set(columnValue). For example, a value with
    /// Column FirstName and Value "Ann" reaches the FirstName case and leaves item.FirstName as
    /// "Ann", with every other property untouched.
    /// </summary>
    public static void Set(this Contact item, in ColumnValue<ContactColumn> value)
    {
        switch (value.Column)
        {
            // A request for Id throws InvalidOperationException before any property changes.
            case ContactColumn.Id:
                throw new InvalidOperationException("Setting ContactColumn.Id is forbidden.");
            case ContactColumn.FolderId:
                item.FolderId = (ulong)value.Value;
                break;
            case ContactColumn.RemoteId:
                item.RemoteId = (string)value.Value;
                break;
            case ContactColumn.ComponentIdentifier:
                item.ComponentIdentifier = (string)value.Value;
                break;
            case ContactColumn.RemoteVersionId:
                item.RemoteVersionId = (string)value.Value;
                break;
            case ContactColumn.SyncFlag:
                item.SyncFlag = (Organizer.Common.Enums.SyncFlag)value.Value;
                break;
            case ContactColumn.LocalVersion:
                item.LocalVersion = (ulong)value.Value;
                break;
            case ContactColumn.Type:
                // Type, Class and Gender take enums from VCardParser.Types, and no parsing from
                // text happens here.
                item.Type = (VCardParser.Types.Kind)value.Value;
                break;
            case ContactColumn.Class:
                item.Class = (VCardParser.Types.ClassificationType)value.Value;
                break;
            case ContactColumn.Prefix:
                item.Prefix = (string)value.Value;
                break;
            case ContactColumn.FirstName:
                item.FirstName = (string)value.Value;
                break;
            case ContactColumn.MiddleName:
                item.MiddleName = (string)value.Value;
                break;
            case ContactColumn.LastName:
                item.LastName = (string)value.Value;
                break;
            case ContactColumn.Suffix:
                item.Suffix = (string)value.Value;
                break;
            case ContactColumn.DisplayName:
                item.DisplayName = (string)value.Value;
                break;
            case ContactColumn.NickName:
                item.NickName = (string)value.Value;
                break;
            case ContactColumn.Birthday:
                // Birthday and Anniversary are nullable DateTime, so a null payload clears them.
                item.Birthday = (DateTime?)value.Value;
                break;
            case ContactColumn.Gender:
                item.Gender = (VCardParser.Types.Gender)value.Value;
                break;
            case ContactColumn.FileAs:
                item.FileAs = (string)value.Value;
                break;
            case ContactColumn.Comment:
                item.Comment = (string)value.Value;
                break;
            case ContactColumn.Description:
                item.Description = (string)value.Value;
                break;
            case ContactColumn.Organization:
                item.Organization = (string)value.Value;
                break;
            case ContactColumn.Title:
                item.Title = (string)value.Value;
                break;
            case ContactColumn.Anniversary:
                item.Anniversary = (DateTime?)value.Value;
                break;
            case ContactColumn.Department:
                item.Department = (string)value.Value;
                break;
            case ContactColumn.TimeZone:
                item.TimeZone = (string)value.Value;
                break;
            case ContactColumn.FbUrl:
                item.FbUrl = (string)value.Value;
                break;
            case ContactColumn.Categories:
                item.Categories = (string)value.Value;
                break;
            // A column with no case above, such as a new ContactColumn member, throws
            // NotImplementedException, so each new column needs its own case here.
            default:
                throw new NotImplementedException($"Unsupported type ContactColumn.{value.Column}");
        }
    }
}
