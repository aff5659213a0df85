/*
 * Calendar folder operations added to the generic folder data service for Folder: subtree
 * deletion, update, creation and first-folder lookup.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Interfaces
{
    public interface IFolderDataService : IFolderDataService<Folder>
    {
        void DeleteFolderAndSubfolders(int folderId);

        bool UpdateFolder(Folder folder);

        int CreateNewFolder(string folderName, int parentFolderId, string color, bool isLocal);

        Folder GetFirstFolder();
    }
}
