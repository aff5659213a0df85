/*
 * Copies the contents of one Exchange mail folder into local mail storage as message summaries,
 * overriding hooks of a base folder synchronizer. Change batches are filtered, looked up against
 * stored summaries, and sorted into created, updated, rebuilt and deleted lists. StoreMessages
 * then writes those lists to the mail database context. The three public Synchronize methods take
 * item ids: new and updated ids are bound, grouped by item class and loaded before the same lists
 * are built, while deleted ids are matched against storage without a server call. Stored summaries
 * are matched only when their RemoteFolderId equals this folder's id.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry.Traceable;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using System.Collections.Frozen;
using System.Runtime.CompilerServices;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;
using Item = Microsoft.Exchange.WebServices.Data.Item;
using PropertySet = Microsoft.Exchange.WebServices.Data.PropertySet;

namespace OfficeSuite.Organizer.Exchange.Mail.Services;

[Traceable]
internal sealed class ExchangeMailFolderContentSynchronizer : ExchangeFolderContentSynchronizer<Folder>
{
    /// <summary>
    /// FilterItemChanges loads only these columns: enough to key summaries by remote id and check
    /// their folder, without loading whole summaries.
    /// </summary>
    private static readonly MailMessageSummaryColumn[] filterItemsChangesLoadedColumns =
        [
            MailMessageSummaryColumn.Id,
            MailMessageSummaryColumn.RemoteId,
            MailMessageSummaryColumn.RemoteFolderId
        ];
    
    private readonly Account account;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly IMailMessageFactory<EmailMessage> mailMessageFactory;
    private readonly IMailMessageUpdater<EmailMessage> mailMessageUpdater;
    private readonly MailMessageUtils mailMessageUtils;
    private readonly IGlobalSettings globalSettings;
    private readonly string MailMessageItemClass = ExchangeHelper.MailMessageItemClass;
    
    public ExchangeMailFolderContentSynchronizer(ILogger logger, Account account, ExchangeService exchangeService,
        IMailAccountDbContext mailAccountDbContext,
        IMailMessageFactory<EmailMessage> mailMessageFactory, IMailMessageUpdater<EmailMessage> mailMessageUpdater,
        MailMessageUtils mailMessageUtils, IGlobalSettings globalSettings,
        Func<ExchangeService> exchangeServiceFactory)
    : base(logger, exchangeService, exchangeServiceFactory)
    {
        this.account = account;
        this.mailAccountDbContext = mailAccountDbContext;
        this.mailMessageFactory = mailMessageFactory;
        this.mailMessageUpdater = mailMessageUpdater;
        this.mailMessageUtils = mailMessageUtils;
        this.globalSettings = globalSettings;
    }

    /// <summary>
    /// Every item class gets IdOnly plus the header, flag, recipient and verb properties listed
    /// here; only the content part differs by class.
    /// </summary>
    protected override PropertySet CreatePropertySet(string itemClass)
    {
        var properties = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.IsDraft,
            ItemSchema.DateTimeReceived,
            ItemSchema.DateTimeCreated,
            ItemSchema.Flag,
            ItemSchema.Subject,
            ItemSchema.Size,
            ItemSchema.DateTimeSent,
            ItemSchema.Importance,
            ItemSchema.InReplyTo,
            ItemSchema.ItemClass,
            ItemSchema.ConversationId,
            EmailMessageSchema.IsRead,
            EmailMessageSchema.From,
            EmailMessageSchema.Sender,
            EmailMessageSchema.ReplyTo,
            EmailMessageSchema.InternetMessageId,
            EmailMessageSchema.ToRecipients,
            EmailMessageSchema.CcRecipients,
            EmailMessageSchema.BccRecipients,
            EmailMessageSchema.References,
            EmailMessageSchema.ConversationIndex,
            EmailMessageSchema.ReceivedBy,
            ExchangeHelper.PR_LAST_VERB_EXECUTED, // number value
            ExchangeHelper.PR_LAST_VERB_EXECUTION_TIME // timestamp value
        );

        // For the not-supported-iCal class, the body, text body, attachments and transport headers
        // are requested separately; for every other class, for example a plain mail item class,
        // only MimeContent is added.
        if (itemClass == ExchangeHelper.MailMessageNotSupportedICalItemClass)
        {
            properties.Add(ItemSchema.Body);
            properties.Add(ItemSchema.TextBody);
            properties.Add(ItemSchema.Attachments);
            properties.Add(ExchangeHelper.PR_TRANSPORT_MESSAGE_HEADERS);
        }
        else
        {
            properties.Add(ItemSchema.MimeContent);
        }

        return properties;
    }

    /// <summary>
    /// The empty body means a failed incremental sync triggers no extra work in this class.
    /// </summary>
    protected override void OnIncrementalSyncFailed(Folder folder, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
    }

    /// <summary>
    /// The sync state string is kept on the folder as RemoteVersionId and written through the
    /// context's folder update.
    /// </summary>
    protected override void SaveSyncState(Folder folder, string syncState)
    {
        folder.RemoteVersionId = syncState;
        mailAccountDbContext.Folders.Update(folder);
    }

    /// <summary>
    /// A single storage lookup covers every changed id. Non-delete changes go to create or update,
    /// delete changes only to the delete list. For example, a batch with Create for unknown X,
    /// Update for stored Y with a new change key and Delete for stored Z yields created [X],
    /// updated [Y] and deleted [Z].
    /// </summary>
    protected override void SaveChanges(Folder folder, IEnumerable<ItemChange> itemsChanges, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        var mailMessagesMap = GetMailMessagesMap(folder, itemsChanges.Select(ic => ic.ItemId.ToString()));
        List<MailMessageSummary> createdMessages = [], updatedMessages = [], rebuiltMessages = [], deletedMessages = [];

        CreateOrUpdateMailMessages(itemsChanges.Where(ic => ic.ChangeType != ChangeType.Delete), folder.Id, mailMessagesMap,
            createdMessages, updatedMessages, rebuiltMessages);
        FindDeletedMailMessages(itemsChanges.Where(ic => ic.ChangeType == ChangeType.Delete), mailMessagesMap, deletedMessages);

        StoreMessages(folder, createdMessages, updatedMessages, rebuiltMessages, deletedMessages, shutdownCancellationToken);
    }

    /// <summary>
    /// The stored summaries of the remote ids that were first synced into this folder, by remote id.
    /// </summary>
    private Dictionary<string, MailMessageSummary> GetMailMessagesMap(Folder folder, IEnumerable<string> remoteIds)
    {
        // ToDictionary throws ArgumentException if two summaries stored for this folder share a
        // remote id.
        return mailAccountDbContext.MailMessageSummaries
            .FindWhereIn(MailMessageSummaryColumn.RemoteId, remoteIds.ToArray())
            .Where(m => m.RemoteFolderId == folder.Id)
            .ToDictionary(summary => summary.RemoteId);
    }

    /// <summary>
    /// Lists are written in a fixed order: created, rebuilt, updated, then deleted. An empty list
    /// causes no storage call for that step.
    /// </summary>
    private void StoreMessages(Folder folder, List<MailMessageSummary> createdMessages, List<MailMessageSummary> updatedMessages,
        List<MailMessageSummary> rebuiltMessages, List<MailMessageSummary> deletedMessages, CancellationToken shutdownCancellationToken)
    {
        if (createdMessages.Count > 0)
        {
            SaveNewMessagesToStorage(folder, createdMessages, shutdownCancellationToken);
        }

        if (rebuiltMessages.Count > 0)
        {
            RebuildMessagesInStorage(rebuiltMessages, shutdownCancellationToken);
        }

        if (updatedMessages.Count > 0)
        {
            mailAccountDbContext.MailMessageSummaries.Update(updatedMessages);
        }

        if (deletedMessages.Count > 0)
        {
            mailAccountDbContext.MailMessageSummaries.Delete(deletedMessages);
        }
    }

    private void CreateNewItems(Folder folder, IEnumerable<Item> items, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // The map lets CreateMailMessages skip ids already stored for this folder, so repeating a
        // new-item notification adds no duplicate.
        var createdMessages = CreateMailMessages(items, folder.Id, GetMailMessagesMap(folder, items.Select(i => i.Id.ToString())));
        StoreMessages(folder, createdMessages, [], [], [], shutdownCancellationToken);
    }

    private void UpdateItems(Folder folder, IEnumerable<Item> items, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        List<MailMessageSummary> rebuiltMessages = [];
        // UpdateMailMessages fills rebuiltMessages for drafts and returns the ordinary updates, so
        // both kinds are stored together.
        var updatedMessages = UpdateMailMessages(items, folder.Id, GetMailMessagesMap(folder, items.Select(i => i.Id.ToString())), rebuiltMessages);
        StoreMessages(folder, [], updatedMessages, rebuiltMessages, [], shutdownCancellationToken);
    }

    private void DeleteItems(Folder folder, IEnumerable<string> itemIds, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // The raw ids are used directly as map keys, and ids with no stored summary in this folder
        // are ignored.
        var deletedMessages = FindMessagesForDelete(itemIds, GetMailMessagesMap(folder, itemIds));
        StoreMessages(folder, [], [], [], deletedMessages, shutdownCancellationToken);
    }

    private void SaveNewMessagesToStorage(Folder folder, IReadOnlyList<MailMessageSummary> messages,
        CancellationToken shutdownCancellationToken)
    {
        // The cache save runs first for the whole batch; the loop below then writes part contents
        // and folder ids for each message.
        mailMessageUtils.SaveCacheMessagesWithAddressesAndParts(messages, shutdownCancellationToken);

        for (var index = 0; index < messages.Count; index++)
        {
            var mailMessageSummary = messages[index];
            mailMessageUtils.SaveMessagePartContents(mailMessageSummary.MessageParts.ToList(), mailMessageSummary);
            mailMessageSummary.FolderId = folder.Id;

            // keep the original folder in which this mail was synced
            mailMessageSummary.RemoteFolderId = folder.Id;

            // The summary is updated again after saving because FolderId and RemoteFolderId were
            // set after the cache save.
            mailAccountDbContext.MailMessageSummaries.Update(mailMessageSummary);
        }
    }

    /// <summary>
    /// Rebuilt drafts get their cached addresses and parts updated and their part contents
    /// rewritten. No summary Update call is made here.
    /// </summary>
    private void RebuildMessagesInStorage(IReadOnlyList<MailMessageSummary> rebuiltMessages, CancellationToken shutdownCancellationToken)
    {
        mailMessageUtils.UpdateCacheMessagesWithAddressesAndParts(rebuiltMessages, shutdownCancellationToken);

        for (var index = 0; index < rebuiltMessages.Count; index++)
        {
            var mailMessageSummary = rebuiltMessages[index];
            mailMessageUtils.SaveMessagePartContents(mailMessageSummary.MessageParts.ToList(), mailMessageSummary);
        }
    }

    /// <summary>
    /// A stored id with an Update carrying an EmailMessage goes to UpdateOrReplaceMessage. A stored
    /// id with ReadFlagChange gets only its read flag and change key set. An unknown id with an
    /// EmailMessage is created through the factory. Any other combination, such as a Create for an
    /// already stored id or a non-email item, adds nothing.
    /// </summary>
    private void CreateOrUpdateMailMessages(IEnumerable<ItemChange> itemChanges, ulong folderId,
        Dictionary<string, MailMessageSummary> mailMessagesMap, List<MailMessageSummary> createdMessages,
        List<MailMessageSummary> updatedMessages, List<MailMessageSummary> rebuiltMessages)
    {
        foreach (var itemChange in itemChanges)
        {
            try
            {
                var mailMessageId = itemChange.ItemId.ToString();
                if (mailMessagesMap.TryGetValue(mailMessageId, out var mailMessage))
                {
                    if (itemChange.ChangeType == ChangeType.Update && itemChange.Item is EmailMessage emailMessage)
                    {
                        UpdateOrReplaceMessage(mailMessage, emailMessage, updatedMessages, rebuiltMessages);
                    }
                    else if (itemChange.ChangeType == ChangeType.ReadFlagChange)
                    {
                        mailMessageUpdater.UpdateReadFlag(mailMessage, itemChange.IsRead, itemChange.ItemId.ChangeKey);
                        updatedMessages.Add(mailMessage);
                    }
                }
                else
                {
                    if (itemChange.Item is EmailMessage emailMessage)
                    {
                        mailMessage = mailMessageFactory.Create(account, folderId, emailMessage);
                        createdMessages.Add(mailMessage);
                    }
                }
            }
            catch (ServiceObjectPropertyException e)
            {
                // A missing property on one item is logged and that item is skipped. The remaining
                // changes in the batch still run.
                logger.LogError(
                    $"ServiceObjectPropertyException - PropertyName:{e.Name}", e);
            }
        }
    }

    /// <summary>
    /// Delete changes for ids not stored in this folder are dropped, so deleting an unknown item is
    /// a no-op.
    /// </summary>
    private void FindDeletedMailMessages(IEnumerable<ItemChange> itemChanges,
        Dictionary<string, MailMessageSummary> mailMessagesMap, List<MailMessageSummary> deletedMessages)
    {
        foreach (var itemChange in itemChanges)
        {
            var mailMessageId = itemChange.ItemId.ToString();
            if (mailMessagesMap.TryGetValue(mailMessageId, out var mailMessage))
            {
                deletedMessages.Add(mailMessage);
            }
        }
    }

    /// <summary>
    /// Create changes whose item is already stored for this folder are removed; every other change
    /// passes through unchanged. For example, Create for stored A, Create for new B and Delete for
    /// A leave [Create B, Delete A]. The result list is allocated only when a change is kept, and
    /// nothing kept yields an empty enumerable.
    /// </summary>
    protected override IEnumerable<ItemChange> FilterItemChanges(Folder folder, IEnumerable<ItemChange> itemsChanges)
    {
        var mailMessagesMap = mailAccountDbContext.MailMessageSummaries
            .FindPartialWhereIn(MailMessageSummaryColumn.RemoteId, itemsChanges.Select(ic => ic.ItemId.ToString()).ToArray(), filterItemsChangesLoadedColumns)
            .Where(m => m.RemoteFolderId == folder.Id)
            .ToDictionary(summary => summary.RemoteId);

        List<ItemChange>? synchronizedItemChanges = null;
        foreach (var itemChange in itemsChanges)
        {
            // Create changes are keyed by Item.Id.UniqueId here, while the other methods key by
            // ItemId.ToString().
            if (itemChange.ChangeType != ChangeType.Create || !mailMessagesMap.ContainsKey(itemChange.Item.Id.UniqueId))
            {
                synchronizedItemChanges ??= [];
                synchronizedItemChanges.Add(itemChange);
            }
        }

        return synchronizedItemChanges ?? Enumerable.Empty<ItemChange>();
    }

    /// <summary>
    /// Only not-supported-iCal items, which carry no MimeContent in their property set, need their
    /// attachment contents fetched here, on the service instance passed in for this thread.
    /// </summary>
    protected override void OnItemPropertiesLoaded(IEnumerable<Item> items, ExchangeService threadLocalExchangeService,
        CancellationToken gracefulCancellationToken)
    {
        foreach (var item in items)
        {
            if (item.ItemClass == ExchangeHelper.MailMessageNotSupportedICalItemClass)
            {
                var itemAttachments = item.Attachments.Where(a => a is ItemAttachment);
                if (itemAttachments.Any())
                {
                    // Item attachments are fetched with MimeContent as an extra property so the
                    // attached item's full content is available.
                    threadLocalExchangeService.GetAttachments([..itemAttachments], null, [ItemSchema.MimeContent], gracefulCancellationToken);
                }

                var hasNonItemAttachment = item.Attachments.Where(a => a is not ItemAttachment);
                if (hasNonItemAttachment.Any())
                {
                    // File and other non-item attachments are fetched with no additional
                    // properties, in a separate call from item attachments.
                    threadLocalExchangeService.GetAttachments([..hasNonItemAttachment], null, null, gracefulCancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// Only EmailMessage items with no stored summary in this folder produce new summaries; a
    /// missing property is logged and that item skipped.
    /// </summary>
    private List<MailMessageSummary> CreateMailMessages(IEnumerable<Item> items, ulong folderId,
        Dictionary<string, MailMessageSummary> mailMessagesMap)
    {
        var result = new List<MailMessageSummary>();
        foreach (var item in items)
        {
            try
            {
                var mailMessageId = item.Id.ToString();
                if (!mailMessagesMap.TryGetValue(mailMessageId, out var mailMessage))
                {
                    if (item is EmailMessage emailMessage)
                    {
                        mailMessage = mailMessageFactory.Create(account, folderId, emailMessage);
                        result.Add(mailMessage);
                    }
                }
            }
            catch (ServiceObjectPropertyException e)
            {
                logger.LogError(
                    $"ServiceObjectPropertyException - PropertyName:{e.Name}", e);
            }
        }

        return result;
    }

    /// <summary>
    /// Only items already stored for this folder are considered. Changed drafts go to
    /// rebuiltMessages, and the other changed messages are returned.
    /// </summary>
    private List<MailMessageSummary> UpdateMailMessages(IEnumerable<Item> items, ulong folderId,
        Dictionary<string, MailMessageSummary> mailMessagesMap, List<MailMessageSummary> rebuiltMessages)
    {
        var result = new List<MailMessageSummary>();
        foreach (var item in items)
        {
            try
            {
                var mailMessageId = item.Id.ToString();
                if (mailMessagesMap.TryGetValue(mailMessageId, out var mailMessage))
                {
                    if (item is EmailMessage emailMessage)
                    {
                        UpdateOrReplaceMessage(mailMessage, emailMessage, result, rebuiltMessages);
                    }
                }
            }
            catch (ServiceObjectPropertyException e)
            {
                logger.LogError(
                    $"ServiceObjectPropertyException - PropertyName:{e.Name}", e);
            }
        }

        return result;
    }

    /// <summary>
    /// The result keeps the order of itemIds and holds only ids that have a stored summary in the
    /// map.
    /// </summary>
    private List<MailMessageSummary> FindMessagesForDelete(IEnumerable<string> itemIds,
        Dictionary<string, MailMessageSummary> mailMessagesMap)
    {
        var result = new List<MailMessageSummary>();
        foreach (var itemId in itemIds)
        {
            if (mailMessagesMap.TryGetValue(itemId, out var mailMessage))
            {
                result.Add(mailMessage);
            }
        }

        return result;
    }
    
    /// <summary>
    /// A null or empty id list does nothing. The work runs synchronously and the method returns an
    /// already completed task.
    /// </summary>
    public Task SynchronizeNewItemsAsync(Folder folder, IEnumerable<string> itemIds,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        if (itemIds != null && itemIds.Any())
        {
            // Only responses marked Error are dropped, so warning responses still reach grouping
            // and creation.
            var getItemResponses = BindToItems(itemIds.Select(x => new ItemId(x)), shutdownCancellationToken)
                .Where(x => x.Result != ServiceResult.Error);

            var itemsByItemClass = GroupItemsByItemClass(getItemResponses.Select(x => x.Item));

            // Each item class gets its own property set, so each group is loaded and stored as a
            // separate batch.
            foreach (var itemGroupedByItemClass in itemsByItemClass)
            {
                var itemClass = itemGroupedByItemClass.Key;
                var properties = GetPropertySet(itemClass);

                // Binding and property loading take the shutdown token, not the graceful one.
                var items = LoadPropertiesForItems(itemGroupedByItemClass, properties, shutdownCancellationToken);

                CreateNewItems(folder, items, gracefulCancellationToken, shutdownCancellationToken);
            }
        }

        return Task.CompletedTask;
    }

    public Task SynchronizeUpdatedItemsAsync(Folder folder, IEnumerable<string> itemIds,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // Follows the same steps as SynchronizeNewItemsAsync, but ends in UpdateItems, so ids with
        // no stored summary are ignored.
        if (itemIds != null && itemIds.Any())
        {
            var getItemResponses = BindToItems(itemIds.Select(x => new ItemId(x)), shutdownCancellationToken)
                .Where(x => x.Result != ServiceResult.Error);

            foreach (var itemGroupedByItemClass in GroupItemsByItemClass(getItemResponses.Select(x => x.Item)))
            {
                var items = LoadPropertiesForItems(itemGroupedByItemClass, GetPropertySet(itemGroupedByItemClass.Key), shutdownCancellationToken);

                UpdateItems(folder, items, gracefulCancellationToken, shutdownCancellationToken);
            }
        }

        return Task.CompletedTask;
    }

    public Task SynchronizeDeletedItemsAsync(Folder folder, IEnumerable<string> itemIds,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Deletion needs no server call: the ids are matched only against summaries stored for
        // this folder.
        if (itemIds != null && itemIds.Any())
        {
            DeleteItems(folder, itemIds, gracefulCancellationToken, shutdownCancellationToken);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Grouping by ItemClass lets each group be loaded with the property set chosen for its class.
    /// </summary>
    private IEnumerable<IGrouping<string, Item>> GroupItemsByItemClass(IEnumerable<Item> itemsChanges)
    {
        return itemsChanges
            .GroupBy(i => i.ItemClass);

    }

    /// <summary>
    /// A message whose stored RemoteVersionId equals the incoming change key is left out of both
    /// lists. A changed draft is rebuilt by the factory and added to rebuiltMessages, which
    /// rewrites its cached parts. Any other changed message is updated in place by the updater and
    /// added to updatedMessages.
    /// </summary>
    private void UpdateOrReplaceMessage(MailMessageSummary message, EmailMessage protocolEntity,
        List<MailMessageSummary> updatedMessages, List<MailMessageSummary> rebuiltMessages)
    {
        if (message.RemoteVersionId != protocolEntity.Id.ChangeKey)
        {
            if (message.CombinedFlags.HasFlag(MailMessageFlags.Draft))
            {
                mailMessageFactory.Rebuild(message, protocolEntity);
                rebuiltMessages.Add(message);
            }
            else
            {
                mailMessageUpdater.Update(message, protocolEntity);
                updatedMessages.Add(message);
            }
        }
    }
}
