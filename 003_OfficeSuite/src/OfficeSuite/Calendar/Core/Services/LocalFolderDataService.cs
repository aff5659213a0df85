/*
 * Implements the folder data service for local use. Inserting delegates to the base's internal
 * insert, and deleting removes a folder tree directly from the database context. Default-folder
 * lookup is given three filters to try.
 */
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services
{
    public class LocalFolderDataService : FolderDataService
    {
        public LocalFolderDataService(
            ICalendarFolderActionThreadPoolDispatcher folderThreadPoolDispatcher,
            IEventDataService eventDataService, 
            IAccountEmailAddressService accountEmailAddressService,
            ICalendarAccountDbContext dbContext)
            : base(folderThreadPoolDispatcher, eventDataService, accountEmailAddressService, dbContext)
        {
        }

        protected override void InsertFolder(Folder newFolder)
        {
            InsertFolderInternal(newFolder);
        }

        /// <summary>
        /// Deletes depth first: every child found through ParentFolderId is removed recursively
        /// before the folder itself. For A containing B containing C, C goes first, then B, then A.
        /// A folder id that is not found is skipped without error.
        /// </summary>
        public override void DeleteFolderAndSubfolders(ulong folderId, bool sendEmail)
        {
            foreach (ulong subFolderId in dbContext.Folders
                .Find(FolderColumn.ParentFolderId, folderId)
                .Select(x => x.Id))
            {
                DeleteFolderAndSubfolders(subFolderId, sendEmail);
            }

            Folder folder = dbContext.Folders.Find(folderId);
            if (folder != null)
            {
                dbContext.Folders.Delete(folder);
            }
        }

        /// <summary>
        /// Each filter takes the candidate subfolders and returns one folder: first by the DEFAULT
        /// field, then by the first predefined default folder, then simply the first subfolder.
        /// </summary>
        protected override List<Func<IEnumerable<Folder>, Folder>> GetDefaultFolderSearchFilters()
        {
            return new List<Func<IEnumerable<Folder>, Folder>>
            {
                subfolders => FindDefaultFolderByDefaultField(subfolders), //Find by DEFAULT field
                subfolders => FindDefaultFolderByIndex(subfolders), //Find first predefined default folder
                subfolders => FindDefaultFolderFirstOrDefault(subfolders) //Find first subfolder as default one
            };
        }
    }
}
