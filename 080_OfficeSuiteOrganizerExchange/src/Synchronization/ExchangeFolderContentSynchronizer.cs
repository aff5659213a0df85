using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Exchange.Synchronization;

/// <summary>
/// Brings one folder's items from the server to the store: the folder's changes since its sync state are read page by
/// page, filtered, the items of created and updated ones loaded with the property set of their item class (in
/// parallel, each worker on its own service) and handed to SaveChanges; the new sync state is saved after each page.
/// A sync state that the server no longer takes starts the folder over from the beginning.
/// </summary>
public abstract class ExchangeFolderContentSynchronizer<TFolder> : IExchangeFolderContentSynchronizer<TFolder>
    where TFolder : IHasRemoteId, IHasRemoteVersionId
{
    private const int MaxChangesReturned = 256;
    private const int ItemsPerRequest = 32;
    private static readonly PropertySet ItemClassPropertySet = new(BasePropertySet.IdOnly, ItemSchema.ItemClass);

    protected readonly ILogger logger;
    private readonly ExchangeService exchangeService;
    private readonly Func<ExchangeService> exchangeServiceFactory;
    private readonly ConcurrentDictionary<string, PropertySet> propertySets = new();

    protected ExchangeFolderContentSynchronizer(ILogger logger, ExchangeService exchangeService, Func<ExchangeService> exchangeServiceFactory)
    {
        this.logger = logger;
        this.exchangeService = exchangeService;
        this.exchangeServiceFactory = exchangeServiceFactory;
    }

    protected abstract PropertySet CreatePropertySet(string itemClass);

    protected abstract void OnIncrementalSyncFailed(TFolder folder, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

    protected abstract void SaveSyncState(TFolder folder, string syncState);

    protected abstract void SaveChanges(TFolder folder, IEnumerable<ItemChange> itemsChanges, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

    protected abstract IEnumerable<ItemChange> FilterItemChanges(TFolder folder, IEnumerable<ItemChange> itemsChanges);

    protected virtual void OnItemPropertiesLoaded(IEnumerable<Item> items, ExchangeService threadLocalExchangeService, CancellationToken gracefulCancellationToken)
    {
    }

    public Task SynchronizeAsync(TFolder folder, int levelOfParallelization, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        while (true)
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();
            ChangeCollection<ItemChange> changes;
            try
            {
                changes = exchangeService.SyncFolderItems(new FolderId(folder.RemoteId), PropertySet.IdOnly, null, MaxChangesReturned,
                    SyncFolderItemsScope.NormalItems, folder.RemoteVersionId, shutdownCancellationToken);
            }
            catch (ServiceResponseException e) when (e.ErrorCode == ServiceError.ErrorInvalidSyncStateData && !string.IsNullOrEmpty(folder.RemoteVersionId))
            {
                logger.LogWarn($"{GetType().Name}: the sync state of folder {folder.RemoteId} was refused, the folder is read again");
                OnIncrementalSyncFailed(folder, gracefulCancellationToken, shutdownCancellationToken);
                SaveSyncState(folder, null);
                continue;
            }

            List<ItemChange> itemChanges = FilterItemChanges(folder, changes).ToList();
            LoadItems(itemChanges.Where(c => c.ChangeType is ChangeType.Create or ChangeType.Update && c.Item != null).Select(c => c.Item),
                levelOfParallelization, gracefulCancellationToken);
            SaveChanges(folder, itemChanges, gracefulCancellationToken, shutdownCancellationToken);
            SaveSyncState(folder, changes.SyncState);

            if (!changes.MoreChangesAvailable)
            {
                return Task.CompletedTask;
            }
        }
    }

    /// <summary>
    /// The items of the ids, with their item class; a response that failed stands with its error.
    /// </summary>
    protected IEnumerable<GetItemResponse> BindToItems(IEnumerable<ItemId> itemIds, CancellationToken cancellationToken)
    {
        return exchangeService.BindToItems(itemIds, ItemClassPropertySet, cancellationToken);
    }

    protected PropertySet GetPropertySet(string itemClass)
    {
        return propertySets.GetOrAdd(itemClass ?? string.Empty, CreatePropertySet);
    }

    protected IEnumerable<Item> LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet, CancellationToken cancellationToken)
    {
        return LoadPropertiesForItems(exchangeService, items.ToList(), propertySet, cancellationToken);
    }

    private IReadOnlyList<Item> LoadPropertiesForItems(ExchangeService service, IReadOnlyList<Item> items, PropertySet propertySet, CancellationToken cancellationToken)
    {
        service.LoadPropertiesForItems(items, propertySet, cancellationToken);
        OnItemPropertiesLoaded(items, service, cancellationToken);
        return items;
    }

    private void LoadItems(IEnumerable<Item> items, int levelOfParallelization, CancellationToken gracefulCancellationToken)
    {
        var batches = items
            .GroupBy(item => item.ItemClass ?? string.Empty)
            .SelectMany(itemClassGroup => itemClassGroup
                .Select((item, index) => (item, index))
                .GroupBy(x => x.index / ItemsPerRequest, x => x.item)
                .Select(batch => (Properties: GetPropertySet(itemClassGroup.Key), Items: (IReadOnlyList<Item>)batch.ToList())))
            .ToList();

        try
        {
            Parallel.ForEach(batches, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, levelOfParallelization), CancellationToken = gracefulCancellationToken },
                exchangeServiceFactory,
                (batch, _, threadLocalExchangeService) =>
                {
                    LoadPropertiesForItems(threadLocalExchangeService, batch.Items, batch.Properties, gracefulCancellationToken);
                    return threadLocalExchangeService;
                },
                _ => { });
        }
        catch (AggregateException e)
        {
            // The server's own exception goes on, so that the spooler maps it as it maps a single request's.
            ExceptionDispatchInfo.Capture(e.Flatten().InnerExceptions[0]).Throw();
            throw;
        }
    }
}
