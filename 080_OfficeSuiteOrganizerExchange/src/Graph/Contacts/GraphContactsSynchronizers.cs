using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalreRex.Dav.Domain.Enums;
using Microsoft.Graph;
using Microsoft.Kiota.Abstractions;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using GraphContact = Microsoft.Graph.Models.Contact;

namespace OfficeSuite.Organizer.Graph.Contacts;

/// <summary>
/// A Microsoft 365 account's contact folders, both ways: the server's folders kept as the account's address books under its
/// root (one gone from the server removed); an address book made, renamed or deleted in the Organizer made, renamed or
/// deleted on the server.
/// </summary>
internal class GraphContactFolderSynchronizer(GraphServiceClient client, IContactsAccountDbContext store, IContactsFolderStructure folderStructure)
    : IFolderTreeSynchronizer, INewFolderSynchronizer, IUpdatedFolderSynchronizer, IRemovedFolderSynchronizer
{
    public async Task Synchronize(CancellationToken cancellationToken)
    {
        folderStructure.EnsureLocalFolders();
        Folder root = store.Folders.FindRoot();
        List<Microsoft.Graph.Models.ContactFolder> remoteFolders = (await client.Me.ContactFolders.GetAsync(cancellationToken: cancellationToken)).Value;
        foreach (var remote in remoteFolders)
        {
            Folder folder = store.Folders.AsEnumerable().FirstOrDefault(f => f.RemoteId == remote.Id)
                ?? new Folder { ParentFolderId = root.Id, IsChecked = true, ResourceTypes = ResourceTypes.AddressBook };
            folder.Local = false;
            folder.Name = remote.DisplayName;
            folder.RemoteId = remote.Id;
            if (folder.IsNew)
                store.Folders.Insert(new[] { folder });
            else
                store.Folders.Update(new[] { folder });
        }

        var remoteIds = new HashSet<string>(remoteFolders.Select(f => f.Id));
        var gone = store.Folders.AsEnumerable().Where(f => !f.Local && !string.IsNullOrEmpty(f.RemoteId) && !remoteIds.Contains(f.RemoteId)).ToList();
        if (gone.Count > 0)
            store.Folders.Delete(gone);
    }

    async Task INewFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        var made = await client.Me.ContactFolders.PostAsync(new Microsoft.Graph.Models.ContactFolder { DisplayName = folder.Name }, cancellationToken: cancellationToken);
        folder.RemoteId = made.Id;
        folder.Local = false;
        folder.FolderFlags &= ~FolderFlags.New;
        store.Folders.Update(new[] { folder });
    }

    async Task IUpdatedFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        await client.Me.ContactFolders[folder.RemoteId].PatchAsync(new Microsoft.Graph.Models.ContactFolder { DisplayName = folder.Name }, cancellationToken: cancellationToken);
        folder.FolderFlags &= ~FolderFlags.Modified;
        store.Folders.Update(new[] { folder });
    }

    async Task IRemovedFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        if (!string.IsNullOrEmpty(folder.RemoteId))
            await client.Me.ContactFolders[folder.RemoteId].DeleteAsync(cancellationToken: cancellationToken);
        store.Folders.Delete(new[] { folder });
    }
}

/// <summary>
/// A Microsoft 365 account's contacts, both ways, for the contacts core's synchronizers: an address book's contacts from the
/// server (a new one stored, a changed one taken where the user has not changed it since, one gone from the server removed),
/// and a contact made, changed or deleted in the Organizer sent to the server: the names, organization and title, notes,
/// e-mail addresses and the mobile, business and home phones.
/// </summary>
internal class GraphContactSynchronizer(ILogger logger, GraphServiceClient client, IContactsAccountDbContext store, IContactsProvider contactsProvider,
    IServerContactsDataService serverDataService, IContactsComponentIdentifierService componentIdentifierService)
    : IFolderServerToClientSynchronizer, INewContactSynchronizer, IUpdatedContactSynchronizer, IRemovedContactSynchronizer
{
    private static readonly string[] EmailPurposes = { "EMAIL_1", "EMAIL_2", "EMAIL_3" };

    public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        if (folder is null || string.IsNullOrEmpty(folder.RemoteId))
            return;

        var remoteContacts = new List<GraphContact>();
        var page = await client.Me.ContactFolders[folder.RemoteId].Contacts.GetAsync(cancellationToken: cancellationToken);
        while (page is not null)
        {
            remoteContacts.AddRange(page.Value);
            page = page.OdataNextLink is null ? null : await client.Me.ContactFolders[folder.RemoteId].Contacts.WithUrl(page.OdataNextLink).GetAsync(cancellationToken: cancellationToken);
        }

        Dictionary<string, Contact> local = contactsProvider.GetByFolderId(folderId).Where(c => !string.IsNullOrEmpty(c.RemoteId))
            .GroupBy(c => c.RemoteId).ToDictionary(g => g.Key, g => g.First());
        foreach (GraphContact remote in remoteContacts)
        {
            if (!local.TryGetValue(remote.Id, out Contact known))
                serverDataService.Insert(ToContact(remote, folderId, componentIdentifierService.GenerateComponentIdentifier()));
            else if (known.RemoteVersionId != remote.ChangeKey)
                serverDataService.UpdateIfUnchanged(known, ToContact(remote, folderId, known.ComponentIdentifier), out _);
        }

        var remoteIds = new HashSet<string>(remoteContacts.Select(c => c.Id));
        foreach (Contact gone in local.Values.Where(c => !remoteIds.Contains(c.RemoteId)))
            serverDataService.Delete(gone);
    }

    public async Task Synchronize(Contact contact, Folder folder, CancellationToken cancellationToken)
    {
        GraphContact made = await SendAsync(() => client.Me.ContactFolders[folder.RemoteId].Contacts.PostAsync(ToGraph(contact), cancellationToken: cancellationToken));
        if (made is null)
            serverDataService.Delete(contact);
        else if (serverDataService.TrySetRemoteIdAndETag(contact.ComponentIdentifier, contact.FolderId, made.Id, made.ChangeKey))
            serverDataService.TryClearFlag(contact.ComponentIdentifier, contact.FolderId, SyncFlag.New);
    }

    async Task IUpdatedContactSynchronizer.Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        GraphContact changed = await SendAsync(() => client.Me.Contacts[contact.RemoteId].PatchAsync(ToGraph(contact), cancellationToken: cancellationToken));
        if (changed is not null && serverDataService.TrySetRemoteIdAndETag(contact.ComponentIdentifier, contact.FolderId, changed.Id, changed.ChangeKey))
            serverDataService.TryClearFlag(contact.ComponentIdentifier, contact.FolderId, SyncFlag.Updated);
    }

    async Task IRemovedContactSynchronizer.Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        if (!string.IsNullOrEmpty(contact.RemoteId))
            await SendAsync<object>(async () => { await client.Me.Contacts[contact.RemoteId].DeleteAsync(cancellationToken: cancellationToken); return null; });
        serverDataService.Delete(contact);
    }

    /// <summary>
    /// The server's answer; null when it refused the change, which is logged.
    /// </summary>
    private async Task<T> SendAsync<T>(System.Func<Task<T>> send) where T : class
    {
        try
        {
            return await send();
        }
        catch (ApiException e)
        {
            logger.LogWarn($"{nameof(GraphContactSynchronizer)}: the server refused a contact's change ({e.ResponseStatusCode}): {e.Message}");
            return null;
        }
    }

    private static Contact ToContact(GraphContact remote, ulong folderId, string componentIdentifier)
    {
        var contact = new Contact
        {
            FolderId = folderId,
            RemoteId = remote.Id,
            RemoteVersionId = remote.ChangeKey,
            ComponentIdentifier = componentIdentifier,
            Type = OfficeSuite.Contacts.VCardParser.Types.Kind.Contact,
            FirstName = remote.GivenName,
            MiddleName = remote.MiddleName,
            LastName = remote.Surname,
            DisplayName = remote.DisplayName ?? string.Empty,
            Organization = remote.CompanyName,
            Title = remote.JobTitle,
            Department = remote.Department,
            Comment = remote.PersonalNotes,
        };
        foreach (var (email, i) in (remote.EmailAddresses ?? new()).Where(e => !string.IsNullOrEmpty(e.Address)).Take(EmailPurposes.Length).Select((e, i) => (e, i)))
            contact.Emails.Add(new ContactEmail { Email = email.Address, Preference = i == 0 ? 1 : 0, Purpose = EmailPurposes[i] });
        var phones = new[] { ("CELL_1", remote.MobilePhone) }
            .Concat((remote.BusinessPhones ?? new()).Take(2).Select((p, i) => ($"WORK_{i + 1}", p)))
            .Concat((remote.HomePhones ?? new()).Take(2).Select((p, i) => ($"HOME_{i + 1}", p)));
        foreach (var (purpose, phone) in phones.Where(p => !string.IsNullOrEmpty(p.Item2)))
            contact.Telephones.Add(new ContactTelephone { Telephone = phone, Preference = contact.Telephones.Count == 0 ? 1 : 0, Purpose = purpose });
        return contact;
    }

    private static GraphContact ToGraph(Contact contact)
    {
        List<string> Phones(string kind) => contact.Telephones.Where(t => t.Purpose?.StartsWith(kind + "_") == true).Select(t => t.Telephone).ToList();
        return new GraphContact
        {
            GivenName = contact.FirstName,
            MiddleName = contact.MiddleName,
            Surname = contact.LastName,
            DisplayName = contact.DisplayName,
            CompanyName = contact.Organization,
            JobTitle = contact.Title,
            Department = contact.Department,
            PersonalNotes = contact.Comment,
            EmailAddresses = contact.Emails.Select(e => new Microsoft.Graph.Models.EmailAddress { Address = e.Email }).ToList(),
            MobilePhone = Phones("CELL").FirstOrDefault(),
            BusinessPhones = Phones("WORK"),
            HomePhones = Phones("HOME"),
        };
    }
}
