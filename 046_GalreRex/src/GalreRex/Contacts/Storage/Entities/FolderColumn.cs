/*
 * Lists the columns of a contacts folder row with their stored types. It mixes local tree state
 * (ParentFolderId, IsExpanded, IsChecked), sync fields (SyncStatus, RemoteId, RemoteVersionId,
 * CardVersion) and values typed by enums from the DAV domain namespace: ResourceTypes, FolderFlags
 * and UserPrivileges.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Enums;
using GalreRex.Dav.Domain.Enums;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum FolderColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        /// <summary>
        /// Nullable ulong, so a folder row may have no user principal; ParentFolderId is nullable
        /// the same way, so a folder may have no parent.
        /// </summary>
        [ColumnType(typeof(ulong?), false)]
        UserPrincipalId = 2,
        [ColumnType(typeof(OfficeSuite.Storage.Enums.SyncStatus), false)]
        SyncStatus = 4,
        [ColumnType(typeof(ulong?), false)]
        ParentFolderId = 8,
        /// <summary>
        /// The only column here whose ColumnType sets SetVisibility, to MemberAccess.Private; every
        /// other column leaves it unset.
        /// </summary>
        [ColumnType(typeof(bool), false, SetVisibility = MemberAccess.Private)]
        IsReadOnly = 16,
        [ColumnType(typeof(bool?), false)]
        IsChecked = 32,
        [ColumnType(typeof(bool), false)]
        IsExpanded = 64,
        [ColumnType(typeof(bool), false)]
        Local = 128,
        [ColumnType(typeof(string), false)]
        RemoteId = 256,
        [ColumnType(typeof(string), false)]
        RemoteVersionId = 512,
        [ColumnType(typeof(string), false)]
        CardVersion = 1024,
        [ColumnType(typeof(string), false)]
        Name = 2048,
        [ColumnType(typeof(ResourceTypes), false)]
        ResourceTypes = 4096,
        [ColumnType(typeof(FolderFlags), false)]
        FolderFlags = 8192,
        [ColumnType(typeof(string), false)]
        ResourceClass = 16384,
        [ColumnType(typeof(string), false)]
        SupportedReportSet = 32768,
        [ColumnType(typeof(UserPrivileges), false)]
        UserPrivileges = 65536,
        [ColumnType(typeof(ulong), false)]
        SubfoldersCount = 131072
    }
}
