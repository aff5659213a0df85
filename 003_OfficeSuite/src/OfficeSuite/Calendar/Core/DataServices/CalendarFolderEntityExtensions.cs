using QuareFen.Core.Contracts;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Calendar.Core.DataServices;

public static class CalendarFolderEntityExtensions
{
    /// <summary>
    /// Builds a new folder from a server listing. SyncStatus, DefaultCalendar, PrincipalRoot, Local
    /// and FolderFlags keep their defaults. The report set is stored comma-joined, so {a, b}
    /// becomes "a,b".
    /// </summary>
    public static Folder ToFolderEntity(this ChildCalendar childCalendar)
    {
        return new Folder
        {
            CalendarTimeZone = childCalendar.CalendarTimeZone,
            Color = childCalendar.Color,
            Components = childCalendar.Components,
            Description = childCalendar.Description,
            Name = childCalendar.DisplayName,
            OrderIndex = childCalendar.Order,
            RemoteId = childCalendar.CalendarUri,
            RemoteVersionId = childCalendar.CTag,
            ResourceClass = childCalendar.ResourceClass,
            ResourceTypes = childCalendar.ResourceTypes,
            ScheduleTransparency = childCalendar.ScheduleTransparency,
            UserPrincipal = childCalendar.UserPrincipal,
            UserPrivileges = childCalendar.UserPrivileges,
            SupportedReportSet = string.Join(",", childCalendar.SupportedReportSet),
        };
    }

    /// <summary>
    /// Overwrites the server-derived fields of an existing folder, and a null source leaves it
    /// unchanged. Local and FolderFlags are not copied, so they survive a refresh.
    /// </summary>
    public static void UpdateFrom(this Folder updated, Folder from)
    {
        if (from != default)
        {
            updated.RemoteId = from.RemoteId;
            updated.SyncStatus = from.SyncStatus;
            updated.RemoteVersionId = from.RemoteVersionId;
            updated.Name = from.Name;
            updated.Components = from.Components;
            updated.ResourceTypes = from.ResourceTypes;
            updated.ResourceClass = from.ResourceClass;
            updated.SupportedReportSet = from.SupportedReportSet;

            // A listing without a color keeps the current one, while every other field here is
            // overwritten even with null.
            if (from.Color != default)
            {
                updated.Color = from.Color;
            }

            updated.Description = from.Description;
            updated.CalendarTimeZone = from.CalendarTimeZone;
            updated.DefaultCalendar = from.DefaultCalendar;
            updated.OrderIndex = from.OrderIndex;
            updated.ScheduleTransparency = from.ScheduleTransparency;
            updated.UserPrincipal = from.UserPrincipal;
            updated.UserPrivileges = from.UserPrivileges;
            updated.PrincipalRoot = from.PrincipalRoot;
        }
    }

    /// <summary>
    /// Creating is stricter than editing or deleting because it also needs the calendar resource
    /// type, no proxy type and no ExchangeCalendar flag.
    /// </summary>
    public static bool CanCreateEvents(this Folder folder)
    {
        // The folder is local or we have write access
        var result = folder.Local || folder.UserPrivileges.HasFlag(UserPrivileges.WKEY_Write);

        // The resource is a calendar
        result &= folder.ResourceTypes.HasFlag(ResourceTypes.Calendar);

        // The resource is not a 'calendar proxy read...' or 'calendar proxy write...'
        result &= !folder.ResourceTypes.HasFlag(ResourceTypes.CalendarProxyRead);
        result &= !folder.ResourceTypes.HasFlag(ResourceTypes.CalendarProxyWrite);

        // The resource contains events
        result &= folder.Components.HasFlag(CalendarComponents.VEvent);

        // The conditions above are not generic. Events created on exchange the cause duplicate UID conflicts
        result &= !folder.FolderFlags.HasFlag(FolderFlags.ExchangeCalendar);

        // NOTE: Subscribed calendars must be treated as read-only
        result &= !folder.FolderFlags.HasFlag(FolderFlags.Subscription);
        
        return result;
    }
    /// <summary>
    /// This checks WKEY_UnlockCheckinOthers rather than WKEY_Write, so a folder can allow editing
    /// but not deleting, or the reverse.
    /// </summary>
    public static bool CanDeleteEvents(this Folder folder)
    {
        // The folder is local or we have write access
        var result = folder.Local || folder.UserPrivileges.HasFlag(UserPrivileges.WKEY_UnlockCheckinOthers);

        // The resource contains events
        result &= folder.Components.HasFlag(CalendarComponents.VEvent);

        // NOTE: Subscribed calendars must be treated as read-only
        result &= !folder.FolderFlags.HasFlag(FolderFlags.Subscription);

        return result;
    }

    public static bool CanEditEvents(this Folder folder)
    {
        // The folder is local or we have write access
        var result = folder.Local || folder.UserPrivileges.HasFlag(UserPrivileges.WKEY_Write);

        // The resource contains events
        result &= folder.Components.HasFlag(CalendarComponents.VEvent);

        // NOTE: Subscribed calendars must be treated as read-only
        result &= !folder.FolderFlags.HasFlag(FolderFlags.Subscription);
        
        return result;
    }

    public static bool IsNonDefaultGmail(this Folder folder, string accountEmailAddress)
    {
        var result = false;
        if(accountEmailAddress?.Contains("@gmail.com") == true)
        {
            if (folder.RemoteId?.Contains(accountEmailAddress) == false)
            {
                result = true;
            }
        }

        return result;
    }
}
