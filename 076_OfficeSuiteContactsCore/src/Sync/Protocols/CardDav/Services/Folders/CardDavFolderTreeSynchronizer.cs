/*
 * Mirrors the CardDAV server's address-book tree into the local contacts store. The server address
 * comes from account settings, and the server is asked for the current user principals. For each
 * distinct principal, a local principal row is ensured. The principal's address-book home set is
 * then resolved and the address books under it are listed. Finally a remote dataset and a local
 * dataset are built and passed to AddressbookDataset.Update for reconciliation. The remote root is
 * the address book whose URI equals the home-set path, and the local root is a folder with no
 * parent.
 */
using OfficeSuite.Framework;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders
{
    internal class CardDavFolderTreeSynchronizer : IFolderTreeSynchronizer
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly IContactsAccountDbContext dbContext;
        private readonly ILogger logger;
        private readonly IAccountSettingsService accountSettings;

        public CardDavFolderTreeSynchronizer(IHttpRequestExecutor requestExecutor, IContactsAccountDbContext dbContext, ILogger logger, IAccountSettingsService accountSettings)
        {
            this.requestExecutor = requestExecutor;
            this.dbContext = dbContext;
            this.logger = logger;
            this.accountSettings = accountSettings;
        }

        public async Task Synchronize(CancellationToken cancellationToken)
        {
            // new Uri throws if the stored address is not an absolute URI, which aborts the whole
            // tree sync.
            string serverAddress = accountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsServerAddress);
            var baseUri = new Uri(serverAddress);

            var currentPrincipals = await GetUserPrincipals(
                baseUri,
                cancellationToken);

            foreach (var principal in currentPrincipals)
            {
                // Each principal is handled in turn with its own home-set and address-book
                // requests, so a failure for one principal stops those after it.
                var principalEntity = GetPrincipalEntity(principal.CurrentUserPrincipalUri);

                var remoteCollectionDatasets = await GetAddressbooksAsync(
                    baseUri,
                    principalEntity,
                    cancellationToken);

                SyncContactsFolders(remoteCollectionDatasets, principalEntity);
            }

        }

        private UserPrincipal GetPrincipalEntity(string principalUri)
        {
            // Reuses a stored principal with the same URI, or creates one flagged as the current
            // principal.
            var principalEntity = dbContext.UserPrincipals.FindUserPrincipalByPrincipalUri(principalUri);
            if (principalEntity is null)
            {
                principalEntity = new UserPrincipal()
                {
                    Principal = principalUri,
                    IsCurrentPrincipal = true
                };
                dbContext.UserPrincipals.Insert(new[] { principalEntity });
            }

            return principalEntity;
        }

        private async Task<List<CurrentUserPrincipal>> GetUserPrincipals(
            Uri baseUri,
            CancellationToken cancellationToken)
        {
            var request = new CurrentUserPrincipalRequest(baseUri);
            var response = await requestExecutor.ExecuteAsync(request, cancellationToken);
            // Removes duplicate principal URIs, keeping the first. For example, two responses both
            // naming "/principals/u1/" give one entry.
            return response.GroupBy(u => u.CurrentUserPrincipalUri).Select(g => g.First()).ToList();
        }

        private async Task<AddressbookDataset> GetAddressbooksAsync(
            Uri baseUri,
            UserPrincipal principal,
            CancellationToken cancellationToken)
        {
            // Resolves the principal path against the server address. A relative path like
            // "/principals/u1/" is joined to the host, while an absolute URI replaces the base.
            var homeSetRequest = new AddressbookHomeSetRequest(new Uri(baseUri, principal.Principal));
            var homeSet = await requestExecutor.ExecuteAsync(homeSetRequest, cancellationToken);

            var addressbookRequest = new AddressbooksRequest(new Uri(baseUri, homeSet.HomeSetUrl));
            var addressbooks = await requestExecutor.ExecuteAsync(addressbookRequest, cancellationToken);

            var relativeHomeSetUri = homeSet.HomeSetUrl;
            if (Uri.IsWellFormedUriString(relativeHomeSetUri, UriKind.Absolute))
            {
                relativeHomeSetUri = new Uri(relativeHomeSetUri).AbsolutePath;
            }

            // Single throws unless exactly one address book has the home-set URI.
            var rootAddressbook = addressbooks.Single(c => c.Uri == relativeHomeSetUri);
            var otherAddressbooks = addressbooks.Where(c => c != rootAddressbook);
            return new AddressbookDataset(rootAddressbook, otherAddressbooks, principalId: principal.Id);
        }

        private void SyncContactsFolders(
            AddressbookDataset serverAddressbook,
            UserPrincipal principalEntity)
        {
            var localAddressbook = GetLocalAddressbook(serverAddressbook, dbContext, principalEntity.Id);
            // The root keeps its local name, so the server's root name does not replace it during
            // Update.
            serverAddressbook.Root.Name = localAddressbook.Root.Name;

            // Update reconciles the local set against the server set. It is passed whether the
            // principal is the current one.
            localAddressbook.Update(serverAddressbook, dbContext, principalEntity.IsCurrentPrincipal);
        }

        private static AddressbookDataset GetLocalAddressbook(AddressbookDataset serverCalendar, IContactsAccountDbContext context, ulong userPrincipalId)
        {
            Folder? addressbook = null;
            // Remote IDs of every folder in the server dataset, used to pull in local folders that
            // match a server folder.
            var remoteIds = new HashSet<string>(serverCalendar.Select(f => f.RemoteId));
            List<Folder> otherFolders = new List<Folder>();

            foreach (var folder in context.Folders.AsEnumerable().ToList())
            {
                // A parentless folder is taken as the root. If several exist, the last one
                // enumerated wins, and if none exists the root stays null.
                if (folder.ParentFolderId is null)
                {
                    addressbook = folder;
                }
                else if (folder.UserPrincipalId == userPrincipalId || remoteIds.Contains(folder.RemoteId))
                {
                    // Non-root folders are included if they belong to this principal or if their
                    // RemoteId appears on the server, even when owned by another principal.
                    otherFolders.Add(folder);
                }
            }

            return new AddressbookDataset(addressbook, otherFolders);
        }
    }
}
