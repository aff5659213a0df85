using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IFolderDataService: OfficeSuite.Organizer.Core.ServiceInterfaces.IFolderDataService<Folder>
    {
        /// <summary>
        /// Marks folder and subfolders as deleted.
        /// </summary>
        void DeleteFolderAndSubfolders(ulong folderId, bool sendEmail);

        /// <summary>
        /// Updates folder data and optionally raises events for color and visibility changes.
        /// </summary>
        bool UpdateFolder(Folder folder, bool raiseEvents = true);

        /// <summary>
        /// Gets the default folder.
        /// </summary>
        public Folder GetDefaultFolder();

        /// <summary>
        /// Gets the folder with the specified name.
        /// </summary>
        Folder GetFolderByName(string name);

        /// <summary>
        /// Gets the default folder from the provided candidate folders.
        /// </summary>
        /// <param name="candidates">The candidate folders.</param>
        /// <returns>The default folder.</returns>
        public Folder GetDefaultFolder(IEnumerable<Folder> candidates);

        /// <summary>
        /// Returns the checked folders only; the full list comes from GetFolders.
        /// </summary>
        IReadOnlyList<Folder> GetCheckedFolders();

        IReadOnlyList<Folder> GetFolders();

        /// <summary>
        /// Creates a folder under the given parent with the given color and returns the stored
        /// entity.
        /// </summary>
        Folder CreateNewFolder(string folderName, ulong parentFolderId, string color);
    }
}
