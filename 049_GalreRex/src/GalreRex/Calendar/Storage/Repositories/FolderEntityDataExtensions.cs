/*
 * Applies one column value to a calendar Folder entity, choosing the property by switching on
 * FolderColumn and unboxing the boxed value to that property's type. Setting Id throws
 * InvalidOperationException, and columns absent from the switch throw NotImplementedException.
 * Enum columns are assigned whole: the new value replaces the property rather than being merged
 * with it, so the caller passes the complete value.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class FolderEntityDataExtensions
{
	public static void Set(this Folder item, in ColumnValue<FolderColumn> value)
	{
		switch (value.Column)
		{
			case FolderColumn.Id:
				throw new InvalidOperationException("Setting FolderColumn.Id is forbidden.");
			case FolderColumn.SyncStatus:
				item.SyncStatus = (SyncStatus)value.Value!;
				break;
			// Nullable columns such as ParentFolderId, IsChecked, DefaultCalendar and OrderIndex
			// accept null and store it; a null for IsExpanded, Local or any other non-nullable
			// column throws NullReferenceException.
			case FolderColumn.ParentFolderId:
				item.ParentFolderId = (ulong?)value.Value;
				break;
			case FolderColumn.IsChecked:
				item.IsChecked = (bool?)value.Value;
				break;
			case FolderColumn.IsExpanded:
				item.IsExpanded = (bool)value.Value!;
				break;
			case FolderColumn.Local:
				item.Local = (bool)value.Value!;
				break;
			case FolderColumn.RemoteId:
				item.RemoteId = (string?)value.Value;
				break;
			case FolderColumn.RemoteVersionId:
				item.RemoteVersionId = (string?)value.Value;
				break;
			case FolderColumn.Name:
				item.Name = (string?)value.Value;
				break;
			case FolderColumn.Components:
				item.Components = (CalendarComponents)value.Value!;
				break;
			// ResourceTypes and UserPrivileges resolve to the GalreRex.Dav.Domain.Enums types
			// named by the using aliases, not to any same-named type in the other imported
			// namespaces.
			case FolderColumn.ResourceTypes:
				item.ResourceTypes = (ResourceTypes)value.Value!;
				break;
			case FolderColumn.FolderFlags:
				item.FolderFlags = (FolderFlags)value.Value!;
				break;
			case FolderColumn.ResourceClass:
				item.ResourceClass = (string?)value.Value;
				break;
			case FolderColumn.SupportedReportSet:
				item.SupportedReportSet = (string?)value.Value;
				break;
			case FolderColumn.Color:
				item.Color = (string?)value.Value;
				break;
			case FolderColumn.Description:
				item.Description = (string?)value.Value;
				break;
			case FolderColumn.CalendarTimeZone:
				item.CalendarTimeZone = (string?)value.Value;
				break;
			case FolderColumn.DefaultCalendar:
				item.DefaultCalendar = (bool?)value.Value;
				break;
			case FolderColumn.OrderIndex:
				item.OrderIndex = (int?)value.Value;
				break;
			case FolderColumn.ScheduleTransparency:
				item.ScheduleTransparency = (EventTransparency)value.Value!;
				break;
			case FolderColumn.UserPrincipal:
				item.UserPrincipal = (string?)value.Value;
				break;
			case FolderColumn.UserPrivileges:
				item.UserPrivileges = (UserPrivileges)value.Value!;
				break;
			case FolderColumn.PrincipalRoot:
				item.PrincipalRoot = (string?)value.Value;
				break;
			case FolderColumn.IsCurrentPrincipal:
				item.IsCurrentPrincipal = (bool)value.Value!;
				break;
			// SubfoldersCount is stored as given; this method does not compare it with the
			// folder's actual children or check it against any other column.
			case FolderColumn.SubfoldersCount:
				item.SubfoldersCount = (ulong)value.Value!;
				break;
			default:
				throw new NotImplementedException($"Unsupported type FolderColumn.{value.Column}");
		}
	}
}
