/*
 * Pulls the list of address books from the CardDAV server into the local folder table. Execute
 * publishes SyncingFolders and reads the server address setting. It then asks the server for the
 * current-user principals. For each distinct principal it finds or inserts a local UserPrincipal
 * row, requests that principal's address book home set and the address books under it, and splits
 * them into the home-set root and its subfolders. It then builds a matching local dataset from the
 * Folders table and calls Update on it with the server dataset. Idle is published only after every
 * principal has finished without an exception.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base;
using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Contacts.Core.DataProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.ServerToClient
{
	internal class SyncAddressbooksServerToClientCommandHandler : CardDavCommandHandler<SyncAddressbooksServerToClientCommand>
	{
		public SyncAddressbooksServerToClientCommandHandler(IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
			IHttpRequestExecutor requestExecutor, ILogger logger,
			IAccountSettingsService accountSettingsService,
			IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
			IContactsAddressService addressService,
			ICommandBus commandBus,
			IServerContactsDataService contactsDataService,
			IContactsProvider contactsProvider,
			IContactsAccountDbContext dbContext)
			: base(stateChangedObserver, requestExecutor, logger, addressService, accountSettingsService,
				contactsOperationSuccessfullyExecutedObserver, contactsDataService, contactsProvider, commandBus, dbContext)
		{ }

		public override async Task Execute(SyncAddressbooksServerToClientCommand command, CommandExecutionContext context)
		{
			// State changes are pushed through the StateChanged observer rather than returned, so
			// listeners see SyncingFolders before any network call starts.
			this.StateChanged.OnNext(new ContactsOperationStateChangedEventArgs { State = ContactsOperationState.SyncingFolders });

			var serverAddress = this.AccountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsServerAddress);
			// The Uri constructor throws if the setting is null or not an absolute URI, so the
			// sync ends here, before any request is sent.
			var baseUri = new Uri(serverAddress);

			var principals = await this.GetUserPrincipals(baseUri, context.GracefulToken);
			foreach (var principal in principals)
			{
				// Runs once per principal, so each principal gets its own local row and its own
				// address book fetch.
				var principalEntity = this.GetPrincipalEntity(principal.CurrentUserPrincipalUri);
				var serverCalendars = await this.GetAddressbooksAsync(baseUri, principalEntity, context.GracefulToken);

				this.SyncContactsFolders(serverCalendars, principalEntity);
			}

			this.StateChanged.OnNext(new ContactsOperationStateChangedEventArgs {State = ContactsOperationState.Idle});
		}

		/// <summary>
		/// Looks the principal up by its URI string and, when no row exists, inserts a new one
		/// marked as the current principal; later steps read its Id and IsCurrentPrincipal.
		/// </summary>
		private UserPrincipal GetPrincipalEntity(string principalUri)
		{
			var result = this.DbContext.UserPrincipals.FindUserPrincipalByPrincipalUri(principalUri);
			if (result == null)
			{
				result = new UserPrincipal { Principal = principalUri, IsCurrentPrincipal = true };
				this.DbContext.UserPrincipals.Insert(new[] { result });
			}

			return result;
		}

		private async Task<List<CurrentUserPrincipal>> GetUserPrincipals(Uri baseUri, CancellationToken cancellationToken)
		{
			var userPrincipalsRequest = new CurrentUserPrincipalRequest(baseUri);
			var userPrincipals =
				await this.RequestExecutor.ExecuteAsync(userPrincipalsRequest, cancellationToken);

			// DistinctBy keeps the first entry for each principal URI, so a principal the server
			// reports twice is synced once.
			return userPrincipals.DistinctBy(u => u.CurrentUserPrincipalUri).ToList();
		}

		private async Task<AddressbookDataset> GetAddressbooksAsync(Uri baseUri, UserPrincipal principal, CancellationToken cancellationToken)
		{
			// The principal path is resolved against the server address, so a path starting with
			// "/" replaces the base path, while an absolute URL replaces the base entirely.
			var addressbookHomeSetRequest = new AddressbookHomeSetRequest(new Uri(baseUri, principal.Principal));
			var addressbookHomeSet = await this.RequestExecutor.ExecuteAsync(addressbookHomeSetRequest, cancellationToken);

			// The second request depends on the first: the address books are listed under the home
			// set URL the server just returned.
			var addressbooksRequest = new AddressbooksRequest(new Uri(baseUri, addressbookHomeSet.HomeSetUrl));
			var addressbooks = await this.RequestExecutor.ExecuteAsync(addressbooksRequest, cancellationToken);

			var relativeHomeSetUri = addressbookHomeSet.HomeSetUrl;
			// The home set URL may come back absolute or relative, and it is cut down to its path
			// so it can be compared with the addressbook Uri values; for example an absolute URL
			// ending in "/card/u/" becomes "/card/u/".
			if (Uri.IsWellFormedUriString(relativeHomeSetUri, UriKind.Absolute))
			{
				relativeHomeSetUri = new Uri(relativeHomeSetUri).AbsolutePath;
			}

			// Single throws InvalidOperationException when no address book, or more than one, has
			// exactly this path. The comparison is an exact string match, so "/card/u" does not
			// match "/card/u/".
			var rootFolder = addressbooks.Single(c => c.Uri == relativeHomeSetUri);
			// Excludes only the root instance itself, so every other returned address book becomes
			// a subfolder.
			var subfolders = addressbooks.Where(c => !ReferenceEquals(c, rootFolder));

			return new AddressbookDataset(rootFolder, subfolders, principal.Id);
		}

		private void SyncContactsFolders(AddressbookDataset serverAddressbook, UserPrincipal principalEntity)
		{
			var localAddressbook = GetLocalAddressbook(serverAddressbook, this.DbContext, principalEntity.Id);
			// Copies the local root's name onto the server root, so Update receives the local name
			// for the root. If no local folder lacks a parent, localAddressbook.Root is null and
			// this line throws.
			serverAddressbook.Root.Name = localAddressbook.Root.Name;

			localAddressbook.Update(serverAddressbook, this.DbContext, principalEntity.IsCurrentPrincipal);
		}

		private static AddressbookDataset GetLocalAddressbook(AddressbookDataset serverCalendar,
			IContactsAccountDbContext context, ulong userPrincipalId)
		{
			Folder root = null;
			// Holds the server RemoteIds, so membership checks in the loop below are hash lookups.
			var remoteIdByServerCalendarDictionary = new HashSet<string>(serverCalendar.Select(f => f.RemoteId));
			var childCalendars = new List<Folder>();

			// ToList loads every folder of every principal, and each one is then sorted into the
			// root or the children.
			foreach (var folder in context.Folders.ToList())
			{
				// Any folder without a parent counts as the root; if several exist, the last one
				// enumerated wins, and if none exist, root stays null.
				if (folder.ParentFolderId == null)
				{
					root = folder;
				}
				else if (folder.UserPrincipalId == userPrincipalId || remoteIdByServerCalendarDictionary.Contains(folder.RemoteId))
				{
					childCalendars.Add(folder);
				}
			}

			// Unlike the server dataset, this dataset is built without a principal id.
			return new AddressbookDataset(root, childCalendars);
		}
	}
}
