/*
 * Stores and edits calendar folders through the account database context and keeps their sync
 * flags consistent. Renames, moves and updates that carry modifications mark a folder Modified
 * unless it still has the New flag, which CreateNewFolder sets. Deletion is soft: it walks the
 * folder tree recursively, marks each folder's events deleted through the event data service and
 * then flags the folder Deleted. The default folder comes from an ordered, overridable list of
 * search filters run over writable, non-deleted event collections, and UpdateFolderAsync runs a
 * fetch-modify-store sequence on the folder thread pool dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common.Enums;
using GalreRex.Dav.Domain.Enums;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Services
{
    public class FolderDataService : IFolderDataService, IFolderDataService<Folder>
    {
        protected readonly ICalendarFolderActionThreadPoolDispatcher folderThreadPoolDispatcher;
        protected readonly IEventDataService eventDataService;
        protected readonly IAccountEmailAddressService accountEmailAddressService;
        protected readonly ICalendarAccountDbContext dbContext;

        public FolderDataService(
            ICalendarFolderActionThreadPoolDispatcher folderThreadPoolDispatcher,
            IEventDataService eventDataService,
            IAccountEmailAddressService accountEmailAddressService,
            ICalendarAccountDbContext dbContext)
        {
            this.folderThreadPoolDispatcher = folderThreadPoolDispatcher;
            this.eventDataService = eventDataService;
            this.accountEmailAddressService = accountEmailAddressService;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// This insert is not virtual, so overrides of InsertFolder can still reach the plain
        /// database insert.
        /// </summary>
        protected void InsertFolderInternal(Folder newFolder)
        {
            dbContext.Folders.Insert(newFolder);
        }

        /// <summary>
        /// Extension point: CreateNewFolder inserts through this virtual method, so a subclass can
        /// add work around the insert.
        /// </summary>
        protected virtual void InsertFolder(Folder newFolder)
        {
            InsertFolderInternal(newFolder);
        }

        /// <summary>
        /// The folder's events are marked deleted before the folder is flagged and saved.
        /// Subfolders are processed even when the id itself is not found.
        /// </summary>
        private void MarkFolderAndAllSubFoldersAsDeleted(ulong folderId, bool sendEmail)
        {
            var folder = dbContext.Folders.Find(folderId);
            if (folder != null)
            {
                MarkAllEventsAsDeleted(folder.Id, sendEmail);
                folder.SetFolderFlags(FolderFlags.Deleted);
                dbContext.Folders.Update(folder);
            }

            MarkSubFoldersAsDeletedRecursive(folderId, sendEmail);
        }

        /// <summary>
        /// Works depth-first: each child's events and deeper descendants are handled first, and
        /// this level's children are then written back by a single Update call after the loop.
        /// </summary>
        private void MarkSubFoldersAsDeletedRecursive(ulong folderId, bool sendEmail)
        {
            var subfolders = dbContext.Folders.Find(FolderColumn.ParentFolderId, folderId);
            foreach (var subfolder in subfolders)
            {
                MarkAllEventsAsDeleted(subfolder.Id, sendEmail);
                subfolder.SetFolderFlags(FolderFlags.Deleted);
                MarkSubFoldersAsDeletedRecursive(subfolder.Id, sendEmail);
            }

            dbContext.Folders.Update(subfolders);
        }

        /// <summary>
        /// Works through the folder's events dataset by dataset, passing sendEmail unchanged to
        /// each MarkEventsAsDeleted call.
        /// </summary>
        private void MarkAllEventsAsDeleted(ulong folderId, bool sendEmail)
        {
            IEnumerable<EventDataset> eventDatasets = eventDataService.GetEventDatasets(folderId);
            foreach (var eventDataset in eventDatasets)
            {
                eventDataService.MarkEventsAsDeleted(eventDataset, sendEmail);
            }
        }

        private void StoreUpdatedFolder(Folder folder, bool raiseEvents)
        {
            dbContext.Folders.Update(folder);
        }

        public virtual void DeleteFolderAndSubfolders(ulong folderId, bool sendEmail)
        {
            MarkFolderAndAllSubFoldersAsDeleted(folderId, sendEmail);
        }

        /// <summary>
        /// Convenience overload that creates the folder without a color and returns its Id as it
        /// stands after insertion.
        /// </summary>
        public ulong CreateNewFolder(string folderName, ulong parentFolderId)
        {
            var newFolder = CreateNewFolder(folderName, parentFolderId, null);
            return newFolder.Id;
        }

        /// <summary>
        /// Builds a writable, event-only calendar collection owned by the current principal,
        /// inserts it through the virtual InsertFolder and returns that same instance.
        /// </summary>
        public Folder CreateNewFolder(string folderName, ulong parentFolderId, string color)
        {
            // New marks the folder as not yet synced, which later keeps renames from
            // adding Modified.
            var newFolder = new Folder()
            {
                Name = folderName,
                ParentFolderId = parentFolderId,
                UserPrivileges = UserPrivileges.All,
                FolderFlags = FolderFlags.New,
                Color = color,
                Components = CalendarComponents.VEvent, 
                ResourceTypes = ResourceTypes.Collection | ResourceTypes.CalendarRoot,
                IsCurrentPrincipal = true
            };
            this.InsertFolder(newFolder);

            return newFolder;
        }

        /// <summary>
        /// Get folder by Id
        /// </summary>
        public Folder GetFolder(ulong folderId)
        {
            return dbContext.Folders.Find(folderId);
        }

        /// <summary>
        /// Get folder by Name (returns first match ignoring '"Deleted" state)
        /// </summary>
        public Folder GetFolderByName(string name)
        {
            return dbContext.Folders.Find(FolderColumn.Name, name).FirstOrDefault();
        }
        
        /// <summary>
        /// Only direct children of the root folder are candidates; deeper folders are not
        /// considered.
        /// </summary>
        public Folder GetDefaultFolder()
        {
            var rootFolder = GetRootFolder();
            var subfolders = GetSubFolders(rootFolder.Id);
            return GetDefaultFolder(subfolders);
        }

        public Folder GetDefaultFolder(IEnumerable<Folder> candidates)
        {
            Folder folder = null;
            // Only collections with full Write privilege, VEvent support and no Deleted flag
            // qualify; the query is lazy, so each search filter enumerates the candidates again.
            var subfolders = candidates.Where(f => (f.ResourceTypes & ResourceTypes.Collection) != 0 && (f.UserPrivileges & UserPrivileges.Write) == UserPrivileges.Write && f.Components.HasFlag(CalendarComponents.VEvent) && (f.FolderFlags & FolderFlags.Deleted) != FolderFlags.Deleted);
            
            // Filters run in list order and the first non-null result wins; if every filter
            // returns null, so does this method.
            foreach (var findFolderFunc in GetDefaultFolderSearchFilters())
            {
                folder = findFolderFunc(subfolders);
                if (folder != null)
                {
                    break;
                }
            }
         
            return folder;
        }

        /// <summary>
        /// Get children of subfolders, noninclusive of specified folder
        /// (typically you query root folder id to get all subfolders)
        /// </summary>
        public IEnumerable<Folder> GetSubFoldersRecursive(ulong folderId)
        {
            return this.GetSubFolders(folderId, true);
        }

        /// <summary>
        /// Pre-order depth-first: each child is followed at once by all its descendants. Example: a
        /// root with children A and B, where A has child A1, yields A, A1, B. With recursive false
        /// only direct children are returned.
        /// </summary>
        private IEnumerable<Folder> GetSubFolders(ulong folderId, bool recursive)
        {
            var children = new List<Folder>();
            var folders = this.GetSubFolders(folderId).ToList();
            foreach (var folder in folders)
            {
                children.Add(folder);
                if (recursive)
                {
                    children.AddRange(this.GetSubFolders(folder.Id, recursive));
                }
            }

            return children;
        }

        /// <summary>
        /// List order sets the priority: the explicit DefaultCalendar flag, then the lowest
        /// positive OrderIndex, then the account-address rule in FindDefaultFolderYahoo, then any
        /// current-principal folder. Subclasses can override this to reorder the filters or add
        /// more.
        /// </summary>
        protected virtual List<System.Func<IEnumerable<Folder>, Folder>> GetDefaultFolderSearchFilters()
        {
            return new List<System.Func<IEnumerable<Folder>, Folder>>
            {
                (Folder) =>
                {
                    return FindDefaultFolderByDefaultField(Folder);
                },
                (Folder) =>
                {
                    return FindDefaultFolderByIndex(Folder);
                },
                (Folder) =>
                {
                    return FindDefaultFolderYahoo(Folder);
                },
                (Folder) =>
                {
                    return FindDefaultFolderFirstOrDefault(Folder);
                }
            };
        }

        protected Folder FindDefaultFolderByDefaultField(IEnumerable<Folder> subfolders)
        {
            // A null DefaultCalendar counts as false, and the folder must also belong to the
            // current principal.
            return subfolders.Where(f => (f.DefaultCalendar ?? false) && f.IsCurrentPrincipal).FirstOrDefault();
        }

        /// <summary>
        /// Picks the current-principal folder with the smallest positive OrderIndex. Example:
        /// indexes 0, 3 and 5 give 3. Returns null when no folder qualifies, and the first match
        /// when two folders share the lowest index.
        /// </summary>
        protected Folder FindDefaultFolderByIndex(IEnumerable<Folder> subfolders)
        {
            Folder defaultFolder = null;
            var lowestIndex = subfolders.Where(f => f.OrderIndex > 0 && f.IsCurrentPrincipal).Min(f => f.OrderIndex);
            if (lowestIndex > 0)
            {
                // Only folders of the current principal are considered; the first match wins.
                defaultFolder = subfolders.First(f => f.OrderIndex == lowestIndex && f.IsCurrentPrincipal);
            }
            return defaultFolder;
        }

        protected Folder FindDefaultFolderYahoo(IEnumerable<Folder> subfolders)
        {
            Folder defaultFolder = null;
            var accountEmail = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
            if (!string.IsNullOrEmpty(accountEmail))
            {
                //handle Yahoo root folder which cannot write new events
                if (accountEmail.Contains(@"@yahoo."))
                {
                    defaultFolder = subfolders.Where(f => f.IsCurrentPrincipal).Where(f => f.Components.HasFlag(CalendarComponents.VEvent) && f.Components.HasFlag(CalendarComponents.VToDo)).FirstOrDefault();
                }
            }
            return defaultFolder;
        }

        protected Folder FindDefaultFolderFirstOrDefault(IEnumerable<Folder> subfolders)
        {
            return subfolders.Where(f => f.IsCurrentPrincipal).FirstOrDefault();
        }

        public IEnumerable<Folder> GetFolders(IEnumerable<ulong> folderIds)
        {
            return dbContext.Folders.Find(folderIds.ToList());
        }

        public IReadOnlyList<Folder> GetCheckedFolders()
        {
            return dbContext.Folders.FindCheckedFolders();
        }

        public IReadOnlyList<Folder> GetFolders()
        {
            return dbContext.Folders.AsEnumerable().ToList();
        }

        public Folder GetRootFolder()
        {
            return dbContext.Folders.FindRoot();
        }

        public IEnumerable<Folder> GetSubFolders(ulong folderId)
        {
            return dbContext.Folders.FindSubfolders(folderId);
        }

        /// <summary>
        /// Returns false without writing when the folder is missing or the name is unchanged, and
        /// true after the rename is stored.
        /// </summary>
        public bool RenameFolder(ulong folderId, string newName)
        {
            var folder = dbContext.Folders.Find(folderId);
            if (folder != null && folder.Name != newName)
            {
                folder.Name = newName;

                // New folders are already marked, uncommited folders should not be marked so
                // they can be deleted before the first sync is done
                if (!folder.FolderFlags.HasFlag(FolderFlags.New))
                {
                    folder.FolderFlags |= FolderFlags.Modified;
                }

                dbContext.Folders.Update(folder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the folders under the new parent; a folder already on the server is marked
        /// modified, as a rename is.
        /// </summary>
        public void MoveFolders(ulong newParentFolderId, IEnumerable<ulong> foldersIdsForMove)
        {
            // The ids are materialized with ToList before the lookup, and each folder found is
            // reparented and saved by its own Update call.
            foreach (var folder in dbContext.Folders.Find(foldersIdsForMove.ToList()))
            {
                folder.ParentFolderId = newParentFolderId;
                if (!folder.FolderFlags.HasFlag(FolderFlags.New))
                {
                    folder.FolderFlags |= FolderFlags.Modified;
                }

                dbContext.Folders.Update(folder);
            }
        }

        public bool UpdateFolder(Folder folder, bool raiseEvents = true)
        {
            // A non-short-circuit OR evaluates both modification checks. The folder is stored
            // below whether or not either is set, and the return value only reports whether one
            // was.
            bool hasChanges = folder.HasModification(256ul) | folder.HasModification(16384ul);

            if (hasChanges)
            {
                // New folders are already marked, uncommited folders should not be marked so
                // they can be deleted before the first sync is done
                if (!folder.FolderFlags.HasFlag(FolderFlags.New))
                {
                    folder.FolderFlags |= FolderFlags.Modified;
                }
            }

            this.StoreUpdatedFolder(folder, raiseEvents);
            return hasChanges;
        }

        /// <summary>
        /// The lookup, the caller's action and UpdateFolder all run inside the dispatched work
        /// item, and the token is checked only once, before the folder is read.
        /// </summary>
        public Task UpdateFolderAsync(ulong folderId, System.Action<Folder> action)
        {
            return this.folderThreadPoolDispatcher.PostAsync(token =>
            {
                token.ThrowIfCancellationRequested();
                var folder = GetFolder(folderId);
                action(folder);
                UpdateFolder(folder);
            });
        }
    }
}
