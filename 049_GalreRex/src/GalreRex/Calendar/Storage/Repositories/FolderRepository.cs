/*
 * Maps rows of the Folder table to Folder entities and back, and adds folder lookups and a
 * cascading delete on top of the shared folder repository base. Reads go through CreateItem, which
 * builds a Folder from fixed column ordinals that match ColumnToIndexMap, then assigns the key
 * with SetId. Writes go the other way: GetValue turns each property into a database value, and
 * AddToModificationGroups collects only the columns IsModified reports as changed. The query
 * methods filter the sequence returned by AsEnumerable using resource-type bits, remote ids,
 * principals and flags.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Calendar.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Storage.Repositories
{
    [AutoGenerateRepository("Folder")]
    public class FolderRepository : Organizer.Storage.Repositories.FolderRepositoryBase<Folder, FolderColumn>, IFolderRepository
    {
        /// <summary>
        /// Built on first read of ColumnToIndexMap and reused by every later call.
        /// </summary>
        private Dictionary<FolderColumn, int> columnToIndexMap;

        /// <summary>
        /// Tells the base class which column holds the parent link, so it can work with the folder
        /// hierarchy without knowing this entity's enum.
        /// </summary>
        protected override FolderColumn ParentFolderIdColumn => FolderColumn.ParentFolderId;

        protected override FolderColumn FolderFlagsColumn => FolderColumn.FolderFlags;

        /// <summary>
        /// The base receives the data context and the DisableNotifyChangeCaching option; this class
        /// adds no state of its own at construction.
        /// </summary>
        public FolderRepository(DataContext dataContext)
            : base(dataContext, DataRepositoryOptions.DisableNotifyChangeCaching)
        { }

        /// <summary>
        /// A folder counts as an inbox when any ScheduleInbox bit is set in ResourceTypes. It is
        /// legacy when it has no RemoteId. Returns the first match, or null.
        /// </summary>
        public Folder FindLegacyInbox()
        {
            return AsEnumerable().Where(f => (f.ResourceTypes & ResourceTypes.ScheduleInbox) > 0 && f.RemoteId == null).FirstOrDefault();
        }

        /// <summary>
        /// Same test as FindLegacyInbox but with the ScheduleOutbox bits: an outbox folder that has
        /// no RemoteId, or null.
        /// </summary>
        public Folder FindLegacyOutbox()
        {
            return AsEnumerable().Where(f => (f.ResourceTypes & ResourceTypes.ScheduleOutbox) > 0 && f.RemoteId == null).FirstOrDefault();
        }

        /// <summary>
        /// Unlike FindLegacyOutbox, RemoteId is not checked, so a legacy outbox and a synced one
        /// both qualify and whichever comes first is returned.
        /// </summary>
        public Folder FindOutbox()
        {
            return AsEnumerable().Where(f => (f.ResourceTypes & ResourceTypes.ScheduleOutbox) > 0).FirstOrDefault();
        }

        /// <summary>
        /// The principal is compared with string ==, which is ordinal and case-sensitive. A null
        /// principalName therefore matches an inbox whose UserPrincipal is null.
        /// </summary>
        public Folder FindInboxByUserPrincipal(string principalName)
        {
            return AsEnumerable().Where(f => (f.ResourceTypes & ResourceTypes.ScheduleInbox) > 0 && f.UserPrincipal == principalName).FirstOrDefault();
        }

        /// <summary>
        /// Folders with no principal are skipped and duplicates are merged with ordinal comparison.
        /// For example, principals "a", null, "a", "b" give the list "a", "b".
        /// </summary>
        public IReadOnlyList<string> GetUserPrincipals()
        {
            return AsEnumerable().Select(f => f.UserPrincipal).Where(x => x != null).Distinct().ToList();
        }

        public IReadOnlyList<Folder> FindNonLocalFoldersWithRemoteId()
        {
            return AsEnumerable().Where(x => x.RemoteId != null && !x.Local).ToList();
        }

        /// <summary>
        /// HasFlag(UserPrivileges.All) needs every bit of All to be set, so a folder holding only
        /// some of the privileges is left out. The folder must also belong to the current principal
        /// and have a RemoteId.
        /// </summary>
        public IReadOnlyList<Folder> FindCurrentPrincipalFoldersWithWriteAccessAndRemoteIdByName(string name)
        {
            return AsEnumerable().Where(x => x.UserPrincipal == name && x.RemoteId != null && x.IsCurrentPrincipal && x.UserPrivileges.HasFlag(UserPrivileges.All)).ToList();
        }

        /// <summary>
        /// Keeps folders that have a parent but no RemoteId. Top-level folders are never returned,
        /// whatever their RemoteId.
        /// </summary>
        public IReadOnlyList<Folder> FindChildFoldersWithoutRemoteId()
        {
            return AsEnumerable().Where(x => x.ParentFolderId.HasValue && x.RemoteId == null).ToList();
        }

        /// <summary>
        /// A null DefaultCalendar is read as false by GetValueOrDefault, so only folders explicitly
        /// marked true can match. The principal comparison is the same as in
        /// FindInboxByUserPrincipal.
        /// </summary>
        public Folder FindDefaultFolderByUserPrincipal(string principalName)
        {
            return AsEnumerable().Where(x => x.DefaultCalendar.GetValueOrDefault() && x.UserPrincipal == principalName).FirstOrDefault();
        }

        /// <summary>
        /// HasFlag means every bit of resourceTypes must be present on the folder, not just one.
        /// With ScheduleInbox | ScheduleOutbox, a folder that has only ScheduleInbox is skipped.
        /// Passing no bits (zero) makes the flag test true for every folder, so only syncStatus
        /// filters. Only the Ids are returned.
        /// </summary>
        public IReadOnlyList<ulong> FindIdsByResourceTypesAndSyncStatus(ResourceTypes resourceTypes, SyncStatus syncStatus)
        {
            return AsEnumerable().Where(x => x.ResourceTypes.HasFlag(resourceTypes) && x.SyncStatus == syncStatus)
                .Select(x => x.Id).ToList();
        }

        /// <summary>
        /// A folder whose IsChecked was never set (null) counts as checked. Only an explicit false
        /// excludes it.
        /// </summary>
        public IReadOnlyList<Folder> FindCheckedFolders()
        {
            return AsEnumerable().Where(x => !x.IsChecked.HasValue || x.IsChecked.GetValueOrDefault()).ToList();
        }

        /// <summary>
        /// The folder list is read once, before any Delete, and passed down. Child lookups
        /// therefore use the set of folders as it was at the start, not a sequence that changes
        /// during deletion.
        /// </summary>
        public void DeleteFolderAndAllSubfoldersResursive(Folder folder)
        {
            var folderList = AsEnumerable().ToList();
            DeleteSubfolderRecursive(folder, folderList);
        }

        /// <summary>
        /// Deletes the parent first, then walks its children depth-first. Example: A (Id 1), B
        /// (parent 1), C (parent B's Id) are deleted in the order A, B, C. A folder whose
        /// ParentFolderId is null never equals an Id, so it is never treated as a child.
        /// </summary>
        private void DeleteSubfolderRecursive(Folder folder, List<Folder> folders)
        {
            Delete(folder);
            foreach (var subFolder in folders.Where(f => f.ParentFolderId == folder.Id))
            {
                DeleteSubfolderRecursive(subFolder, folders);
            }
        }

        /// <summary>
        /// Each index is the reader ordinal that CreateItem uses for that column, with Id at 0. A
        /// change here must be matched in CreateItem, and the other way round.
        /// </summary>
        protected override Dictionary<FolderColumn, int> ColumnToIndexMap
        {
            get
            {
                if (columnToIndexMap == null)
                {
                    columnToIndexMap = new Dictionary<FolderColumn, int>
                    {
                        { FolderColumn.Id, 0 },
                        { FolderColumn.SyncStatus, 1 },
                        { FolderColumn.ParentFolderId, 2 },
                        { FolderColumn.IsChecked, 3 },
                        { FolderColumn.IsExpanded, 4 },
                        { FolderColumn.Local, 5 },
                        { FolderColumn.RemoteId, 6 },
                        { FolderColumn.RemoteVersionId, 7 },
                        { FolderColumn.Name, 8 },
                        { FolderColumn.Components, 9 },
                        { FolderColumn.ResourceTypes, 10 },
                        { FolderColumn.FolderFlags, 11 },
                        { FolderColumn.ResourceClass, 12 },
                        { FolderColumn.SupportedReportSet, 13 },
                        { FolderColumn.Color, 14 },
                        { FolderColumn.Description, 15 },
                        { FolderColumn.CalendarTimeZone, 16 },
                        { FolderColumn.DefaultCalendar, 17 },
                        { FolderColumn.OrderIndex, 18 },
                        { FolderColumn.ScheduleTransparency, 19 },
                        { FolderColumn.UserPrincipal, 20 },
                        { FolderColumn.UserPrivileges, 21 },
                        { FolderColumn.PrincipalRoot, 22 },
                        { FolderColumn.IsCurrentPrincipal, 23 },
                        { FolderColumn.SubfoldersCount, 24 }
                    };
                }
                return columnToIndexMap;
            }
        }

        /// <summary>
        /// A column's numeric value is its enum value. IsModified in AddToModificationGroups uses
        /// the same cast, so the two agree.
        /// </summary>
        protected override ulong GetColumnValue(FolderColumn column) => (ulong)column;

        protected override FolderColumn GetColumnByValue(ulong column) => (FolderColumn)column;

        protected override string TableName => "Folder";

        /// <summary>
        /// The constructor takes every column except Id, in ordinal order from 1 to 24. Nullable
        /// columns are checked with IsDBNull before they are read. Columns 1, 4, 5, 9, 10, 11, 19,
        /// 21, 23 and 24 are read with no null check, so a row must hold a value there. Integer
        /// columns become enums by cast. Columns 2 and 24 are read as Int64 and cast to ulong.
        /// </summary>
        protected override Folder CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            var item = new Folder((SyncStatus)dataReader.GetInt32(1), !dataReader.IsDBNull(2) ? (ulong?)dataReader.GetInt64(2) : (ulong?)null, !dataReader.IsDBNull(3) ? (bool?)dataReader.GetBoolean(3) : (bool?)null, dataReader.GetBoolean(4), dataReader.GetBoolean(5), !dataReader.IsDBNull(6) ? dataReader.GetString(6) : null, !dataReader.IsDBNull(7) ? dataReader.GetString(7) : null, !dataReader.IsDBNull(8) ? dataReader.GetString(8) : null, (Domain.CalendarComponents)dataReader.GetInt32(9), (ResourceTypes)dataReader.GetInt32(10), (FolderFlags)dataReader.GetInt32(11), !dataReader.IsDBNull(12) ? dataReader.GetString(12) : null, !dataReader.IsDBNull(13) ? dataReader.GetString(13) : null, !dataReader.IsDBNull(14) ? dataReader.GetString(14) : null, !dataReader.IsDBNull(15) ? dataReader.GetString(15) : null, !dataReader.IsDBNull(16) ? dataReader.GetString(16) : null, !dataReader.IsDBNull(17) ? (bool?)dataReader.GetBoolean(17) : (bool?)null, !dataReader.IsDBNull(18) ? (int?)dataReader.GetInt32(18) : (int?)null, (EventTransparency)dataReader.GetInt32(19), !dataReader.IsDBNull(20) ? dataReader.GetString(20) : null, (UserPrivileges)dataReader.GetInt32(21), !dataReader.IsDBNull(22) ? dataReader.GetString(22) : null, dataReader.GetBoolean(23), (ulong)dataReader.GetInt64(24));
            // Id is not a constructor argument, so it is set here after construction, from the id
            // the caller supplies.
            SetId(item, id);
            return item;
        }

        /// <summary>
        /// Pairs each column enum value with its column name in the Folder table. The entries are
        /// in the same order as ColumnToIndexMap.
        /// </summary>
        protected override Dictionary<FolderColumn, string> CreateMap()
        {
            return new Dictionary<FolderColumn, string>
            {
                { FolderColumn.Id, "Id" },
                { FolderColumn.SyncStatus, "SyncStatus" },
                { FolderColumn.ParentFolderId, "ParentFolderId" },
                { FolderColumn.IsChecked, "IsChecked" },
                { FolderColumn.IsExpanded, "IsExpanded" },
                { FolderColumn.Local, "Local" },
                { FolderColumn.RemoteId, "RemoteId" },
                { FolderColumn.RemoteVersionId, "RemoteVersionId" },
                { FolderColumn.Name, "Name" },
                { FolderColumn.Components, "Components" },
                { FolderColumn.ResourceTypes, "ResourceTypes" },
                { FolderColumn.FolderFlags, "FolderFlags" },
                { FolderColumn.ResourceClass, "ResourceClass" },
                { FolderColumn.SupportedReportSet, "SupportedReportSet" },
                { FolderColumn.Color, "Color" },
                { FolderColumn.Description, "Description" },
                { FolderColumn.CalendarTimeZone, "CalendarTimeZone" },
                { FolderColumn.DefaultCalendar, "DefaultCalendar" },
                { FolderColumn.OrderIndex, "OrderIndex" },
                { FolderColumn.ScheduleTransparency, "ScheduleTransparency" },
                { FolderColumn.UserPrincipal, "UserPrincipal" },
                { FolderColumn.UserPrivileges, "UserPrivileges" },
                { FolderColumn.PrincipalRoot, "PrincipalRoot" },
                { FolderColumn.IsCurrentPrincipal, "IsCurrentPrincipal" },
                { FolderColumn.SubfoldersCount, "SubfoldersCount" }
            };
        }

        /// <summary>
        /// Gives each column its database value. Nullable properties that hold null become
        /// DBNull.Value, while enums and booleans are returned as they are. Id has no case, so
        /// asking for it ends in the default branch and throws.
        /// </summary>
        protected override object GetValue(Folder item, FolderColumn field)
        {
            switch (field)
            {
                case FolderColumn.SyncStatus: return item.SyncStatus;
                case FolderColumn.ParentFolderId: return item.ParentFolderId ?? (object)System.DBNull.Value;
                case FolderColumn.IsChecked: return item.IsChecked ?? (object)System.DBNull.Value;
                case FolderColumn.IsExpanded: return item.IsExpanded;
                case FolderColumn.Local: return item.Local;
                case FolderColumn.RemoteId: return item.RemoteId ?? (object)System.DBNull.Value;
                case FolderColumn.RemoteVersionId: return item.RemoteVersionId ?? (object)System.DBNull.Value;
                case FolderColumn.Name: return item.Name ?? (object)System.DBNull.Value;
                case FolderColumn.Components: return item.Components;
                case FolderColumn.ResourceTypes: return item.ResourceTypes;
                case FolderColumn.FolderFlags: return item.FolderFlags;
                case FolderColumn.ResourceClass: return item.ResourceClass ?? (object)System.DBNull.Value;
                case FolderColumn.SupportedReportSet: return item.SupportedReportSet ?? (object)System.DBNull.Value;
                case FolderColumn.Color: return item.Color ?? (object)System.DBNull.Value;
                case FolderColumn.Description: return item.Description ?? (object)System.DBNull.Value;
                case FolderColumn.CalendarTimeZone: return item.CalendarTimeZone ?? (object)System.DBNull.Value;
                case FolderColumn.DefaultCalendar: return item.DefaultCalendar ?? (object)System.DBNull.Value;
                case FolderColumn.OrderIndex: return item.OrderIndex ?? (object)System.DBNull.Value;
                case FolderColumn.ScheduleTransparency: return item.ScheduleTransparency;
                case FolderColumn.UserPrincipal: return item.UserPrincipal ?? (object)System.DBNull.Value;
                case FolderColumn.UserPrivileges: return item.UserPrivileges;
                case FolderColumn.PrincipalRoot: return item.PrincipalRoot ?? (object)System.DBNull.Value;
                case FolderColumn.IsCurrentPrincipal: return item.IsCurrentPrincipal;
                case FolderColumn.SubfoldersCount: return item.SubfoldersCount;
                default: throw new System.NotImplementedException($"Unsupported type {nameof(FolderColumn)}.{field}");
            }
        }


        /// <summary>
        /// The work of applying a single column value is left to the entity's own Set method.
        /// </summary>
        protected override void Set(Folder item, in ColumnValue<FolderColumn> value)
        {
            item.Set(in value);
        }

        /// <summary>
        /// Adds one entry, keyed by the folder's Id, for each column that IsModified reports as
        /// changed, so unchanged columns are left out of the update. Id is never added. Nullable
        /// values are passed as they are, without the DBNull conversion that GetValue does.
        /// </summary>
        protected override void AddToModificationGroups(Folder item, ModificationGrouping<FolderColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)FolderColumn.SyncStatus))
            {
                modificationGrouping.Add(item.Id, FolderColumn.SyncStatus, item.SyncStatus);
            }

            if (IsModified(item, (ulong)FolderColumn.ParentFolderId))
            {
                modificationGrouping.Add(item.Id, FolderColumn.ParentFolderId, item.ParentFolderId);
            }

            if (IsModified(item, (ulong)FolderColumn.IsChecked))
            {
                modificationGrouping.Add(item.Id, FolderColumn.IsChecked, item.IsChecked);
            }

            if (IsModified(item, (ulong)FolderColumn.IsExpanded))
            {
                modificationGrouping.Add(item.Id, FolderColumn.IsExpanded, item.IsExpanded);
            }

            if (IsModified(item, (ulong)FolderColumn.Local))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Local, item.Local);
            }

            if (IsModified(item, (ulong)FolderColumn.RemoteId))
            {
                modificationGrouping.Add(item.Id, FolderColumn.RemoteId, item.RemoteId);
            }

            if (IsModified(item, (ulong)FolderColumn.RemoteVersionId))
            {
                modificationGrouping.Add(item.Id, FolderColumn.RemoteVersionId, item.RemoteVersionId);
            }

            if (IsModified(item, (ulong)FolderColumn.Name))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Name, item.Name);
            }

            if (IsModified(item, (ulong)FolderColumn.Components))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Components, item.Components);
            }

            if (IsModified(item, (ulong)FolderColumn.ResourceTypes))
            {
                modificationGrouping.Add(item.Id, FolderColumn.ResourceTypes, item.ResourceTypes);
            }

            if (IsModified(item, (ulong)FolderColumn.FolderFlags))
            {
                modificationGrouping.Add(item.Id, FolderColumn.FolderFlags, item.FolderFlags);
            }

            if (IsModified(item, (ulong)FolderColumn.ResourceClass))
            {
                modificationGrouping.Add(item.Id, FolderColumn.ResourceClass, item.ResourceClass);
            }

            if (IsModified(item, (ulong)FolderColumn.SupportedReportSet))
            {
                modificationGrouping.Add(item.Id, FolderColumn.SupportedReportSet, item.SupportedReportSet);
            }

            if (IsModified(item, (ulong)FolderColumn.Color))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Color, item.Color);
            }

            if (IsModified(item, (ulong)FolderColumn.Description))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Description, item.Description);
            }

            if (IsModified(item, (ulong)FolderColumn.CalendarTimeZone))
            {
                modificationGrouping.Add(item.Id, FolderColumn.CalendarTimeZone, item.CalendarTimeZone);
            }

            if (IsModified(item, (ulong)FolderColumn.DefaultCalendar))
            {
                modificationGrouping.Add(item.Id, FolderColumn.DefaultCalendar, item.DefaultCalendar);
            }

            if (IsModified(item, (ulong)FolderColumn.OrderIndex))
            {
                modificationGrouping.Add(item.Id, FolderColumn.OrderIndex, item.OrderIndex);
            }

            if (IsModified(item, (ulong)FolderColumn.ScheduleTransparency))
            {
                modificationGrouping.Add(item.Id, FolderColumn.ScheduleTransparency, item.ScheduleTransparency);
            }

            if (IsModified(item, (ulong)FolderColumn.UserPrincipal))
            {
                modificationGrouping.Add(item.Id, FolderColumn.UserPrincipal, item.UserPrincipal);
            }

            if (IsModified(item, (ulong)FolderColumn.UserPrivileges))
            {
                modificationGrouping.Add(item.Id, FolderColumn.UserPrivileges, item.UserPrivileges);
            }

            if (IsModified(item, (ulong)FolderColumn.PrincipalRoot))
            {
                modificationGrouping.Add(item.Id, FolderColumn.PrincipalRoot, item.PrincipalRoot);
            }

            if (IsModified(item, (ulong)FolderColumn.IsCurrentPrincipal))
            {
                modificationGrouping.Add(item.Id, FolderColumn.IsCurrentPrincipal, item.IsCurrentPrincipal);
            }

            if (IsModified(item, (ulong)FolderColumn.SubfoldersCount))
            {
                modificationGrouping.Add(item.Id, FolderColumn.SubfoldersCount, item.SubfoldersCount);
            }
        }

        /// <summary>
        /// columnsToRead is not used, and the reader is returned unchanged. CreateItem's fixed
        /// ordinals therefore rely on the query returning every column in ColumnToIndexMap order.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params FolderColumn[] columnsToRead)
        {
            return dbDataReader;
        }
    }
}
