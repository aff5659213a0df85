/*
 * Folder repository contract that adds hierarchy queries to the generic and observable data
 * repositories: finding subfolders, the root, and folders by flags, deleting subfolders, and
 * mapping a column to its name.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.RepositoryInterfaces
{
    public interface IFolderRepository<TFolder, TColumn> : IDataRepository<TFolder, TColumn>, IObservableDataRepository<TFolder, TColumn> 
        where TFolder : class, IDataItem, IFolder
        where TColumn : Enum
    {
        /// <summary>
        /// Carries the removed folders as a read-only list.
        /// </summary>
        event EventHandler<IReadOnlyList<TFolder>>? RemovedItems;

        IReadOnlyList<TFolder> FindSubfolders(ulong folderId);

        /// <summary>
        /// The result is nullable, so callers must handle a missing root.
        /// </summary>
        TFolder? FindRoot();

        IReadOnlyList<TFolder> FindByFolderFlags(FolderFlags flags);

        IReadOnlyList<TFolder> FindByFolderFlags(ulong[] ids, FolderFlags flags);

        void DeleteSubfolders(ulong parentFolderId);

        string? GetColumnName(TColumn folderColumn);        
    }
}
