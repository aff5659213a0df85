using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using IFolderStructure = OfficeSuite.Organizer.Core.Interfaces.IFolderStructure;

namespace OfficeSuite.Organizer.Exchange.Data;

/// <summary>
/// Folder structure for a server account; its one local folder is the account's root, under which the folder sync puts
/// the server's folders.
/// </summary>
internal class ExchangeFolderStructure : BaseFolderStructure, IMailFolderStructure, IFolderStructure
{
    private readonly IFolderDataService folderDataService;
    private readonly IAccountSettingsService accountSettingsService;

    public ExchangeFolderStructure(IFolderDataService folderDataService, ILogger logger, IMailAccountDbContext mailAccountDbContext, IAccountSettingsService accountSettingsService) : base(logger, mailAccountDbContext)
    {
        this.folderDataService = folderDataService;
        this.accountSettingsService = accountSettingsService;
    }

    public override ulong CreateNewFolder(string folderName, ulong parentFolderId)
    {
        Folder folder = new Folder();
        folder.Name = folderName;
        folder.ParentFolderId = parentFolderId;
        // The data service is expected to set the id on the folder object, because that id is what
        // gets returned.
        folderDataService.CreateNewFolder(folder);
        return folder.Id;
    }

    /// <summary>
    /// Makes the account's root folder, named after the account, where it is missing; local, so that the folder sync's
    /// delete pass keeps it.
    /// </summary>
    public void EnsureLocalFolders()
    {
        if (!MailAccountDbContext.Folders.AsEnumerable().Any(f => f.IsAccountRoot()))
            MailAccountDbContext.Folders.Insert(new Folder { Name = accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAddress), Local = true, IsExpanded = true });
    }

    public override ulong GetRootFolderId(IEnumerable<Folder> allFolders)
    {
        // Returns 0 when no folder is marked as the account root, including for an empty list.
        ulong folderId = allFolders.Where(f => f.IsAccountRoot()).Select(f => f.Id).FirstOrDefault();
        return folderId;
    }
}
