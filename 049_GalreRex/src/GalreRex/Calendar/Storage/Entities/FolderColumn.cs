using OfficeSuite.Calendar.Domain;
using GalreRex.Dav.Domain.Enums;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in <see cref="IFolderData"/> entity.
/// </summary>
public enum FolderColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="IFolderData.Id"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false)]
    Id = 0x0000000000000000001,

    /// <summary>
    /// Column holding the folder's SyncStatus value, the second bit (0x2).
    /// </summary>
    [ColumnType(typeof(SyncStatus), false)]
    SyncStatus = 0x0000000000000000002,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.ParentFolderId"/> property.
    /// </summary>
    [ColumnType(typeof(ulong?), false)]
    ParentFolderId = 0x0000000000000000004,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.IsChecked"/> property.
    /// </summary>
    [ColumnType(typeof(bool?), false)]
    IsChecked = 0x0000000000000000008,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.IsExpanded"/> property.
    /// </summary>
    [ColumnType(typeof(bool), false)]
    IsExpanded = 0x0000000000000000010,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.IsLocal"/> property.
    /// </summary>
    [ColumnType(typeof(bool), false)]
    Local = 0x0000000000000000020,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.RemoteId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    RemoteId = 0x0000000000000000040,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.RemoteVersionId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    RemoteVersionId = 0x0000000000000000080,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.Name"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    Name = 0x0000000000000000100,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.Components"/> property.
    /// </summary>
    [ColumnType(typeof(CalendarComponents), false)]
    Components = 0x0000000000000000200,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.ResourceTypes"/> property.
    /// </summary>
    [ColumnType(typeof(ResourceTypes), false)]
    ResourceTypes = 0x0000000000000000400,

    /// <summary>
    /// Column holding the FolderFlags value of the folder.
    /// </summary>
    [ColumnType(typeof(FolderFlags), false)]
    FolderFlags = 0x0000000000000000800,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.ResourceClass"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    ResourceClass = 0x00000000000000001000,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.SupportedReportSet"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    SupportedReportSet = 0x00000000000000002000,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.Color"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    Color = 0x00000000000000004000,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.Description"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    Description = 0x00000000000000008000,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.CalendarTimeZone"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    CalendarTimeZone = 0x00000000000000010000,

    /// <summary>
    /// Column holding the value of <see cref="IFolderData.DefaultCalendar"/> property.
    /// </summary>
    [ColumnType(typeof(bool?), false)]
    DefaultCalendar = 0x00000000000000020000,

    /// <summary>
    /// Column holding the folder's order index. It is nullable, so a folder can have no stored
    /// index.
    /// </summary>
    [ColumnType(typeof(int?), false)]
    OrderIndex = 0x00000000000000040000,

    /// <summary>
    /// Column holding the folder's schedule transparency, stored as an EventTransparency.
    /// </summary>
    [ColumnType(typeof(EventTransparency), false)]
    ScheduleTransparency = 0x00000000000000080000,

    /// <summary>
    /// Column holding the user principal as a string.
    /// </summary>
    [ColumnType(typeof(string), false)]
    UserPrincipal = 0x00000000000000100000,

    /// <summary>
    /// Column holding the UserPrivileges value for the folder.
    /// </summary>
    [ColumnType(typeof(UserPrivileges), false)]
    UserPrivileges = 0x00000000000000200000,

    /// <summary>
    /// Column holding the principal root as a string.
    /// </summary>
    [ColumnType(typeof(string), false)]
    PrincipalRoot = 0x00000000000000400000,

    /// <summary>
    /// Column holding whether the principal is the current one.
    /// </summary>
    [ColumnType(typeof(bool), false)]
    IsCurrentPrincipal = 0x00000000000000800000,

    /// <summary>
    /// Column holding the subfolder count. 0x1000000 is bit 24, the highest used here. Leading
    /// zeros in these literals are padding only.
    /// </summary>
    [ColumnType(typeof(ulong), false)]
    SubfoldersCount = 0x00000000000001000000,
}
