/*
 * Adds to the generic folder data service a default-folder lookup, update and delete, a list of
 * all folders, and building a new Folder entity from a name and id.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsFolderDataService : IFolderDataService<Folder>
{
    Folder GetDefaultFolder();

    bool UpdateFolder(Folder folder);

    Folder CreateNewFolderEntity(string name, ulong id);

    void DeleteFolder(ulong folderId);

    List<Folder> GetAllFolders();
}
