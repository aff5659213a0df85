/*
 * Keeps contact folders in the "Folder" table on top of FolderRepositoryBase, and tells it each
 * column's name, read ordinal, write value and change tracking. CreateItem reads fixed ordinals 1
 * to 17 in the order ColumnToIndexMap gives, so the map, the reader calls and the Folder
 * constructor arguments must stay in step. On insert, folders that are not local get IsReadOnly
 * from the account settings' list of read-only folder names. Updates pass only the columns flagged
 * as modified to a ModificationGrouping. Deleting a folder walks one snapshot of all folders to
 * remove its descendants depth-first.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    [AutoGenerateRepository(nameof(Folder))]
    public class FolderRepository : FolderRepositoryBase<Folder, FolderColumn>, IFolderRepository
    {
        /// <summary>
        /// Read only while items are added, to look up folder names listed under ReadonlyFolders.
        /// </summary>
        readonly Services.IContactsAccountSettingsService contactsAccountSettingsService;

        protected override FolderColumn ParentFolderIdColumn => FolderColumn.ParentFolderId;

        /// <summary>
        /// Null until ColumnToIndexMap is first read, then holds the dictionary built on that first
        /// read.
        /// </summary>
        Dictionary<FolderColumn, int> columnToIndexMap;

        protected override FolderColumn FolderFlagsColumn => FolderColumn.FolderFlags;

        /// <summary>
        /// The account settings service is kept for the insert hook, and the base is built with
        /// DataRepositoryOptions.DoNotCacheAllData.
        /// </summary>
        public FolderRepository(DataContext dataContext, Services.IContactsAccountSettingsService contactsAccountSettingsService) : base(dataContext, DataRepositoryOptions.DoNotCacheAllData)
        {
            this.contactsAccountSettingsService = contactsAccountSettingsService;
        }

        /// <summary>
        /// A folder matches when the bitwise AND of its ResourceTypes with the mask compares
        /// greater than zero and its SyncStatus equals the one given. A zero mask therefore matches
        /// no folder. ToList returns a snapshot taken at call time.
        /// </summary>
        public IReadOnlyList<Folder> FindByResourceTypeAndSyncStatus(ResourceTypes resourceTypes, SyncStatus syncStatus)
        {
            return AsEnumerable().Where(f =>
                (f.ResourceTypes & resourceTypes) > (ResourceTypes)0 && f.SyncStatus == syncStatus).ToList();
        }


        /// <summary>
        /// The base hook runs first, then each item's IsReadOnly is overwritten. For example, a
        /// local folder always gets false whatever its name, while a remote folder gets true only
        /// if its Name is in the settings list, and false otherwise.
        /// </summary>
        protected override void OnAddingItemsInTransaction(IReadOnlyList<Folder> items)
        {
            base.OnAddingItemsInTransaction(items);

            for(int i = 0; i < items.Count; i++)
            {
                items[i].IsReadOnly = !items[i].Local && contactsAccountSettingsService.ReadonlyFolders.Contains(items[i].Name);
            }
        }


        /// <summary>
        /// All folders are read once into a list before any delete, so the recursion searches a
        /// fixed snapshot instead of querying storage again at each level.
        /// </summary>
        public void DeleteFolderAndAllSubfoldersResursive(Folder folder)
        {
            var foldersList = AsEnumerable().ToList();
            DeleteSubfolderRecursive(folder, foldersList);
        }

        /// <summary>
        /// Each folder is deleted before its children, which are found by matching ParentFolderId
        /// to the folder's Id in the snapshot. For a chain A, B, C, where B's parent is A and C's
        /// parent is B, the delete order is A, B, C. Siblings are visited in snapshot order.
        /// </summary>
        void DeleteSubfolderRecursive(Folder folder, List<Folder> folders)
        {
            Delete(folder);
            var subfolders = folders.Where(f => f.ParentFolderId == folder.Id);
            foreach(var subfolder in subfolders)
            {
                DeleteSubfolderRecursive(subfolder, folders);
            }
        }

        /// <summary>
        /// Gives the reader ordinal of each column, and these match the positions CreateItem reads.
        /// The ??= pattern builds the dictionary on the first read and reuses it after that.
        /// </summary>
        protected override Dictionary<FolderColumn, int> ColumnToIndexMap =>
            columnToIndexMap ?? (columnToIndexMap = new Dictionary<FolderColumn, int>
            {
                [FolderColumn.Id] = 0,
                [FolderColumn.UserPrincipalId] = 1,
                [FolderColumn.SyncStatus] = 2,
                [FolderColumn.ParentFolderId] = 3,
                [FolderColumn.IsReadOnly] = 4,
                [FolderColumn.IsChecked] = 5,
                [FolderColumn.IsExpanded] = 6,
                [FolderColumn.Local] = 7,
                [FolderColumn.RemoteId] = 8,
                [FolderColumn.RemoteVersionId] = 9,
                [FolderColumn.CardVersion] = 10,
                [FolderColumn.Name] = 11,
                [FolderColumn.ResourceTypes] = 12,
                [FolderColumn.FolderFlags] = 13,
                [FolderColumn.ResourceClass] = 14,
                [FolderColumn.SupportedReportSet] = 15,
                [FolderColumn.UserPrivileges] = 16,
                [FolderColumn.SubfoldersCount] = 17
            });

        /// <summary>
        /// Converts the enum to its raw numeric value. GetColumnByValue does the reverse, so the
        /// two are inverses, and AddToModificationGroups uses the same cast when it calls
        /// IsModified.
        /// </summary>
        protected override ulong GetColumnValue(FolderColumn column)
        {
            return (ulong)column;
        }

        protected override FolderColumn GetColumnByValue(ulong column)
        {
            return (FolderColumn)column;
        }

        /// <summary>
        /// Table name used together with the column names from CreateMap.
        /// </summary>
        protected override string TableName => "Folder";

        /// <summary>
        /// Ordinal 0 (Id) is not read here, because the id arrives as a parameter and SetId applies
        /// it after construction. Columns that may be null are checked with IsDBNull, and the rest
        /// are read directly, so a NULL in columns 2, 4, 6, 7, 12, 13, 16 or 17 would make the
        /// typed getter fail. Integers come back signed and are cast to ulong or to the enum types.
        /// </summary>
        protected override Folder CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            Folder item = new Folder(
                dataReader.IsDBNull(1) ? null : (ulong?)dataReader.GetInt64(1),
                (SyncStatus)dataReader.GetInt32(2),
                dataReader.IsDBNull(3) ? null : (ulong?)dataReader.GetInt64(3),
                dataReader.GetBoolean(4),
                dataReader.IsDBNull(5) ? null : (bool?)dataReader.GetBoolean(5),
                dataReader.GetBoolean(6),
                dataReader.GetBoolean(7),
				dataReader.IsDBNull(8) ? null : dataReader.GetString(8),
				dataReader.IsDBNull(9) ? null : dataReader.GetString(9),
				dataReader.IsDBNull(10) ? null : dataReader.GetString(10),
				dataReader.IsDBNull(11) ? null : dataReader.GetString(11),
				(ResourceTypes)dataReader.GetInt32(12),
				(FolderFlags)dataReader.GetInt32(13),
				dataReader.IsDBNull(14) ? null : dataReader.GetString(14),
				dataReader.IsDBNull(15) ? null : dataReader.GetString(15),
				(UserPrivileges)dataReader.GetInt32(16),
				(ulong)dataReader.GetInt64(17)
			);

            // The constructor takes no id, so it is set here before the item is returned.
            SetId(item, id);
            return item;
        }

        /// <summary>
        /// Maps each column to its SQL column name, and every name is spelled the same as its enum
        /// member.
        /// </summary>
        protected override Dictionary<FolderColumn, string> CreateMap()
        {
            return new Dictionary<FolderColumn, string>
			{
				[FolderColumn.Id] = "Id",
				[FolderColumn.UserPrincipalId] = "UserPrincipalId",
				[FolderColumn.SyncStatus] = "SyncStatus",
				[FolderColumn.ParentFolderId] = "ParentFolderId",
				[FolderColumn.IsReadOnly] = "IsReadOnly",
				[FolderColumn.IsChecked] = "IsChecked",
				[FolderColumn.IsExpanded] = "IsExpanded",
				[FolderColumn.Local] = "Local",
				[FolderColumn.RemoteId] = "RemoteId",
				[FolderColumn.RemoteVersionId] = "RemoteVersionId",
				[FolderColumn.CardVersion] = "CardVersion",
				[FolderColumn.Name] = "Name",
				[FolderColumn.ResourceTypes] = "ResourceTypes",
				[FolderColumn.FolderFlags] = "FolderFlags",
				[FolderColumn.ResourceClass] = "ResourceClass",
				[FolderColumn.SupportedReportSet] = "SupportedReportSet",
				[FolderColumn.UserPrivileges] = "UserPrivileges",
				[FolderColumn.SubfoldersCount] = "SubfoldersCount"
			};
        }

        /// <summary>
        /// Produces the value written for a column. Nullable values and reference values are turned
        /// into DBNull.Value when null, while value-type columns are returned boxed as they are.
        /// FolderColumn.Id has no case, so asking for it reaches default and throws.
        /// </summary>
        protected override object GetValue(Folder item, FolderColumn field)
        {
            switch (field)
            {
                case FolderColumn.UserPrincipalId: return item.UserPrincipalId.HasValue ? (object)(item.UserPrincipalId.Value) : System.DBNull.Value;
                case FolderColumn.SyncStatus: return item.SyncStatus;
                case FolderColumn.ParentFolderId: return item.ParentFolderId.HasValue ? (object)(item.ParentFolderId.Value) : System.DBNull.Value;
                case FolderColumn.IsReadOnly: return item.IsReadOnly;
                case FolderColumn.IsChecked: return item.IsChecked.HasValue ? (object)(item.IsChecked.Value) : System.DBNull.Value;
                case FolderColumn.IsExpanded: return item.IsExpanded;
                case FolderColumn.Local: return item.Local;
                // The (object) cast gives both sides of ?? the type object, which lets the string
                // fall back to DBNull.Value.
                case FolderColumn.RemoteId: return (object)item.RemoteId ?? System.DBNull.Value;
                case FolderColumn.RemoteVersionId: return (object)item.RemoteVersionId ?? System.DBNull.Value;
                case FolderColumn.CardVersion: return (object)item.CardVersion ?? System.DBNull.Value;
                case FolderColumn.Name: return (object)item.Name ?? System.DBNull.Value;
                case FolderColumn.ResourceTypes: return item.ResourceTypes;
                case FolderColumn.FolderFlags: return item.FolderFlags;
                case FolderColumn.ResourceClass: return (object)item.ResourceClass ?? System.DBNull.Value;
                case FolderColumn.SupportedReportSet: return (object)item.SupportedReportSet ?? System.DBNull.Value;
                case FolderColumn.UserPrivileges: return item.UserPrivileges;
                case FolderColumn.SubfoldersCount: return item.SubfoldersCount;

				// Reached for Id and for any enum value without a case, so a column added to
				// FolderColumn needs a case here.
				default: throw new System.NotImplementedException("Unsupported type FolderColumn." + field);
			}
        }

        /// <summary>
        /// Applying a column value is left entirely to the Folder entity.
        /// </summary>
        protected override void Set(Folder item, in ColumnValue<FolderColumn> value)
		{
			item.Set(value);
		}

        /// <summary>
        /// Each column is tested on its own, and only the modified ones are added, keyed by
        /// item.Id. Id itself is never added. Unlike GetValue, null values are passed on as they
        /// are instead of being turned into DBNull.Value.
        /// </summary>
        protected override void AddToModificationGroups(Folder item, ModificationGrouping<FolderColumn> modificationGrouping)
		{
            if (IsModified(item, (ulong)FolderColumn.UserPrincipalId))
            {
                modificationGrouping.Add(item.Id, FolderColumn.UserPrincipalId, item.UserPrincipalId);
            }
            if (IsModified(item, (ulong)FolderColumn.SyncStatus))
            {
                modificationGrouping.Add(item.Id, FolderColumn.SyncStatus, item.SyncStatus);
            }
            if (IsModified(item, (ulong)FolderColumn.ParentFolderId))
            {
                modificationGrouping.Add(item.Id, FolderColumn.ParentFolderId, item.ParentFolderId);
            }
            if (IsModified(item, (ulong)FolderColumn.IsReadOnly))
            {
                modificationGrouping.Add(item.Id, FolderColumn.IsReadOnly, item.IsReadOnly);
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
            if (IsModified(item, (ulong)FolderColumn.CardVersion))
            {
                modificationGrouping.Add(item.Id, FolderColumn.CardVersion, item.CardVersion);
            }
            if (IsModified(item, (ulong)FolderColumn.Name))
            {
                modificationGrouping.Add(item.Id, FolderColumn.Name, item.Name);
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
            if (IsModified(item, (ulong)FolderColumn.UserPrivileges))
            {
                modificationGrouping.Add(item.Id, FolderColumn.UserPrivileges, item.UserPrivileges);
            }
            if (IsModified(item, (ulong)FolderColumn.SubfoldersCount))
            {
                modificationGrouping.Add(item.Id, FolderColumn.SubfoldersCount, item.SubfoldersCount);
            }
		}

        /// <summary>
        /// columnsToRead is ignored and the same reader is returned as an IDataReader. A
        /// TDataReader that does not implement IDataReader would throw InvalidCastException at this
        /// cast.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params FolderColumn[] columnsToRead)
        {
            return (IDataReader)dbDataReader;
        }
    }
}
