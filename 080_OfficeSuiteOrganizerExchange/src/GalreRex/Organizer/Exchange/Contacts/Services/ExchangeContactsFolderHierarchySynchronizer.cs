/*
 * Mirrors the Exchange contacts folder tree under the mailbox message root into the local folder
 * table. It supplies the store access, folder mapping and filtering that a generic hierarchy
 * synchronizer base class calls. FolderClassNames limits interest to the contacts folder class.
 * The local root is the single folder with no parent and is tied to the remote root by
 * UpdateRootFolder.
 */
using Microsoft.Exchange.WebServices.Data;
using GalreRex.Contacts.Core.Interfaces;
using GalreRex.Contacts.Storage.Entities;
using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using GalreRex.Framework;
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Exchange.Helpers;
using GalreRex.Organizer.Exchange.Synchronization;
using GalreRex.Storage.Enums;
using System.Collections.Generic;
using System.Linq;
using FolderFlags = GalreRex.Organizer.Common.Enums.FolderFlags;

namespace GalreRex.Organizer.Exchange.Contacts.Services
{
	internal class ExchangeContactsFolderHierarchySynchronizer : ExchangeFolderHierarchySynchronizer<GalreRex.Contacts.Storage.Entities.Folder>
	{
		private readonly IContactsAccountDbContext accountDbContext;

		protected override WellKnownFolderName RootWellKnownFolderName => WellKnownFolderName.MsgFolderRoot;
		protected override string[] FolderClassNames => folderClassNames;

		private readonly string[] folderClassNames = new [] {ExchangeHelper.ContactsFolderClassName};

		public ExchangeContactsFolderHierarchySynchronizer(IContactsAccountDbContext accountDbContext,
			IContactsFolderStructure folderStructure,
			ExchangeService exchangeService,
			ILogger logger)
			: base(folderStructure, exchangeService, logger)
		{
			this.accountDbContext = accountDbContext;
		}

		protected override PropertySet GetPropertySet()
		{
			return ExchangeHelper.ContactsFolderPropertySet;
		}

		protected override IReadOnlyList<GalreRex.Contacts.Storage.Entities.Folder> GetAllFolders()
		{
			return accountDbContext.Folders.AsEnumerable().ToList();
		}

		protected override void DeleteFolders(IReadOnlyList<GalreRex.Contacts.Storage.Entities.Folder> folders)
		{
			accountDbContext.Folders.Delete(folders);
		}

		protected override void SaveChanges(GalreRex.Contacts.Storage.Entities.Folder cacheFolder)
		{
			// IsNew chooses between inserting and updating, and each branch writes a one-element
			// array.
			if (cacheFolder.IsNew)
			{
				accountDbContext.Folders.Insert(new[] { cacheFolder });
			}
			else
			{
				accountDbContext.Folders.Update(new[] { cacheFolder });
			}
		}

		protected override GalreRex.Contacts.Storage.Entities.Folder GetRootFolder()
		{
			// The root is the folder whose ParentId is null. SingleOrDefault returns null when
			// none exists and throws when more than one does.
			return accountDbContext.Folders.Find(FolderColumn.ParentId, null)
				.SingleOrDefault();
		}

		protected override GalreRex.Contacts.Storage.Entities.Folder GetFolder(string uniqueId)
		{
			// If several local folders share the remote id, the first one found is used.
			return accountDbContext.Folders.Find(FolderColumn.RemoteId, uniqueId)
				.FirstOrDefault();
		}

		protected override GalreRex.Contacts.Storage.Entities.Folder GetCacheFolder(Microsoft.Exchange.WebServices.Data.Folder remoteFolder)
		{
			var cacheFolder = GetFolder(remoteFolder.Id.UniqueId);

			// Only folders unknown locally get default display state and rights, and existing
			// folders keep theirs. Name, remote id, Local and the IsCustomEditable flag below are
			// refreshed on every call.
			if (cacheFolder == null)
			{
				//this creates either the root or any pollable folder
				var rights = UserPrivileges.ReadFolder | UserPrivileges.ReadItems | UserPrivileges.WriteItems | UserPrivileges.EditItems | UserPrivileges.Delete;
				if (remoteFolder.TryGetProperty(ExchangeHelper.PR_EXTENDED_FOLDER_FLAGS, out var flags))
				{
					// The extended flags must be a byte array longer than three bytes. When bit
					// 0x40 of its third byte is set, ChangePersonalViews and CreateSubfolder are
					// removed from the default rights.
					if (flags is byte[] flagsBuffer && flagsBuffer.Length > 3 && (flagsBuffer[2] & 0x40) > 0)
					{
						rights &= ~(UserPrivileges.ChangePersonalViews | UserPrivileges.CreateSubfolder);
					}
				}

				cacheFolder = new GalreRex.Contacts.Storage.Entities.Folder
				{
					IsExpanded = true,
					SyncStatus = SyncStatus.PROPERYLY_SYNCED,
					ResourceTypes = ResourceTypes.CollectionAddressbook,
					IsChecked = true,
					UserPrivileges = rights
				};
			}

			cacheFolder.Local = false;
			cacheFolder.Name = remoteFolder.DisplayName;
			cacheFolder.RemoteId = remoteFolder.Id.UniqueId;
			cacheFolder.ClearFolderFlags(FolderFlags.IsCustomEditable);
			
			return cacheFolder;
		}

		protected override bool FilterFolder(Microsoft.Exchange.WebServices.Data.Folder folder)
		{
			var result = base.FilterFolder(folder);
			if (result)
			{
				// Only folders the base filter keeps are checked. A folder without the hidden
				// property keeps the base result, and one marked hidden is dropped.
				if (folder.TryGetProperty(ExchangeHelper.PR_ATTR_HIDDEN, out bool isHidden))
				{
					result = !isHidden;
				}
			}

			return result;
		}

		protected override void UpdateRootFolder(Microsoft.Exchange.WebServices.Data.Folder remoteRootFolder)
		{
			// Assumes a local root already exists, since a null from GetRootFolder makes the next
			// line throw. The remote ChangeKey is stored as RemoteVersionId.
			var rootFolder = GetRootFolder();
			rootFolder.RemoteId = remoteRootFolder.Id.UniqueId;
			rootFolder.RemoteVersionId = remoteRootFolder.Id.ChangeKey;

			accountDbContext.Folders.Update(rootFolder);
		}
	}
}
