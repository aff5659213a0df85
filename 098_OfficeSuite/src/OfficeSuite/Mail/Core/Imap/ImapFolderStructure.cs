using System.Collections.Generic;
using System.Linq;
using MailKit;
using Newtonsoft.Json;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// Folder structure for one IMAP account; creating folders is handed to the folder data service.
/// </summary>
internal class ImapFolderStructure : BaseFolderStructure, IMailFolderStructure, IFolderStructure
{
	private readonly IAccountSettingsService accountSettingsService;

	private readonly IFolderDataService folderDataService;

	public OfficeSuite.Organizer.Common.Data.Account Account { get; }

	public ImapFolderStructure(OfficeSuite.Organizer.Common.Data.Account account, IFolderDataService folderDataService, ILogger logger, IMailAccountDbContext mailAccountDbContext, IAccountSettingsService accountSettingsService)
		: base(logger, mailAccountDbContext)
	{
		this.accountSettingsService = accountSettingsService;
		Account = account;
		this.folderDataService = folderDataService;
	}

	/// <summary>
	/// Makes the account's root folder, named after the account, where it is missing; the server's folders come under it
	/// at the folder sync, which keeps it as a local folder (a namespace such as "INBOX." is a folder of its own under it).
	/// </summary>
	public void EnsureLocalFolders()
	{
		if (!MailAccountDbContext.Folders.AsEnumerable().Any(f => f.IsAccountRoot()))
			MailAccountDbContext.Folders.Insert(new Folder { Name = accountSettingsService.GetValue<string>(OfficeSuite.Mail.Common.MailAccountSettingsDefinitions.MailAddress), Local = true, IsExpanded = true });
	}

	public override ulong CreateNewFolder(string folderName, ulong parentFolderId)
	{
		return folderDataService.CreateNewFolder(folderName, parentFolderId);
	}

	/// <summary>
	/// A namespace folder is preferred as the root; without one the inbox is used. First throws
	/// when neither exists.
	/// </summary>
	public override ulong GetRootFolderId(IEnumerable<Folder> allFolders)
	{
		Folder rootFolder = allFolders.Where((Folder f) => f.IsNamespace())?.FirstOrDefault();
		if (rootFolder == null)
		{
			rootFolder = allFolders.Where((Folder f) => f.IsInbox()).First();
		}
		return rootFolder.Id;
	}
}
