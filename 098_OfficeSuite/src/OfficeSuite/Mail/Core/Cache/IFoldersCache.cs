/*
 * Declares a folder cache contract: lookup by numeric id or special-folder kind, adding or
 * updating a folder, listing all folders or subfolders (direct or recursive), a version number,
 * and a change event.
 */
using System;
using System.Reactive.Linq;
using System.Collections.Generic;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Cache
{
  internal interface IFoldersCache
  {
    Folder this[int folderId] { get; }
    Folder this[SpecialFolder folder] { get; }
    void AddOrUpdate(Folder folder);
    int VersionId { get; }
    IEnumerable<Folder> GetAllFolders();
    IEnumerable<Folder> GetSubFolders(int folderId);
    IEnumerable<Folder> GetSubFoldersRecursive(int folderId);
    event EventHandler<OfficeSuite.Mail.Storage.Events.FoldersEventArgs> FolderChanged;
  }
}
