using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// Describes a service that provides the folder structure of an account
    /// </summary>
    /// <typeparam name="TFolder">Folder type.</typeparam>
    public interface IFolderDataService<out TFolder> where TFolder : IFolder
    {
        /// <summary>
        /// Gets the IFolder objects associated with an account.
        /// </summary>
        /// <param name="folderIds">Id list of folders to be found</param>
        /// <returns>Folders array.</returns>
        IEnumerable<TFolder> GetFolders(IEnumerable<ulong> folderIds);

        /// <summary>
        /// Gets the top-level IFolder object.
        /// </summary>
        /// <returns>The top-level folder.</returns>
        TFolder GetRootFolder();

        /// <summary>
        /// Gets the IFolder objects that are subfolders.
        /// </summary>
        /// <param name="folderId">Parent folder id.</param>
        /// <returns>Subfolder array.</returns>
        IEnumerable<TFolder> GetSubFolders(ulong folderId);

        /// <summary>
        /// Gets a specified IFolder object associated with an account.
        /// </summary>
        /// <param name="folderId">Folder id.</param>
        /// <returns>Folder with specified id.</returns>
        TFolder GetFolder(ulong folderId);

        /// <summary>
        /// Moves the listed folders under the new parent. The parameter name speaks of delete, but
        /// the ids are the folders being moved.
        /// </summary>
        void MoveFolders(ulong newParentFolderId, IEnumerable<ulong> foldersIdsForDelete);

        /// <summary>
        /// Creates a folder under the parent and returns the new folder's id.
        /// </summary>
        ulong CreateNewFolder(string folderName, ulong parentFolderId);

        /// <summary>
        /// Renames a folder and reports whether the rename succeeded.
        /// </summary>
        bool RenameFolder(ulong folderId, string newName);

        /// <summary>
        /// Applies the action to the folder and updates it asynchronously.
        /// </summary>
        Task UpdateFolderAsync(ulong folderId, Action<TFolder> action);

        /// <summary>
        /// Gets all the IFolder objects that are subfolders of the given folder.
        /// </summary>
        /// <param name="folderId">Parent folder id.</param>
        /// <returns>Subfolders list.</returns>
        IEnumerable<TFolder> GetSubFoldersRecursive(ulong folderId);

      }
}
