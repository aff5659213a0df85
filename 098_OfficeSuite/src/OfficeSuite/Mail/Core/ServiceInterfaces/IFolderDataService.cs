/*
 * Mail folder data service built on the shared organizer folder service. It lists, creates and
 * updates folders, and marks either a folder's descendants or the folder plus its descendants as
 * deleted. It also moves folders to trash and exposes each special folder and the download folder
 * as properties.
 */
using OfficeSuite.Mail.Storage.Entities;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IFolderDataService : OfficeSuite.Organizer.Core.ServiceInterfaces.IFolderDataService<Folder>
{
    IEnumerable<Folder> GetAllFolders();
    void CreateNewFolder(Folder folder);
    void UpdateFolder(Folder folder);
    /// <summary>
    /// The return type is a nullable ulong, so callers must allow for no id coming back.
    /// </summary>
    ulong? MoveFoldersToTrash(IEnumerable<ulong> foldersIdsForDelete);
    void MarkDescendantFoldersAsDeleted(ulong folderId);
    void MarkFolderAndDescendantFoldersAsDeleted(ulong folderId);

    Folder MessageDownloadFolder { get; }

    Folder RootFolder { get; }
    Folder CompositionFolder { get; }
    Folder TempFolder { get; }
    Folder OutboxFolder { get; }
    Folder InboxFolder { get; }
    Folder ArchiveFolder { get; }
    Folder DraftsFolder { get; }
    Folder JunkFolder { get; }
    Folder SentFolder { get; }
    Folder TrashFolder { get; }
}
