using OfficeSuite.Contacts.Core.Adapters;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsService : IContactsService
{
    private readonly ILogger logger;
    private readonly IClientContactsDataService clientDataService;
    private readonly IContactsProvider contactsProvider;
    private readonly IContactsComponentIdentifierService componentIdentifierService;
    private readonly IContactsCommandsExecutor commandsExecutor;
    private readonly Account account;
    private readonly IContactsAccountDbContext dbContext;
    private readonly IContactsAccountSettings contactsAccountSettings;
    private readonly IAccountSettingsService accountSettingsService;

    public ContactsService(ILogger logger,
                           IClientContactsDataService clientDataService,
                           IContactsProvider contactsProvider,
                           IContactsComponentIdentifierService componentIdentifierService,
                           IContactsCommandsExecutor commandsExecutor,
                           Account account,
                           IContactsAccountDbContext dbContext,
                           IContactsAccountSettings contactsAccountSettings,
                           IAccountSettingsService accountSettingsService)
    {
        this.logger = logger;
        this.clientDataService = clientDataService;
        this.contactsProvider = contactsProvider;
        this.componentIdentifierService = componentIdentifierService;
        this.commandsExecutor = commandsExecutor;
        this.account = account;
        this.dbContext = dbContext;
        this.contactsAccountSettings = contactsAccountSettings;
        this.accountSettingsService = accountSettingsService;
    }

    /// <summary>
    /// Retrieves the minimal data of all contacts from the database context.
    /// </summary>
    /// <returns>A read-only list of all <see cref="ContactMinData"/> entities in the database.</returns>
    public IReadOnlyList<ContactMinData> GetAllContactsMinData()
    {
        return dbContext.ContactsMinData.ToList();
    }

    public ContactMinData GetContactMinDataById(ulong contactId)
    {
        return dbContext.ContactsMinData.Find(contactId);
    }

    /// <summary>
    /// Gets the specified contact.
    /// </summary>
    /// <param name="contactId">The identifier of the contact to get.</param>
    /// <returns>An object that contains all contact fields if it exists,<see langword="null"/> otherwise.</returns>
    public Contact GetContactById(ulong contactId)
    {
        return contactsProvider.GetByContactId(contactId);
    }

    /// <summary>
    /// Gets the list of contacts from the specified folder of the current data context.
    /// </summary>
    /// <param name="folderId">Identifier of the folder the contacts to be taken from.</param>
    /// <returns>The list of contacts from the selected folder.</returns>
    public IReadOnlyList<Contact> GetByFolderId(ulong folderId)
    {
        return contactsProvider.GetByFolderId(folderId);
    }

    public void CopyContacts(
        IEnumerable<Contact> contacts,
        Folder destinationFolder,
        bool generateNewUid = true)
    {
        // Copies always use AllowDuplicates, so a copy into its own folder gets a fresh identifier
        // instead of colliding. Synchronization always runs afterwards, and no progress is
        // reported.
        ImportContacts(contacts, destinationFolder.Id, ImportOptions.AllowDuplicates, null, true);
    }

    /// <summary>
    /// Each child item is copied into a new instance after the destination list is cleared, so
    /// source and destination never share child objects. Emails, addresses and phones are capped by
    /// the account settings; URLs, extensions and messengers are not.
    /// </summary>
    private void CopyRecursive(Contact source, Contact destination)
    {
        source.CopyTo(destination, true);
        destination.Emails.Clear();
        int addedEmails = 0;
        foreach (ContactEmail email in source.Emails)
        {
            ContactEmail copiedConctactEmail = new ContactEmail();
            email.CopyTo(copiedConctactEmail);
            destination.Emails.Add(copiedConctactEmail);
            addedEmails++;

            // The item is added before the limit is checked, so at least one is always copied.
            // With 5 emails and MaxEmailsCount 3, the first 3 are copied; with a limit of 0, 1 is
            // still copied.
            if (addedEmails >= contactsAccountSettings.MaxEmailsCount)
            {
                break;
            }
        }

        destination.Addresses.Clear();
        int addedAddresses = 0;
        foreach (ContactAddress address in source.Addresses)
        {
            ContactAddress copiedContactAddress = new ContactAddress();
            address.CopyTo(copiedContactAddress);
            destination.Addresses.Add(copiedContactAddress);
            addedAddresses++;
            if (addedAddresses >= contactsAccountSettings.MaxAddressesCount)
            {
                break;
            }
        }

        destination.Telephones.Clear();
        int addedPhones = 0;
        foreach (ContactTelephone phone in source.Telephones)
        {
            ContactTelephone copiedContactPhone = new ContactTelephone();
            phone.CopyTo(copiedContactPhone);
            destination.Telephones.Add(copiedContactPhone);
            addedPhones++;
            if (addedPhones >= contactsAccountSettings.MaxPhonesCount)
            {
                break;
            }
        }

        destination.Urls.Clear();
        foreach (ContactUrl contactUrl in source.Urls)
        {
            ContactUrl copiedContactUrl = new ContactUrl();
            contactUrl.CopyTo(copiedContactUrl);
            destination.Urls.Add(copiedContactUrl);
        }

        destination.CustomExtensions.Clear();
        foreach (ContactCustomExtension contactCustomExtension in source.CustomExtensions)
        {
            ContactCustomExtension copled = new ContactCustomExtension();
            contactCustomExtension.CopyTo(copled);
            destination.CustomExtensions.Add(copled);
        }

        destination.InstantMessengers.Clear();
        foreach (ContactInstantMessenger messenger in source.InstantMessengers)
        {
            ContactInstantMessenger copiedContactIm = new ContactInstantMessenger();
            messenger.CopyTo(copiedContactIm);
            destination.InstantMessengers.Add(copiedContactIm);
        }

        // The card and image are overwritten only when the source has one. Otherwise the
        // destination keeps its own.
        if (source.ContactCard is not null)
        {
            ContactCard copy = new ContactCard();
            source.ContactCard.CopyTo(copy);
            destination.ContactCard = copy;
        }

        if (source.Image is not null)
        {
            ContactImage copiedImage = new ContactImage();
            source.Image.CopyTo(copiedImage);
            destination.Image = copiedImage;
        }
    }

    /// <summary>
    /// Retrieves a list of component identifiers from the provided contacts that should be imported into the specified folder using the given import option.
    /// </summary>
    /// <param name="existingComponentIds">Existing component IDs that already exist in the database.</param>
    /// <param name="componentIds">Component IDs from the source data which we are importing.</param>
    /// <param name="destinationFolderId">The identifier of the folder contacts are being imported into.</param>
    /// <param name="importOptions">Specifies the action to be taken for contacts in the list that already exist in the database.</param>
    /// <returns>A list of component identifiers that should be imported into the specified folder.</returns>
    public IReadOnlyList<string> GetComponentIdsForImport(
        HashSet<string> existingComponentIds,
        IEnumerable<string> componentIds,
        ulong destinationFolderId,
        ImportOptions importOptions)
    {
        existingComponentIds.Where(x => !string.IsNullOrEmpty(x)).ToList();
        // Placeholder contacts that carry only the identifier let the shared selection logic
        // decide which ids would be imported, without inserting anything.
        IReadOnlyList<Contact> existingContacts = contactsProvider.GetByComponentIdsAndFolder(componentIds, destinationFolderId);
        List<Contact> contactsToImport = [];
        foreach (string componentId in componentIds)
        {
            Contact contact = new Contact()
            {
                ComponentIdentifier = componentId,
            };
            contactsToImport.Add(contact);
        }

        ComponentIdsForImportResult componentIdsForImportResult = GetComponentIdsForImportInternal(existingContacts, contactsToImport, destinationFolderId, importOptions);
        return componentIdsForImportResult.ComponentIdsToImport;
    }

    /// <summary>
    /// Decides which contacts are inserted and which replace stored ones. The decision is made on
    /// copies placed in the destination folder, so the caller's contacts are not modified.
    /// </summary>
    private ComponentIdsForImportResult GetComponentIdsForImportInternal(IReadOnlyList<Contact> originalContacts, List<Contact> contactsToImport, ulong destinationFolderId, ImportOptions importOptions)
    {
        List<Contact> modifiedContacts = [];
        Dictionary<string, string> newToOldComponentIdsMap = [];
        foreach (Contact contact in contactsToImport)
        {
            Contact copiedContact = new Contact();
            CopyRecursive(contact, copiedContact);
            copiedContact.FolderId = destinationFolderId;
            string componentId;
            if (string.IsNullOrEmpty(copiedContact.ComponentIdentifier))
            {
                componentId = componentIdentifierService.GenerateComponentIdentifier();
            }
            else
            {
                // AllowDuplicates replaces the identifier only when it clashes with a contact
                // already in the destination folder. Otherwise, and in every other mode, the
                // source identifier is kept.
                if (importOptions != ImportOptions.AllowDuplicates
                    || !originalContacts.Any(c => c.FolderId == destinationFolderId && c.ComponentIdentifier == copiedContact.ComponentIdentifier))
                {
                    componentId = copiedContact.ComponentIdentifier;
                }
                else
                {
                    componentId = componentIdentifierService.GenerateComponentIdentifier();
                }
            }

            // The map goes from the final identifier back to the source identifier, so callers get
            // back the ids they passed in even when new ones were generated. Dictionary.Add throws
            // ArgumentException if two contacts end with the same final identifier, for example a
            // componentId repeated in GetComponentIdsForImport.
            newToOldComponentIdsMap.Add(componentId, copiedContact.ComponentIdentifier);
            copiedContact.ComponentIdentifier = componentId;
            // CopyRecursive copies the card only if one exists. Without this step, a contact with
            // no card would be stored without one, so a vCard is built from the source contact
            // instead.
            if (contact.ContactCard is null)
            {
                ContactToVCardAdapter vCard = new ContactToVCardAdapter(contact, accountSettingsService);
                copiedContact.ContactCard = new ContactCard()
                {
                    Content = vCard.Content,
                };
            }

            modifiedContacts.Add(copiedContact);
        }

        List<Contact> newContacts = [];
        List<Contact> existingContacts = [];

        // AllowDuplicates inserts everything. None and DoNotImportDuplicates (the import page's
        // default) skip contacts whose identifier already exists in the folder. ReplaceDuplicates
        // turns those matches into updates. Any other option leaves both lists empty, so nothing is
        // imported.
        if (importOptions == ImportOptions.AllowDuplicates)
        {
            newContacts = modifiedContacts.ToList();
        }
        else if (importOptions is ImportOptions.None or ImportOptions.DoNotImportDuplicates)
        {
            newContacts = modifiedContacts.Where(c => !originalContacts.Any(copy => copy.ComponentIdentifier == c.ComponentIdentifier && copy.FolderId == c.FolderId)).ToList();
        }
        else if (importOptions == ImportOptions.ReplaceDuplicates)
        {
            existingContacts = modifiedContacts.Where(c => originalContacts.Any(copy => copy.ComponentIdentifier == c.ComponentIdentifier && copy.FolderId == c.FolderId)).ToList();
            newContacts = modifiedContacts.Where(c => !existingContacts.Contains(c)).ToList();
        }

        return new ComponentIdsForImportResult
        {
            OriginalContacts = originalContacts,
            NewContacts = newContacts,
            ExistingContacts = existingContacts,
            ComponentIdsToImport = newContacts.Union(existingContacts).Select(c => newToOldComponentIdsMap[c.ComponentIdentifier]).ToList(),
        };
    }

    public void ImportContacts(IEnumerable<Contact> contacts,
                               ulong destinationFolderId,
                               ImportOptions importOptions,
                               IProgressReportObserver? progressReportObserver,
                               bool runSynchronization = true)
    {
        // Contacts without an identifier are all kept. Among those with one, the grouping keeps only
        // the first contact for each identifier, so later duplicates in the input are dropped.
        List<Contact> withoutId = contacts.Where(x => string.IsNullOrEmpty(x.ComponentIdentifier)).ToList();
        List<Contact> withId = contacts.Except(withoutId).GroupBy(x => x.ComponentIdentifier).Select(g => g.First()).ToList();
        IEnumerable<Contact> contactsToImport = withoutId.Union(withId);
        List<string> componentIds = withId.Select(x => x.ComponentIdentifier).ToList();
        // Only contacts that have an identifier can match, and only stored contacts in the
        // destination folder are looked at.
        IReadOnlyList<Contact> existingContacts = contactsProvider.GetByComponentIdsAndFolder(componentIds, destinationFolderId);
        ComponentIdsForImportResult componentIdsForImportResult = GetComponentIdsForImportInternal(existingContacts, contactsToImport.ToList(), destinationFolderId, importOptions);
        IReadOnlyList<Contact> newContacts = componentIdsForImportResult.NewContacts;
        IReadOnlyList<Contact> existingCs = componentIdsForImportResult.ExistingContacts;
        // Only ReplaceDuplicates fills ExistingContacts, so in the other modes no removed flag is
        // cleared.
        List<Contact> contactsToClearRemovedFlag = existingContacts
            .Where(c => existingCs.Any(e => e.ComponentIdentifier == c.ComponentIdentifier && e.FolderId == c.FolderId)).ToList();
        clientDataService.ClearRemovedFlag(contactsToClearRemovedFlag);
        if (newContacts.Any<Contact>())
        {
            foreach (Contact newContact in newContacts)
            {
                clientDataService.Insert(newContact);
                // Progress advances by one for each inserted or updated contact. Contacts skipped
                // under None do not advance it.
                progressReportObserver?.IncreaseProgress(1);
            }
        }

        if (existingCs.Any())
        {
            foreach (Contact existingContact in existingCs)
            {
                // The imported data is copied onto the stored instance, so the update applies to
                // the record already in the database rather than adding a second one.
                Contact? contactInDb = existingContacts.FirstOrDefault(c => c.ComponentIdentifier == existingContact.ComponentIdentifier && c.FolderId == existingContact.FolderId);
                if (contactInDb is not null)
                {
                    // CopyRecursive replaces the card and image only when the source has them. The
                    // copy always carries a card from the earlier step, but a stored image
                    // survives when the imported contact has none.
                    CopyRecursive(existingContact, contactInDb);
                    clientDataService.Update(contactInDb, out _);
                    progressReportObserver?.IncreaseProgress(1);
                }
            }
        }

        if (runSynchronization)
        {
            RunSynchronization();
        }
    }

    public bool CreateContact(Contact contact)
    {
        logger.LogInfo($"{nameof(ContactsService)}.{nameof(CreateContact)} ; {nameof(Contact)}.{nameof(Contact.Id)}: {contact.Id}");
        GetFolderById(contact.FolderId);
        // Any identifier the caller set is replaced by a new one, and any remote id is dropped,
        // before the insert.
        contact.ComponentIdentifier = componentIdentifierService.GenerateComponentIdentifier();
        contact.RemoteId = null;
        bool result = clientDataService.Insert(contact);
        // Synchronization runs only when the insert succeeded.
        if (result)
        {
            RunSynchronization();
        }

        logger.LogInfo($"{nameof(ContactsService)}.{nameof(CreateContact)} Finished ; {nameof(Contact)}.{nameof(Contact.Id)}: {contact.Id}");

        return result;
    }

    /// <summary>
    /// Updates the contact and synchronizes the changes to its counterparty system (server).
    /// </summary>
    /// <param name="contact">contact to be updated.</param>
    public bool UpdateContact(Contact contact)
    {
        bool result = clientDataService.Update(contact, out Contact original);
        if (result)
        {
            RunSynchronization();
        }

        return result;
    }

    public bool DeleteContact(ulong contactId)
    {
        Contact contact = GetContactById(contactId);
        return contact is not null && DeleteContact(contact);
    }

    public bool DeleteContact(Contact contact)
    {
        logger.LogInfo($"{nameof(ContactsService)}.{nameof(DeleteContact)} ; {nameof(Contact)}.{nameof(Contact.Id)}: {contact.Id}");
        bool result = clientDataService.Delete(contact);
        if (result)
        {
            RunSynchronization();
        }

        logger.LogInfo($"{nameof(ContactsService)}.{nameof(DeleteContact)} Finished ; {nameof(Contact)}.{nameof(Contact.Id)}: {contact.Id}");

        return result;
    }

    public void DeleteContactsByFolder(ulong folderId)
    {
        clientDataService.DeleteByFolder((int)folderId);
    }

    public void DeleteContacts(IReadOnlyList<ulong> contactIds)
    {
        // A null or empty list returns without deleting anything or starting a synchronization.
        if (contactIds is null || !contactIds.Any())
        {
            return;
        }

        clientDataService.Delete(contactIds);
        RunSynchronization();
    }

    public bool ContactExists(ulong contactId)
    {
        return contactsProvider.ContactExists(contactId);
    }

    /// <summary>
    /// Gets the specified collection of contacts.
    /// </summary>
    /// <param name="ids">Identifiers of contacts to be taken.</param>
    /// <returns>The list of contacts got by its identifiers from the current data context.</returns>
    public IReadOnlyList<Contact> GetContacts(IReadOnlyList<ulong> ids)
    {
        return contactsProvider.GetContacts(ids);
    }

    /// <summary>
    /// Gets the list of all contacts sorted by the specified properties and with the specified where clause added to the queries.
    /// </summary>
    /// <param name="sortProperties">SortProperty array that defines the object properties by which the contacts wil lbe sorted.</param>
    /// <param name="where">Where clause to be added to contacts quearies.</param>
    /// <returns>List of contacts sorted by the specified properties and having the specified where clause.</returns>
    public List<IComparable[]> GetContacts(SortProperty[] sortProperties, string where)
    {
        return dbContext.ContactsMinData.GetContacts(sortProperties, where);
    }

    public Dictionary<ListItemId, ContactMinData> GetContactsData(IEnumerable<ulong> uniqueItemIds)
    {
        Dictionary<ListItemId, ContactMinData> minDataList
            = dbContext.ContactsMinData.GetContactMinData(uniqueItemIds);

        return minDataList;
    }

    private Folder GetFolderById(ulong folderId)
    {
        return dbContext.Folders.Find(folderId);
    }

    private void RunSynchronization()
    {
        // The sync task is handed to Forget with the logger rather than awaited, so callers return
        // before client-to-server synchronization finishes.
        commandsExecutor.SyncClientToServerAsync(ExecutionPriority.Immediate, CancellationToken.None).Forget(logger);
    }

    public HashSet<string> GetComponentIds(ulong folderId)
    {
        // The set collapses duplicate identifiers within the folder.
        return new HashSet<string>(contactsProvider.GetByFolderId(folderId).Select(c => c.ComponentIdentifier));
    }

    /// <summary>
    /// Holds the outcome of the import selection: the stored matches, the contacts to insert, the
    /// contacts that replace stored ones, and the source identifiers of both.
    /// </summary>
    private record ComponentIdsForImportResult
    {
        public IReadOnlyList<Contact> OriginalContacts { get; init; } = new List<Contact>();
        public IReadOnlyList<Contact> NewContacts { get; init; } = new List<Contact>();
        public IReadOnlyList<Contact> ExistingContacts { get; init; } = new List<Contact>();
        public IReadOnlyList<string> ComponentIdsToImport { get; init; } = new List<string>();
    }
}
