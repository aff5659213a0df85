/*
 * Applies Exchange item changes for one contacts folder to the local contacts store, as the
 * contact-specific overrides of a generic folder content synchronizer. It supplies the contact
 * property set, loads contact pictures once item properties arrive, and passes changes through
 * unfiltered. SaveChanges matches changes to local contacts by remote id and routes them into
 * insert, update or delete calls on the server data service. The sync state string is kept on the
 * folder entity as its RemoteVersionId.
 */
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Exchange.EntityFactories;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services
{
	internal class ExchangeContactsFolderContentSynchronizer : ExchangeFolderContentSynchronizer<OfficeSuite.Contacts.Storage.Entities.Folder>
	{
		private readonly Account account;
		private readonly IContactsAccountDbContext dbContext;
		private readonly IServerContactsDataService serverDataService;
		private readonly IContactsProvider contactsProvider;
		private readonly IExchangeContactFactory contactFactory;

		public ExchangeContactsFolderContentSynchronizer(ILogger logger,
			Account account,
			ExchangeService exchangeService,
			IContactsAccountDbContext dbContext,
			IServerContactsDataService serverDataService,
			IContactsProvider contactsProvider,
			IExchangeContactFactory contactFactory,
			Func<ExchangeService> exchangeServiceFactory) : base(logger, exchangeService, exchangeServiceFactory)
		{
			this.account = account;
			this.dbContext = dbContext;
			this.serverDataService = serverDataService;
			this.contactsProvider = contactsProvider;
			this.contactFactory = contactFactory;
		}

		protected override PropertySet CreatePropertySet(string itemClass)
		{
			return ExchangeHelper.ContactPropertySet;
		}

		/// <summary>
		/// Leaves the folder and its stored sync state untouched when an incremental sync fails.
		/// </summary>
		protected override void OnIncrementalSyncFailed(OfficeSuite.Contacts.Storage.Entities.Folder folder, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
		{
			//do nothing
		}

		/// <summary>
		/// The sync state is written to RemoteVersionId in memory first, so the Update call
		/// persists it together with the folder.
		/// </summary>
		protected override void SaveSyncState(OfficeSuite.Contacts.Storage.Entities.Folder folder, string syncState)
		{
			folder.RemoteVersionId = syncState;
			dbContext.Folders.Update(folder);
		}

		protected override void SaveChanges(OfficeSuite.Contacts.Storage.Entities.Folder folder,
			IEnumerable<ItemChange> itemsChanges,
			CancellationToken gracefulCancellationToken,
			CancellationToken shutdownCancellationToken)
		{
			// Local contacts are fetched once for the whole batch and limited to this folder, so a
			// contact with the same remote id in another folder is neither updated nor deleted
			// here. ToDictionary throws if two contacts in this folder share a remote id.
			var idList = itemsChanges.Select(ic => ic.ItemId.UniqueId.ToString()).ToList();

			var localContactsMap = contactsProvider.GetByRemoteIds(idList)
				.Where(x => x.FolderId == folder.Id)
				.ToDictionary(x => x.RemoteId, x => x);

			var changesByType = itemsChanges.GroupBy(ic => ic.ChangeType);

			foreach (var changeTypeGroup in changesByType)
			{
				// Change types other than these four are ignored.
				if (changeTypeGroup.Key == ChangeType.Create ||
					changeTypeGroup.Key == ChangeType.Update ||
					changeTypeGroup.Key == ChangeType.ReadFlagChange)
				{
					CreateOrUpdateContacts(changeTypeGroup, folder.Id, localContactsMap, gracefulCancellationToken);
				}
				else if (changeTypeGroup.Key == ChangeType.Delete)
				{
					DeleteContacts(folder.Id, changeTypeGroup);
				}
			}
		}

		private void CreateOrUpdateContacts(IEnumerable<ItemChange> itemChanges,
			ulong folderId,
			Dictionary<string, OfficeSuite.Contacts.Storage.Entities.Contact> localContactsMap,
			CancellationToken gracefulToken)
		{
			foreach (var itemChange in itemChanges)
			{
				var remoteId = itemChange.ItemId.UniqueId;
				// A known remote id with a Create or Update change becomes an UpdateIfUnchanged
				// call. The new contact reuses the local ComponentIdentifier, and the call's out
				// value is discarded.
				if (localContactsMap.ContainsKey(remoteId) &&
					(itemChange.ChangeType == ChangeType.Create || itemChange.ChangeType == ChangeType.Update))
				{
					if (itemChange.Item is Microsoft.Exchange.WebServices.Data.Contact remoteContact)
					{
						var localContact = localContactsMap[remoteId];
						var nextContact = contactFactory.Create(account, folderId, remoteContact, localContact.ComponentIdentifier);
						serverDataService.UpdateIfUnchanged(localContact, nextContact, out _);
						continue;
					}
				}

				// Read flag changes are dropped here whether or not the contact is known locally.
				if (itemChange.ChangeType == ChangeType.ReadFlagChange)
				{
					continue;
				}

				// Anything else that carries a Contact item is inserted with a null
				// ComponentIdentifier, for example a Create for an id absent from the local map.
				if (itemChange.Item is Microsoft.Exchange.WebServices.Data.Contact contact)
				{
					var newContact = contactFactory.Create(account, folderId, contact, null);
					serverDataService.Insert(newContact);
				}
			}
		}

		private void DeleteContacts(ulong folderId, IEnumerable<ItemChange> itemChanges)
		{
			// Remote ids with no local contact in this folder are skipped silently.
			var idList = itemChanges.Select(x => x.ItemId.UniqueId).ToList();
			var contactsToDelete = contactsProvider.GetByRemoteIds(idList)
													.Where(x => x.FolderId == folderId);

			foreach (var storageContact in contactsToDelete)
			{
				serverDataService.Delete(storageContact);
			}
		}

		protected override IEnumerable<ItemChange> FilterItemChanges(OfficeSuite.Contacts.Storage.Entities.Folder folder, IEnumerable<ItemChange> itemsChanges)
		{
			return itemsChanges;
		}

		protected override void OnItemPropertiesLoaded(IEnumerable<Item> items, ExchangeService threadLocalExchangeService, CancellationToken gracefulCancellationToken)
		{
			foreach (var item in items)
			{
				// For each contact item, only the first file attachment whose name without
				// extension is exactly "ContactPicture" (case-sensitive) is loaded, for example
				// "ContactPicture.jpg". Other attachments stay unloaded.
				if (item.ItemClass == ExchangeHelper.ContactItemClass)
				{
					foreach (var attachment in item.Attachments.OfType<FileAttachment>())
					{
						if (Path.GetFileNameWithoutExtension(attachment.Name) == "ContactPicture")
						{
							attachment.Load(gracefulCancellationToken);
							break;
						}
					}
				}
			}
		}
	}
}
