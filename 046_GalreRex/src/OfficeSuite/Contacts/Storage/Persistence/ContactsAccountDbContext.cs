/*
 * Builds one account's repositories over this shared data context and cascades folder removal onto
 * the contacts and groups stored in those folders. When Folders reports ids about to be removed,
 * the matching contacts and groups, each group with a summary record, are buffered in two fields.
 * When Folders reports the folders removed, both buffers are drained, their items deleted, and the
 * results announced through ContactsDeleted and GroupsDeleted. The buffers are shared by the two
 * handlers and are only emptied by the removed handler. Separately, a migration statement can be
 * run wrapped by a before and an after statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Repositories;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Contacts.Storage.Services;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Contacts.Storage.Persistence;

internal class ContactsAccountDbContext : DataContext, IContactsAccountDbContext
{
	/// <summary>
	/// Stamped onto every GroupMinData summary built for a group being removed.
	/// </summary>
	private readonly Account account;
	/// <summary>
	/// Contacts whose folder is being removed, held from the removing notification until the
	/// removed notification deletes them.
	/// </summary>
	private readonly List<Contact> contactsToDelete = new List<Contact>();
	/// <summary>
	/// Groups to delete, each paired with the summary that is later sent to GroupsDeleted
	/// subscribers.
	/// </summary>
	private readonly List<KeyValuePair<Group, GroupMinData>> groupKVToDelete = new List<KeyValuePair<Group, GroupMinData>>();

	public event EventHandler<IReadOnlyList<Contact>> ContactsDeleted;
	public event EventHandler<IReadOnlyList<GroupMinData>> GroupsDeleted;

	public ContactsAccountDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions, IContactsAccountSettingsService settingsService, ILogger logger, Account account) : base(dataSource, dataConnectionOptions, logger, Enumerable.Empty<IDbFunction>())
	{
		// Child repositories are created first because ContactRepository takes them all as
		// constructor arguments, and GroupContactRepository in turn takes the contacts repository.
		var contactAddresses = new ContactAddressRepository(this, DataRepositoryOptions.Cached);
		var contactEmails = new ContactEmailRepository(this, DataRepositoryOptions.Cached);
		var contactTelephones = new ContactTelephoneRepository(this, DataRepositoryOptions.Cached);
		var contactUrls = new ContactUrlRepository(this, DataRepositoryOptions.Cached);
		var contactCustomExtensions = new ContactCustomExtensionRepository(this, DataRepositoryOptions.Cached);
		var contactInstantMessengers = new ContactInstantMessengerRepository(this, DataRepositoryOptions.Cached);
		var contactCards = new ContactCardRepository(this, DataRepositoryOptions.Cached);
		var contactImages = new ContactImageRepository(this, DataRepositoryOptions.Cached);
		var contacts = new ContactRepository(this, contactAddresses, contactEmails, contactTelephones, contactUrls, contactCustomExtensions, contactInstantMessengers, contactCards, contactImages);
		var groupContacts = new GroupContactRepository(this, contacts, DataRepositoryOptions.Cached);
		ContactAddresses = contactAddresses;
		ContactEmails = contactEmails;
		ContactTelephones = contactTelephones;
		ContactUrls = contactUrls;
		ContactCustomExtensions = contactCustomExtensions;
		ContactInstantMessengers = contactInstantMessengers;
		ContactCards = contactCards;
		ContactImages = contactImages;
		Contacts = contacts;
		GroupContacts = groupContacts;
		// Groups depends on groupContacts, so it is built after it.
		Groups = new GroupRepository(this, groupContacts, DataRepositoryOptions.Cached);
		// The only repository given Ordered as well as Cached; Contacts, Folders and the two
		// min-data repositories receive no DataRepositoryOptions.
		OperationQueue = new OperationQueueRepository(this, DataRepositoryOptions.Cached | DataRepositoryOptions.Ordered);
		Folders = new FolderRepository(this, settingsService);
		UserPrincipals = new UserPrincipalRepository(this, DataRepositoryOptions.Cached);
		ContactsMinData = new ContactMinDataRepository(this, account);
		GroupMinData = new GroupMinDataRepository(this, account);
		// Both handlers must be attached for the cascade to happen: the first fills the buffers,
		// the second empties them.
		Folders.RemovingItemIds += Folders_RemovingItemIds;
		Folders.RemovedItems += Folders_RemovedItems;
		this.account = account;
	}

	private void Folders_RemovingItemIds(object? sender, DataItemIdsEventArgs e)
	{
		// AddRange appends, so several removing notifications before one removed notification
		// accumulate their contacts.
		contactsToDelete.AddRange(Contacts.FindWhereIn(ContactColumn.FolderId, e.Ids));

		foreach (var group in Groups.FindWhereIn(GroupColumn.FolderId, e.Ids))
		{
			// Only entries with a non-null ContactId are counted; for example three entries, one
			// with a null ContactId, give a count of 2.
			var totalContacts = group.GroupContacts.Where(c => c.ContactId != null).Count();
			groupKVToDelete.Add(new KeyValuePair<Group, GroupMinData>(group, new GroupMinData() { Account = account, Id = group.Id, FolderId = group.FolderId, DisplayName = group.Name, ContactsCount = (ulong)totalContacts }));
		}
	}

	/// <summary>
	/// Events are raised even when nothing was buffered, in which case subscribers receive empty
	/// lists.
	/// </summary>
	private void Folders_RemovedItems(object? sender, IReadOnlyList<Folder> e)
	{
		// The buffer is copied and cleared before deleting, so the field starts empty for the next
		// removal and subscribers get a list unaffected by it.
		var contactsToDelete = this.contactsToDelete.ToList();
		this.contactsToDelete.Clear();
		Contacts.Delete(contactsToDelete);
		ContactsDeleted?.Invoke(this, contactsToDelete);

		var groupKVToDelete = this.groupKVToDelete.ToList();
		this.groupKVToDelete.Clear();
		// Only the Group halves are deleted; the GroupMinData halves are what the event carries.
		Groups.Delete(groupKVToDelete.Select(x => x.Key).ToList());
		GroupsDeleted?.Invoke(this, groupKVToDelete.Select(x => x.Value).ToList());
	}

	/// <summary>
	/// All three statements are required: null or empty for any of them throws
	/// ArgumentNullException before anything runs.
	/// </summary>
	public void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql)
	{
		if (string.IsNullOrEmpty(pragmaBeforeSql))
		{
			throw new ArgumentNullException(nameof(pragmaBeforeSql));
		}

		if (string.IsNullOrEmpty(sqlMigration))
		{
			throw new ArgumentNullException(nameof(sqlMigration));
		}

		if (string.IsNullOrEmpty(pragmaAfterSql))
		{
			throw new ArgumentNullException(nameof(pragmaAfterSql));
		}

		// The before and after statements run outside a transaction and only the migration runs
		// inside one; the after statement runs even when the migration fails.
		WriteNoTransaction(executionContext =>
		{
			using (var dataCommand = CreateCommand(executionContext, pragmaBeforeSql, DataFunctionOptions.None))
			{
				executionContext.ExecuteNonQuery(dataCommand);
			}
		});

		// If the before statement throws, execution never reaches this point, so neither the
		// migration nor the after statement runs.
		try
		{
			Write(executionContext =>
			{
				using (var dataCommand = CreateCommand(executionContext, sqlMigration, DataFunctionOptions.None))
				{
					executionContext.ExecuteNonQuery(dataCommand);
				}
			});
		}
		finally
		{
			WriteNoTransaction(executionContext =>
			{
				using (var dataCommand = CreateCommand(executionContext, pragmaAfterSql, DataFunctionOptions.None))
				{
					executionContext.ExecuteNonQuery(dataCommand);
				}
			});
		}
	}

	public IFolderRepository Folders { get; }

	public IUserPrincipalRepository UserPrincipals { get; }

	public IContactAddressRepository ContactAddresses { get; }
	public IContactMinDataRepository ContactsMinData { get; }
	public IGroupMinDataRepository GroupMinData { get; }

	public IContactEmailRepository ContactEmails { get; }

	/// <summary>
	/// ContactImages, ContactCards and ContactCustomExtensions are exposed as concrete repository
	/// types, unlike the interface-typed properties around them.
	/// </summary>
	public ContactImageRepository ContactImages { get; }

	public ContactCardRepository ContactCards { get; }

	public IContactTelephoneRepository ContactTelephones { get; }

	public IContactUrlRepository ContactUrls { get; }

	public ContactCustomExtensionRepository ContactCustomExtensions { get; }

	public IContactInstantMessengerRepository ContactInstantMessengers { get; }

	public IContactRepository Contacts { get; }

	public IGroupRepository Groups { get; }

	public IGroupContactRepository GroupContacts { get; }

	public IOperationQueueRepository OperationQueue { get; }
}
