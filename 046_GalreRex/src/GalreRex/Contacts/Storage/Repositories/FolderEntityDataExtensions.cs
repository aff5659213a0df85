/*
 * Applies one column value to a Folder entity through a switch over FolderColumn, casting the
 * payload to each property's type. Id is refused and unlisted columns throw, so each call either
 * changes exactly one property or throws without changing any.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class FolderEntityDataExtensions
{
    public static void Set(this Folder item, in ColumnValue<FolderColumn> value)
    {
        switch (value.Column)
        {
            case FolderColumn.Id:
                throw new InvalidOperationException("Setting FolderColumn.Id is forbidden.");
            // UserPrincipalId and ParentFolderId are nullable ulong, so null is accepted for them,
            // unlike SubfoldersCount.
            case FolderColumn.UserPrincipalId:
                item.UserPrincipalId = (ulong?)value.Value;
                break;
            case FolderColumn.SyncStatus:
                // global:: starts name lookup at the root namespace, so this resolves to
                // OfficeSuite.Storage.Enums.SyncStatus and not to a like-named type under the
                // enclosing namespaces.
                item.SyncStatus = (global::OfficeSuite.Storage.Enums.SyncStatus)value.Value;
                break;
            case FolderColumn.ParentFolderId:
                item.ParentFolderId = (ulong?)value.Value;
                break;
            case FolderColumn.IsReadOnly:
                item.IsReadOnly = (bool)value.Value;
                break;
            // IsChecked is the only nullable bool among the flags; IsReadOnly, IsExpanded and
            // Local need a non-null bool.
            case FolderColumn.IsChecked:
                item.IsChecked = (bool?)value.Value;
                break;
            case FolderColumn.IsExpanded:
                item.IsExpanded = (bool)value.Value;
                break;
            case FolderColumn.Local:
                item.Local = (bool)value.Value;
                break;
            case FolderColumn.RemoteId:
                item.RemoteId = (string)value.Value;
                break;
            case FolderColumn.RemoteVersionId:
                item.RemoteVersionId = (string)value.Value;
                break;
            case FolderColumn.CardVersion:
                item.CardVersion = (string)value.Value;
                break;
            case FolderColumn.Name:
                item.Name = (string)value.Value;
                break;
            case FolderColumn.ResourceTypes:
                // ResourceTypes and UserPrivileges take enums from GalreRex.Dav.Domain.Enums, and
                // FolderFlags takes one from Organizer.Common.Enums. Each is stored as the enum
                // value with no translation.
                item.ResourceTypes = (GalreRex.Dav.Domain.Enums.ResourceTypes)value.Value;
                break;
            case FolderColumn.FolderFlags:
                item.FolderFlags = (Organizer.Common.Enums.FolderFlags)value.Value;
                break;
            case FolderColumn.ResourceClass:
                item.ResourceClass = (string)value.Value;
                break;
            case FolderColumn.SupportedReportSet:
                item.SupportedReportSet = (string)value.Value;
                break;
            case FolderColumn.UserPrivileges:
                item.UserPrivileges = (GalreRex.Dav.Domain.Enums.UserPrivileges)value.Value;
                break;
            case FolderColumn.SubfoldersCount:
                item.SubfoldersCount = (ulong)value.Value;
                break;
            default:
                throw new NotImplementedException($"Unsupported type FolderColumn.{value.Column}");
        }
    }
}
