/*
 * Pulls one CardDAV address book from the server into the local contacts store. The folder's
 * server listing of contact URIs and ETags is matched against stored contacts by RemoteId.
 * Uploaded local contacts missing from the listing are deleted, and new or changed ones are
 * fetched in batches of up to 100, parsed from vCard, then inserted or updated. Each written
 * contact raises a completion notification. The folder is marked Synced only after every batch
 * finishes without an escaping exception.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Contacts.Core.Helpers;
using static MoreLinq.Extensions.DistinctByExtension;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders;

internal class CardDavFolderServerToClientSynchronizer : IFolderServerToClientSynchronizer
{
	private readonly IHttpRequestExecutor requestExecutor;

	private readonly IContactsAccountDbContext dbContext;

	private readonly ILogger logger;

	private readonly IAccountSettingsService accountSettings;

	private readonly IServerContactsDataService contactsDataService;

	private readonly IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompleted;

	private readonly IVCardToContactFactory vCardToContactFactory;

	public CardDavFolderServerToClientSynchronizer(IHttpRequestExecutor requestExecutor, IContactsAccountDbContext dbContext, ILogger logger, IAccountSettingsService accountSettings, IServerContactsDataService contactsDataService, IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompleted, IVCardToContactFactory vCardToContactFactory)
	{
		this.requestExecutor = requestExecutor;
		this.dbContext = dbContext;
		this.logger = logger;
		this.accountSettings = accountSettings;
		this.contactsDataService = contactsDataService;
		this.contactsSynchronizationCompleted = contactsSynchronizationCompleted;
		this.vCardToContactFactory = vCardToContactFactory;
	}

	public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
	{
		// The server address setting must hold an absolute URI, or the Uri constructor throws
		// before any request is sent.
		Uri baseUri = new Uri(accountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsServerAddress));
		return SyncContacts(folderId, baseUri, cancellationToken);
	}

	private async Task SyncContacts(ulong folderId, Uri baseUri, CancellationToken cancellationToken)
	{
		Folder contactsFolder = dbContext.Folders.Find(folderId);
		// A missing folder, or one with no ParentFolderId, is skipped without any request, and its
		// SyncStatus is left unchanged.
		if (contactsFolder != null && contactsFolder.ParentFolderId.HasValue)
		{
			logger.LogInfo($"Synchronizing contacts in folder {contactsFolder.Name} with Id {contactsFolder.Id} and RemoteId {contactsFolder.RemoteId}. Request base uri: {baseUri}");
			// The folder's RemoteId is resolved against baseUri as a relative reference, so a
			// RemoteId starting with a slash replaces the whole path of the server address.
			IEnumerable<ContactMetaData> contactsMetaData = await requestExecutor.ExecuteAsync(new ContactMetaDataRequest(new Uri(baseUri, contactsFolder.RemoteId)), cancellationToken);
			// Duplicate listing entries keep the first per Uri, and the entry for the folder
			// itself is dropped, so the keys are contact URIs only.
			Dictionary<string, ContactMetaData> serverContacts = (from x in contactsMetaData.DistinctBy((ContactMetaData x) => x.Uri)
				where x.Uri != contactsFolder.RemoteId
				select x).ToDictionary((ContactMetaData c) => c.Uri);
			// Contacts already marked Removed, and those never uploaded (no RemoteId), are left out.
			// ToDictionary throws if two remaining contacts share a RemoteId.
			IDictionary<string, Contact> contactsInDatabase = dbContext.Contacts.FindContactsByFolderIdAndNotSyncFlag(folderId, SyncFlag.Removed).Where((Contact c) => !string.IsNullOrEmpty(c.RemoteId)).ToDictionary((Contact c) => c.RemoteId, (Contact c) => c);
			// Local deletions only run when the folder has a RemoteId. Every uploaded local contact
			// missing from the server listing is removed.
			if (contactsFolder.RemoteId != null)
			{
				List<ulong> removedContactIds = (from c in contactsInDatabase
					where !serverContacts.ContainsKey(c.Key)
					select c.Value.Id).ToList();
				contactsDataService.Delete(removedContactIds);
			}
			// A contact is fetched when it is unknown locally or its stored RemoteVersionId
			// differs from the listed ETag. For example, stored "a1" against listed "a2" triggers
			// a download, while equal tags are skipped.
			List<string> contactsToRequest = (from c in serverContacts
				where !contactsInDatabase.TryGetValue(c.Key, out var storedContact) || storedContact.RemoteVersionId != c.Value.ETag
				select c.Key).ToList();
			if (contactsToRequest.Any())
			{
				cancellationToken.ThrowIfCancellationRequested();
				const int maxBatchSize = 100;
				// Each call receives a start index into contactsToRequest and that batch's size,
				// which Skip and Take turn into the URIs sent in one request.
				await new Batch(maxBatchSize, contactsToRequest.Count).ExecuteBatchAsync(async delegate(int startIndex, int batchSize)
				{
					IEnumerable<string> batchUris = contactsToRequest.Skip(startIndex).Take(batchSize);
					// The total is rounded up, so 250 contacts log 1/3, 2/3, 3/3.
					logger.LogInfo($"Synchronizing batch of contacts: {startIndex / maxBatchSize + 1}/{(contactsToRequest.Count + maxBatchSize - 1) / maxBatchSize}");
					IEnumerable<ContactData> batchContacts = await requestExecutor.ExecuteAsync(new ContactDataRequest(new Uri(baseUri, contactsFolder.RemoteId), batchUris), cancellationToken);
					// Entries without AddressData have nothing to parse and are skipped.
					foreach (ContactData item in batchContacts.Where((ContactData e) => e.AddressData != null))
					{
						// Cancellation and a broken connection abort the whole sync and leave the
						// folder status unchanged. Any other failure is logged, only that contact
						// is lost, and the loop goes on.
						try
						{
							VCard vCard = VCardHelper.LoadVCard(item.AddressData, logger);
							// An unparseable vCard is skipped, and continue also bypasses the
							// cancellation check at the end of the loop body.
							if (vCard == null)
							{
								continue;
							}
							Contact contact = vCardToContactFactory.Create(vCard, item.ETag, item.Uri, contactsFolder.Id);
							if (contactsInDatabase.TryGetValue(item.Uri, out var storedContact))
							{
								// Properties are copied from the stored contact onto the parsed
								// one before UpdateIfUnchanged runs against storedContact. Its out
								// result is discarded, so whether the update applied is not
								// checked here.
								CardDavHelper.CopyNonSynchronizableProperties(storedContact, contact);
								contactsDataService.UpdateIfUnchanged(storedContact, contact, out var _);
							}
							else
							{
								contactsDataService.Insert(contact);
							}
							// Listeners get one notification per contact written, stamped in UTC
							// with the contact's component identifier and folder.
							contactsSynchronizationCompleted.OnNext(new ContactsSynchronizationCompletedEventArgs
							{
								SyncDate = DateTime.UtcNow,
								ComponentId = contact.ComponentIdentifier,
								FolderId = contact.FolderId
							});
						}
						catch (OperationCanceledException)
						{
							throw;
						}
						catch (ConnectionInterruptedException)
						{
							throw;
						}
						catch (Exception exception)
						{
							logger.LogError(exception);
						}
						// Cancellation is checked after each contact, so a cancelled run stops
						// between contacts.
						cancellationToken.ThrowIfCancellationRequested();
					}
					logger.LogInfo("Batch synchronized");
				});
			}
			// This is reached only when no exception escaped, including when nothing needed
			// fetching.
			contactsFolder.SyncStatus = SyncStatus.Synced;
			dbContext.Folders.Update(new Folder[] { contactsFolder });
		}
	}
}
