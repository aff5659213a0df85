/*
 * Stores contacts in a table and keeps eight kinds of child records in step with them: emails,
 * addresses, telephones, URLs, custom extensions, instant messengers, one card and one image. Each
 * kind is written and read through its own repository, which is passed into the constructor.
 * Writes go through Insert or Update. Each opens a transaction, lets the base class write the
 * contact rows, then sends each contact's child changes to those repositories before committing.
 * Reads build each contact from a row with CreateItem, then OnItemsMaterialized runs one lookup
 * per child table to attach its children. The sync-flag, component-id and remote-version lookups
 * are prepared once in the constructor and fetched later by their method's name.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OfficeSuite.Contacts.Storage.Repositories;

/// <summary>
/// The argument matches the TableName property, which is also nameof(Contact).
/// </summary>
[AutoGenerateRepository("Contact")]
public class ContactRepository : DataRepository<Contact, ContactColumn>, IContactRepository
{
    /// <summary>
    /// Child repositories, one per child table; the repository is their only owner of record and
    /// sends every child read and write through them.
    /// </summary>
    private readonly ContactAddressRepository contactAddresses;
    private readonly ContactEmailRepository contactEmails;
    private readonly ContactTelephoneRepository contactTelephones;
    private readonly ContactUrlRepository contactUrls;
    private readonly ContactCustomExtensionRepository contactCustomExtensions;
    private readonly ContactInstantMessengerRepository contactInstantMessengers;
    private readonly ContactCardRepository contactCards;
    private readonly ContactImageRepository contactImages;

    /// <summary>
    /// The base class receives OneParentFolder as its repository option. The child repositories are
    /// stored before CreatePrepareCommands runs, so every field is set before any query can be
    /// issued.
    /// </summary>
    internal ContactRepository(DataContext dataContext,
        ContactAddressRepository contactAddresses,
        ContactEmailRepository contactEmails,
        ContactTelephoneRepository contactTelephones,
        ContactUrlRepository contactUrls,
        ContactCustomExtensionRepository contactCustomExtensions,
        ContactInstantMessengerRepository contactInstantMessengers,
        ContactCardRepository contactCards,
        ContactImageRepository contactImages) : base(dataContext, DataRepositoryOptions.OneParentFolder)
    {
        this.contactAddresses = contactAddresses;
        this.contactEmails = contactEmails;
        this.contactTelephones = contactTelephones;
        this.contactUrls = contactUrls;
        this.contactCustomExtensions = contactCustomExtensions;
        this.contactInstantMessengers = contactInstantMessengers;
        this.contactCards = contactCards;
        this.contactImages = contactImages;

        // The prepared commands have to be registered here, because each Find method looks its
        // command up by name and has no other way to build it.
        CreatePrepareCommands();
    }

    /// <summary>
    /// Registers each reusable query under the name of the public method that runs it.
    /// SqlParameter.Next is a positional placeholder, so the value arrays passed at call time must
    /// follow the order of the Where clauses below.
    /// </summary>
    private void CreatePrepareCommands()
    {
        // Matches rows where SyncFlag shares at least one bit with the parameter. For example, a
        // flag of 6 (binary 110) matches a stored 4, since 4 & 6 = 4, but not a stored 1, since 1
        // & 6 = 0. A flag of 0 matches no row at all.
        Query<ContactColumn> commandContactsBySyncFlag = new QueryBuilder<ContactColumn>()
            .Select(SelectPreparedCommandFields)
            .WhereBitwise(ContactColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.NotEqualTo, 0)
            .Build();
        AddPreparedCommand(nameof(FindContactsBySyncFlag), commandContactsBySyncFlag);

        // Two placeholders in this order: component identifier, then folder id.
        // FindContactsByComponentIdAndFolder passes its values in the same order.
        Query<ContactColumn> commandFindContactsByComponentIdAndFolder = new QueryBuilder<ContactColumn>()
            .Select(SelectPreparedCommandFields)
            .Where(ContactColumn.ComponentIdentifier, MatchOperator.EqualTo, SqlParameter.Next)
            .And()
            .Where(ContactColumn.FolderId, MatchOperator.EqualTo, SqlParameter.Next)
            .Build();
        AddPreparedCommand(nameof(FindContactsByComponentIdAndFolder), commandFindContactsByComponentIdAndFolder);

        // Folder id comes first, then the flag. A row qualifies only if none of the flag's bits
        // are set. For example, with flag 2, a stored 5 passes (5 & 2 = 0) but a stored 6 does
        // not.
        Query<ContactColumn> commandFindContactsByFolderIdAndNotSyncFlag = new QueryBuilder<ContactColumn>()
            .Select(SelectPreparedCommandFields)
            .Where(ContactColumn.FolderId, MatchOperator.EqualTo, SqlParameter.Next)
            .And()
            .WhereBitwise(ContactColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.EqualTo, 0)
            .Build();
        AddPreparedCommand(nameof(FindContactsByFolderIdAndNotSyncFlag), commandFindContactsByFolderIdAndNotSyncFlag);

        // This is the complement of the SyncFlag query. A flag of 0 makes x & 0 = 0 true for every
        // row, so every contact is returned.
        Query<ContactColumn> commandFindContactsByNotSyncFlag = new QueryBuilder<ContactColumn>()
            .Select(SelectPreparedCommandFields)
            .WhereBitwise(ContactColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.EqualTo, 0)
            .Build();
        AddPreparedCommand(nameof(FindContactsByNotSyncFlag), commandFindContactsByNotSyncFlag);

        // Only the folder id is a parameter; the mask is the literal 1. Rows whose SyncFlag has
        // its lowest bit set are left out: a stored 3 is excluded (3 & 1 = 1), while a stored 2 is
        // kept.
        Query<ContactColumn> commandGetRemoteIdVersionIdMapByFolderId = new QueryBuilder<ContactColumn>()
            .Select(ContactColumn.RemoteId, ContactColumn.RemoteVersionId)
            .Where(ContactColumn.FolderId, MatchOperator.EqualTo, SqlParameter.Next)
            .And()
            .WhereBitwise(ContactColumn.SyncFlag, BitwiseOperator.And, 1, MatchOperator.EqualTo, 0)
            .Build();
        AddPreparedCommand(nameof(GetRemoteIdVersionIdMapByFolderId), commandGetRemoteIdVersionIdMapByFolderId);
    }

    /// <summary>
    /// Builds a map from remote id to remote version id for one folder, reading the two columns by
    /// position 0 and 1 as the prepared select lists them.
    /// </summary>
    public IReadOnlyDictionary<string, string> GetRemoteIdVersionIdMapByFolderId(ulong folderId)
    {
        return Read(executionContext =>
        {
            Dictionary<string, string> results = [];

            // The prepared command is fetched from the base class and is not disposed here, unlike
            // the commands made by CreateCommand elsewhere in this class.
            DataCommand cmd = GetPreparedCommand(executionContext, nameof(GetRemoteIdVersionIdMapByFolderId));
            cmd.SetParameter(0, folderId);

            using (IDataReader reader = executionContext.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    string remoteId = reader.GetString(0);
                    string remoteVersion = reader.GetString(1);
                    // The indexer overwrites rather than throwing, so if two rows share a remote
                    // id, the later row's version wins.
                    results[remoteId] = remoteVersion;
                }
            }

            return results;
        });
    }

    public IReadOnlyList<Contact> FindContactsByNotSyncFlag(SyncFlag flag)
    {
        // The flag is cast to int and bound as the single positional parameter of the mask query.
        return Read(ce => ExecuteReadPreparedCommand(nameof(FindContactsByNotSyncFlag), ce, [(int)flag]));
    }

    public IReadOnlyList<Contact> FindContactsByFolderIdAndNotSyncFlag(ulong folderId, SyncFlag flag)
    {
        // Values are passed as folderId, then flag, to match the placeholder order registered in
        // CreatePrepareCommands.
        return Read(ce => ExecuteReadPreparedCommand(nameof(FindContactsByFolderIdAndNotSyncFlag), ce, [folderId, (int)flag]));
    }

    public IReadOnlyList<Contact> FindContactsBySyncFlag(SyncFlag flag)
    {
        return Read(ce => ExecuteReadPreparedCommand(nameof(FindContactsBySyncFlag), ce, [(int)flag]));
    }

    public IReadOnlyList<Contact> FindContactsByComponentIdAndFolder(string componentId, ulong folderId)
    {
        // Passed as componentId, then folderId, the order the prepared Where clauses expect.
        return Read(ce => ExecuteReadPreparedCommand(nameof(FindContactsByComponentIdAndFolder), ce, [componentId, folderId]));
    }

    /// <summary>
    /// Builds a fresh query on each call rather than a prepared one, because the IN list changes
    /// length with the input. The folder id is given as a value, not a positional placeholder.
    /// </summary>
    public IReadOnlyList<Contact> FindContactsByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId)
    {
        return Read(executionContext =>
        {
            List<Contact> results = [];

            Query<ContactColumn> query = new QueryBuilder<ContactColumn>()
                .Select(AllFields)
                .Where(ContactColumn.FolderId, MatchOperator.EqualTo, folderId)
                .And()
                .WhereIn<object>(ContactColumn.ComponentIdentifier, componentIds.Select(x => (object)x).ToList())
                .Build();

            // MaterializeItems fills the results list from the reader; both the command and the
            // reader are disposed once it returns.
            using (DataCommand cmd = CreateCommand(executionContext, query))
            {
                using (IDataReader dataReader = executionContext.ExecuteReader(cmd))
                {
                    MaterializeItems(dataReader, executionContext, results);
                }
            }

            return results;
        });
    }
    /// <summary>
    /// Takes the object the base class prepares for the cache and strips it down to the scalar
    /// columns. The six child collections become null, and the card and image references are
    /// replaced with empty table references, so the cached object carries no child data.
    /// </summary>
    protected override object PrepareItemForCache(Contact item)
    {
        Contact cachedItem = (Contact)base.PrepareItemForCache(item);
        cachedItem.Emails = null;
        cachedItem.Addresses = null;
        cachedItem.Telephones = null;
        cachedItem.Urls = null;
        cachedItem.CustomExtensions = null;
        cachedItem.InstantMessengers = null;
        cachedItem.cardTableRef = new TableReference<ContactCard>(null);
        cachedItem.imageTableRef = new TableReference<ContactImage>(null);
        return cachedItem;
    }

    /// <summary>
    /// Stamps the owning contact's id on every child that has not yet been stored (Id 0), then
    /// snapshots the collection's pending changes. The snapshot is taken before ClearRemovedItems,
    /// so the removed children are already recorded in the returned state when the collection
    /// forgets them. The collection must be an IDataCollection, or the cast fails.
    /// </summary>
    private CollectionState<TEntity> CreateCollectionState<TEntity>(ulong contactId, ICollection<TEntity> items) where TEntity : DataItem, IHasContactId
    {
        var collection = (IDataCollection<TEntity>)items;
        foreach (TEntity item in collection.Where(x => x.Id == 0))
        {
            item.ContactId = contactId;
        }
        CollectionState<TEntity> state = collection.GetCollectionState();
        collection.ClearRemovedItems();
        return state;
    }

    /// <summary>
    /// Gathers child changes for every contact in the batch, so each child repository gets a single
    /// ApplyCollectionState or Delete/InsertOrUpdate call, not one per contact.
    /// </summary>
    private void UpdateEntityChildItems(IReadOnlyList<Contact> items)
    {
        List<ContactCard> cardInserts = [];
        List<ContactCard> cardDeletes = [];
        List<ContactImage> imageInserts = [];
        List<ContactImage> imageDeletes = [];
        CollectionState<ContactEmail> emailState = new();
        CollectionState<ContactAddress> addressState = new();
        CollectionState<ContactTelephone> telephoneState = new();
        CollectionState<ContactUrl> urlState = new();
        CollectionState<ContactCustomExtension> extensionState = new();
        CollectionState<ContactInstantMessenger> messengerState = new();

        for (int i = 0; i < items.Count; i++)
        {
            // Each per-contact state is merged into a batch-wide state of the same type. A batch
            // of 3 contacts therefore leads to one emailState that holds all three contacts' email
            // changes.
            CollectionState<ContactEmail> currentEmailState = CreateCollectionState(items[i].Id, items[i].Emails);
            emailState.Merge(currentEmailState);
            CollectionState<ContactAddress> currentAddressState = CreateCollectionState(items[i].Id, items[i].Addresses);
            addressState.Merge(currentAddressState);
            CollectionState<ContactTelephone> currentTelephoneState = CreateCollectionState(items[i].Id, items[i].Telephones);
            telephoneState.Merge(currentTelephoneState);
            CollectionState<ContactUrl> currentUrlState = CreateCollectionState(items[i].Id, items[i].Urls);
            urlState.Merge(currentUrlState);
            CollectionState<ContactCustomExtension> currentCustomExtensionState = CreateCollectionState(items[i].Id, items[i].CustomExtensions);
            extensionState.Merge(currentCustomExtensionState);
            CollectionState<ContactInstantMessenger> currentInstantMessengerState = CreateCollectionState(items[i].Id, items[i].InstantMessengers);
            messengerState.Merge(currentInstantMessengerState);

            // Card and image are singletons rather than collections, so their contact id is set
            // directly and they are gathered separately.
            if (items[i].ContactCard != null) { items[i].ContactCard!.ContactId = items[i].Id; };
            if (items[i].Image != null) { items[i].Image!.ContactId = items[i].Id; };

            // DeletedItem holds a card that was taken off the contact; it is queued for deletion
            // regardless of whether a new card has been set.
            if (items[i].cardTableRef.DeletedItem != null)
            {
                cardDeletes.Add(items[i].cardTableRef.DeletedItem!);
            }
            // A present card is always queued for InsertOrUpdate, whether or not it changed.
            if (items[i].ContactCard != null) { cardInserts.Add(items[i].ContactCard!); }

            if (items[i].imageTableRef.DeletedItem != null)
            {
                imageDeletes.Add(items[i].imageTableRef.DeletedItem!);
            }
            if (items[i].Image != null) { imageInserts.Add(items[i].Image!); }
        }

        contactEmails.ApplyCollectionState(emailState);
        contactAddresses.ApplyCollectionState(addressState);
        contactTelephones.ApplyCollectionState(telephoneState);
        contactUrls.ApplyCollectionState(urlState);
        contactCustomExtensions.ApplyCollectionState(extensionState);
        contactInstantMessengers.ApplyCollectionState(messengerState);

        // Deletions run before the inserts and updates, so a replaced card or image is removed
        // before its successor is written.
        contactCards.Delete(cardDeletes);
        contactImages.Delete(imageDeletes);
        contactCards.InsertOrUpdate(cardInserts);
        contactImages.InsertOrUpdate(imageInserts);
    }

    /// <summary>
    /// Contact rows are written first, so each contact has its Id before UpdateEntityChildItems
    /// stamps that Id on new children. If either step throws, Commit is never reached and the using
    /// block disposes the transaction without committing.
    /// </summary>
    public override void Insert(IReadOnlyList<Contact> items)
    {
        using Transaction trans = BeginTransaction();

        base.Insert(items);
        UpdateEntityChildItems(items);

        trans.Commit();
    }

    /// <summary>
    /// Same order and transaction scope as Insert: first the contact rows, then the child tables,
    /// and Commit only after both succeed.
    /// </summary>
    public override void Update(IReadOnlyList<Contact> items)
    {
        using Transaction trans = BeginTransaction();

        base.Update(items);
        UpdateEntityChildItems(items);

        trans.Commit();
    }

    private void SetCollectionItemsContactId<TEntity>(ulong contactId, ICollection<TEntity> collection) where TEntity : DataItem, IHasContactId
    {
        foreach (TEntity item in collection.Where(x => x.Id == 0))
        {
            item.ContactId = contactId;
        }
    }

    /// <summary>
    /// Inserts the children of newly added contacts. Every child in the six collections must be
    /// new, with both Id and ContactId at 0; otherwise an InvalidOperationException is thrown.
    /// Because this runs inside a transaction, an exception part way through leaves earlier child
    /// inserts uncommitted. Each collection is skipped when null and inserted as one batch.
    /// </summary>
    protected override void OnAddedItemsInTransaction(IReadOnlyList<Contact> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            Contact contact = items[i];
            if (contact.Emails is not null)
            {
                List<ContactEmail> tempList = [];
                foreach (var e in contact.Emails)
                {
                    // A child that already has an Id, or that already belongs to a contact, is
                    // refused.
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    // The contact's Id is only usable here because the contact row has already
                    // been inserted.
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }

                contactEmails.Insert(tempList);
            }

            if (contact.Addresses is not null)
            {
                List<ContactAddress> tempList = [];
                foreach (var e in contact.Addresses)
                {
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }
                contactAddresses.Insert(tempList);
            }

            if (contact.Telephones is not null)
            {
                List<ContactTelephone> tempList = [];
                foreach (var e in contact.Telephones)
                {
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }
                contactTelephones.Insert(tempList);
            }

            if (contact.Urls is not null)
            {
                List<ContactUrl> tempList = [];
                foreach (var e in contact.Urls)
                {
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }
                contactUrls.Insert(tempList);
            }

            if (contact.CustomExtensions is not null)
            {
                List<ContactCustomExtension> tempList = [];
                foreach (var e in contact.CustomExtensions)
                {
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }
                contactCustomExtensions.Insert(tempList);
            }

            if (contact.InstantMessengers is not null)
            {
                List<ContactInstantMessenger> tempList = [];
                foreach (var e in contact.InstantMessengers)
                {
                    if (e.Id != 0 || e.ContactId != 0)
                    {
                        throw new InvalidOperationException("Cannot insert item with Id != 0");
                    }
                    e.ContactId = contact.Id;
                    tempList.Add(e);
                }
                contactInstantMessengers.Insert(tempList);
            }

            // Card and image are inserted one at a time with no Id check; only their contact id is
            // overwritten.
            if (contact.ContactCard is not null)
            {
                ContactCard card = contact.ContactCard;
                card.ContactId = contact.Id;
                contactCards.Insert([card]);
            }

            if (contact.Image is not null)
            {
                ContactImage image = contact.Image;
                image.ContactId = contact.Id;
                contactImages.Insert([image]);
            }
        }
    }

    /// <summary>
    /// Loads all children of one contact: six collection lookups plus one for the card and one for
    /// the image, eight queries per contact. Materializing 10 contacts therefore runs 80 child
    /// queries.
    /// </summary>
    private void MaterializeItem(Contact contact)
    {
        contact.Emails = MaterializeCollectionItems(contact, ContactEmailColumn.ContactId, contactEmails);
        contact.Addresses = MaterializeCollectionItems(contact, ContactAddressColumn.ContactId, contactAddresses);
        contact.Telephones = MaterializeCollectionItems(contact, ContactTelephoneColumn.ContactId, contactTelephones);
        contact.Urls = MaterializeCollectionItems(contact, ContactUrlColumn.ContactId, contactUrls);
        contact.CustomExtensions = MaterializeCollectionItems(contact, ContactCustomExtensionColumn.ContactId, contactCustomExtensions);
        contact.InstantMessengers = MaterializeCollectionItems(contact, ContactInstantMessengerColumn.ContactId, contactInstantMessengers);

        // Only the first matching card is used, and the property is null when there is none; the
        // image follows the same rule.
        contact.ContactCard = contactCards.Find(ContactCardColumn.ContactId, contact.Id).FirstOrDefault();
        contact.Image = contactImages.Find(ContactImageColumn.ContactId, contact.Id).FirstOrDefault();
    }

    /// <summary>
    /// Runs after the base class has built the contacts from their rows, and loads each contact's
    /// children in list order.
    /// </summary>
    protected override void OnItemsMaterialized(IReadOnlyList<Contact> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            Contact item = items[i];
            MaterializeItem(item);
        }
    }

    /// <summary>
    /// Copies the repository's Find results, filtered on the child's ContactId column, into a new
    /// collection. An empty result still gives an empty, non-null collection, unlike the nulls left
    /// in cached copies.
    /// </summary>
    private DataItemCollection<TEntity> MaterializeCollectionItems<TEntity, TColumn>(
        Contact contact, TColumn column, DataRepository<TEntity, TColumn> repository)
        where TEntity : DataItem where TColumn : Enum
    {
        IReadOnlyList<TEntity> items = repository.Find(column, contact.Id);
        DataItemCollection<TEntity> collection = [];
        for (int i = 0; i < items.Count; i++)
        {
            collection.Add(items[i]);
        }

        return collection;
    }

    public void DeleteContactCard(ContactCard contactCard)
    {
        contactCards.Delete(contactCard);
    }

    public void DeleteContactImage(ContactImage contactImage)
    {
        contactImages.Delete(contactImage);
    }

    /// <summary>
    /// Returns a list because the base Find does not treat RemoteId as unique.
    /// </summary>
    public IReadOnlyList<Contact> GetByRemoteId(string remoteId)
    {
        return Find(ContactColumn.RemoteId, remoteId);
    }

    /// <summary>
    /// Returns lightweight EmailContact records (id, display name, folder, sync flag) for contacts
    /// that have a stored email equal to the given address. DISTINCT folds a contact that has the
    /// same address twice into one row.
    /// </summary>
    public IReadOnlyList<EmailContact> GetByEmail(string email)
    {
        return Read(commandExecutor =>
        {
            List<EmailContact> results = [];

            using (DataCommand dataCommand = CreateCommand(commandExecutor, $@"SELECT DISTINCT 
                    c.{ContactColumn.Id},
                    c.{ContactColumn.DisplayName},
                    c.{ContactColumn.FolderId},
                    c.{ContactColumn.SyncFlag} 
                    
                    FROM {TableName} c 
                    INNER JOIN {nameof(ContactEmail)} ce ON c.{ContactColumn.Id} = ce.{nameof(ContactEmail.ContactId)} 
                    WHERE ce.{nameof(ContactEmail.Email)} = '{email?.AsEscapedSqlString()}' COLLATE NOCASE"))
            {
                using (IDataReader dataReader = commandExecutor.ExecuteReader(dataCommand))
                {
                    while (dataReader.Read())
                    {
                        // Ordinals follow the SELECT list. DisplayName uses 'as string', so a
                        // database null becomes null instead of throwing.
                        EmailContact contact = new EmailContact
                        {
                            Id = (ulong)dataReader.GetInt64(0),
                            DisplayName = dataReader[1] as string,
                            FolderId = (ulong)dataReader.GetInt64(2),
                            SyncFlag = (SyncFlag)dataReader.GetInt64(3)
                        };
                        results.Add(contact);
                    }
                }
            }

            return results;
        });
    }

    /// <summary>
    /// Built on first use and reused afterward.
    /// </summary>
    private Dictionary<ContactColumn, int>? columnToIndexMap;
    /// <summary>
    /// Maps each column to its position in a full row, 0 through 27. The positions must match the
    /// ordinals CreateItem reads and the columns CreateMap names. Id sits at position 0, which
    /// CreateItem skips because it receives the id separately.
    /// </summary>
    protected override Dictionary<ContactColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap is null)
            {
                columnToIndexMap = new Dictionary<ContactColumn, int>()
                {
                    [ContactColumn.Id] = 0,
                    [ContactColumn.FolderId] = 1,
                    [ContactColumn.RemoteId] = 2,
                    [ContactColumn.ComponentIdentifier] = 3,
                    [ContactColumn.RemoteVersionId] = 4,
                    [ContactColumn.SyncFlag] = 5,
                    [ContactColumn.LocalVersion] = 6,
                    [ContactColumn.Type] = 7,
                    [ContactColumn.Class] = 8,
                    [ContactColumn.Prefix] = 9,
                    [ContactColumn.FirstName] = 10,
                    [ContactColumn.MiddleName] = 11,
                    [ContactColumn.LastName] = 12,
                    [ContactColumn.Suffix] = 13,
                    [ContactColumn.DisplayName] = 14,
                    [ContactColumn.NickName] = 15,
                    [ContactColumn.Birthday] = 16,
                    [ContactColumn.Gender] = 17,
                    [ContactColumn.FileAs] = 18,
                    [ContactColumn.Comment] = 19,
                    [ContactColumn.Description] = 20,
                    [ContactColumn.Organization] = 21,
                    [ContactColumn.Title] = 22,
                    [ContactColumn.Anniversary] = 23,
                    [ContactColumn.Department] = 24,
                    [ContactColumn.TimeZone] = 25,
                    [ContactColumn.FbUrl] = 26,
                    [ContactColumn.Categories] = 27,
                };
            }
            return columnToIndexMap;
        }
    }

    /// <summary>
    /// Columns are identified by their underlying enum value. This and GetColumnByValue convert
    /// between the two forms in both directions.
    /// </summary>
    protected override ulong GetColumnValue(ContactColumn column) => (ulong)column;

    protected override ContactColumn GetColumnByValue(ulong column) => (ContactColumn)column;

    protected override string TableName => nameof(Contact);

    /// <summary>
    /// Reads ordinals 1 through 27 in the order the Contact constructor expects. Text and date
    /// columns are checked with IsDBNull, but Kind, ClassificationType and Gender are read with
    /// GetInt32 and no null check, so those columns must hold a value in every row.
    /// </summary>
    protected override Contact CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        return new Contact((ulong)dataReader.GetInt64(1),
                            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
                            dataReader.IsDBNull(3) ? null : dataReader.GetString(3),
                            dataReader.IsDBNull(4) ? null : dataReader.GetString(4),
                            (SyncFlag)dataReader.GetInt32(5),
                            (ulong)dataReader.GetInt64(6),
                            (VCardParser.Types.Kind)dataReader.GetInt32(7),
                            (VCardParser.Types.ClassificationType)dataReader.GetInt32(8),
                            dataReader.IsDBNull(9) ? null : dataReader.GetString(9),
                            dataReader.IsDBNull(10) ? null : dataReader.GetString(10),
                            dataReader.IsDBNull(11) ? null : dataReader.GetString(11),
                            dataReader.IsDBNull(12) ? null : dataReader.GetString(12),
                            dataReader.IsDBNull(13) ? null : dataReader.GetString(13),
                            dataReader.IsDBNull(14) ? null : dataReader.GetString(14),
                            dataReader.IsDBNull(15) ? null : dataReader.GetString(15),
                            dataReader.IsDBNull(16) ? null : dataReader.GetDateTime(16),
                            (VCardParser.Types.Gender)dataReader.GetInt32(17),
                            dataReader.IsDBNull(18) ? null : dataReader.GetString(18),
                            dataReader.IsDBNull(19) ? null : dataReader.GetString(19),
                            dataReader.IsDBNull(20) ? null : dataReader.GetString(20),
                            dataReader.IsDBNull(21) ? null : dataReader.GetString(21),
                            dataReader.IsDBNull(22) ? null : dataReader.GetString(22),
                            dataReader.IsDBNull(23) ? null : dataReader.GetDateTime(23),
                            dataReader.IsDBNull(24) ? null : dataReader.GetString(24),
                            dataReader.IsDBNull(25) ? null : dataReader.GetString(25),
                            dataReader.IsDBNull(26) ? null : dataReader.GetString(26),
                            dataReader.IsDBNull(27) ? null : dataReader.GetString(27))
        {
            Id = id
        };
    }

    /// <summary>
    /// Column names are the enum member names themselves, in the same order as ColumnToIndexMap.
    /// </summary>
    protected override Dictionary<ContactColumn, string> CreateMap() => new Dictionary<ContactColumn, string>
    {
        [ContactColumn.Id] = nameof(ContactColumn.Id),
        [ContactColumn.FolderId] = nameof(ContactColumn.FolderId),
        [ContactColumn.RemoteId] = nameof(ContactColumn.RemoteId),
        [ContactColumn.ComponentIdentifier] = nameof(ContactColumn.ComponentIdentifier),
        [ContactColumn.RemoteVersionId] = nameof(ContactColumn.RemoteVersionId),
        [ContactColumn.SyncFlag] = nameof(ContactColumn.SyncFlag),
        [ContactColumn.LocalVersion] = nameof(ContactColumn.LocalVersion),
        [ContactColumn.Type] = nameof(ContactColumn.Type),
        [ContactColumn.Class] = nameof(ContactColumn.Class),
        [ContactColumn.Prefix] = nameof(ContactColumn.Prefix),
        [ContactColumn.FirstName] = nameof(ContactColumn.FirstName),
        [ContactColumn.MiddleName] = nameof(ContactColumn.MiddleName),
        [ContactColumn.LastName] = nameof(ContactColumn.LastName),
        [ContactColumn.Suffix] = nameof(ContactColumn.Suffix),
        [ContactColumn.DisplayName] = nameof(ContactColumn.DisplayName),
        [ContactColumn.NickName] = nameof(ContactColumn.NickName),
        [ContactColumn.Birthday] = nameof(ContactColumn.Birthday),
        [ContactColumn.Gender] = nameof(ContactColumn.Gender),
        [ContactColumn.FileAs] = nameof(ContactColumn.FileAs),
        [ContactColumn.Comment] = nameof(ContactColumn.Comment),
        [ContactColumn.Description] = nameof(ContactColumn.Description),
        [ContactColumn.Organization] = nameof(ContactColumn.Organization),
        [ContactColumn.Title] = nameof(ContactColumn.Title),
        [ContactColumn.Anniversary] = nameof(ContactColumn.Anniversary),
        [ContactColumn.Department] = nameof(ContactColumn.Department),
        [ContactColumn.TimeZone] = nameof(ContactColumn.TimeZone),
        [ContactColumn.FbUrl] = nameof(ContactColumn.FbUrl),
        [ContactColumn.Categories] = nameof(ContactColumn.Categories)
    };

    /// <summary>
    /// Supplies the value to write for a column, replacing null reference and nullable values with
    /// DBNull.Value. Id has no case, so a request for Id falls to the default arm and throws
    /// NotImplementedException.
    /// </summary>
    protected override object? GetValue(Contact item, ContactColumn field)
    {
        object? value = field switch
        {
            ContactColumn.FolderId => item.FolderId,
            ContactColumn.RemoteId => item.RemoteId ?? (object)DBNull.Value,
            ContactColumn.ComponentIdentifier => item.ComponentIdentifier ?? (object)DBNull.Value,
            ContactColumn.RemoteVersionId => item.RemoteVersionId ?? (object)DBNull.Value,
            ContactColumn.SyncFlag => item.SyncFlag,
            ContactColumn.LocalVersion => item.LocalVersion,
            ContactColumn.Type => item.Type,
            ContactColumn.Class => item.Class,
            ContactColumn.Prefix => item.Prefix ?? (object)DBNull.Value,
            ContactColumn.FirstName => item.FirstName ?? (object)DBNull.Value,
            ContactColumn.MiddleName => item.MiddleName ?? (object)DBNull.Value,
            ContactColumn.LastName => item.LastName ?? (object)DBNull.Value,
            ContactColumn.Suffix => item.Suffix ?? (object)DBNull.Value,
            ContactColumn.DisplayName => item.DisplayName ?? (object)DBNull.Value,
            ContactColumn.NickName => item.NickName ?? (object)DBNull.Value,
            ContactColumn.Birthday => item.Birthday ?? (object)DBNull.Value,
            ContactColumn.Gender => item.Gender,
            ContactColumn.FileAs => item.FileAs ?? (object)DBNull.Value,
            ContactColumn.Comment => item.Comment ?? (object)DBNull.Value,
            ContactColumn.Description => item.Description ?? (object)DBNull.Value,
            ContactColumn.Organization => item.Organization ?? (object)DBNull.Value,
            ContactColumn.Title => item.Title ?? (object)DBNull.Value,
            ContactColumn.Anniversary => item.Anniversary ?? (object)DBNull.Value,
            ContactColumn.Department => item.Department ?? (object)DBNull.Value,
            ContactColumn.TimeZone => item.TimeZone ?? (object)DBNull.Value,
            ContactColumn.FbUrl => item.FbUrl ?? (object)DBNull.Value,
            ContactColumn.Categories => item.Categories ?? (object)DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type ContactColumn.{field}")
        };
        return value;
    }

    /// <summary>
    /// The work is handed to the Contact entity itself.
    /// </summary>
    protected override void Set(Contact item, in ColumnValue<ContactColumn> value) => item.Set(in value);

    /// <summary>
    /// Adds an entry only for a column whose modified flag is set on the item, so an update writes
    /// only changed columns. Unlike GetValue, null values are passed as plain null, not
    /// DBNull.Value.
    /// </summary>
    protected override void AddToModificationGroups(Contact item, ModificationGrouping<ContactColumn> modificationGrouping)
    {
        if (IsModified(item, ContactComponent.FolderIdModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.FolderId, item.FolderId);
        }
        if (IsModified(item, ContactComponent.RemoteIdModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.RemoteId, item.RemoteId);
        }
        if (IsModified(item, ContactComponent.ComponentIdentifierModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.ComponentIdentifier, item.ComponentIdentifier);
        }
        if (IsModified(item, ContactComponent.RemoteVersionIdModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.RemoteVersionId, item.RemoteVersionId);
        }
        if (IsModified(item, ContactComponent.SyncFlagModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.SyncFlag, item.SyncFlag);
        }
        if (IsModified(item, ContactComponent.LocalVersionModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.LocalVersion, item.LocalVersion);
        }
        if (IsModified(item, ContactComponent.TypeModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Type, item.Type);
        }
        if (IsModified(item, ContactComponent.ClassModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Class, item.Class);
        }
        if (IsModified(item, ContactComponent.PrefixModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Prefix, item.Prefix);
        }
        if (IsModified(item, ContactComponent.FirstNameModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.FirstName, item.FirstName);
        }
        if (IsModified(item, ContactComponent.MiddleNameModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.MiddleName, item.MiddleName);
        }
        if (IsModified(item, ContactComponent.LastNameModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.LastName, item.LastName);
        }
        if (IsModified(item, ContactComponent.SuffixModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Suffix, item.Suffix);
        }
        if (IsModified(item, ContactComponent.DisplayNameModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.DisplayName, item.DisplayName);
        }
        if (IsModified(item, ContactComponent.NickNameModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.NickName, item.NickName);
        }
        if (IsModified(item, ContactComponent.BirthdayModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Birthday, item.Birthday);
        }
        if (IsModified(item, ContactComponent.GenderModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Gender, item.Gender);
        }
        if (IsModified(item, ContactComponent.FileAsModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.FileAs, item.FileAs);
        }
        if (IsModified(item, ContactComponent.CommentModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Comment, item.Comment);
        }
        if (IsModified(item, ContactComponent.DescriptionModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Description, item.Description);
        }
        if (IsModified(item, ContactComponent.OrganizationModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Organization, item.Organization);
        }
        if (IsModified(item, ContactComponent.TitleModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Title, item.Title);
        }
        if (IsModified(item, ContactComponent.AnniversaryModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Anniversary, item.Anniversary);
        }
        if (IsModified(item, ContactComponent.DepartmentModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Department, item.Department);
        }
        if (IsModified(item, ContactComponent.TimeZoneModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.TimeZone, item.TimeZone);
        }
        if (IsModified(item, ContactComponent.FbUrlModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.FbUrl, item.FbUrl);
        }
        if (IsModified(item, ContactComponent.CategoriesModified))
        {
            modificationGrouping.Add(item.Id, ContactColumn.Categories, item.Categories);
        }
    }
    /// <summary>
    /// Returns the given reader unchanged and ignores columnsToRead, so callers get every column
    /// the query selected.
    /// </summary>
    protected override System.Data.IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params ContactColumn[] columnsToRead) => dbDataReader;

}
