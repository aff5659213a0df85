/*
 * Loads entities for one set of list query options, keeps them sorted with a comparer supplied by
 * the subclass, and wraps them in a collection view that the subclass builds. LoadFromDatabase
 * sorts the first batch and builds the view on it at once. Later batches are then added to
 * whichever view is current when they arrive, and CountChanged is raised after each batch.
 * CreateCollectionView rebuilds the view only when the sort direction or type differs from the
 * last one used. FilterItemsAsync narrows entities by the stored query options, running
 * search-text checks on the thread pool dispatcher.
 */
using Dasync.Collections;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public abstract class ListDataManagerBase<TAccount, TEntity>
        where TAccount : class, IAccount
        where TEntity : class, IHasId, IHasAccount
    {
        protected readonly IApplication application;
        protected readonly ILogger logger;
        private readonly IThreadPoolDispatcher threadPoolDispatcher;
        private readonly IQueryExpressionBuilder<TEntity> queryExpressionBuilder;
        private readonly IDataManagerDataLoader<TEntity> dataLoader;
        private readonly QueryOptionsFactory queryOptionsFactory;

        protected ListQueryOptions options;
        /// <summary>
        /// Must hold the loaded entities before the sort is changed, because
        /// CreateCollectionViewInternal sorts this list in place; Count also reads it.
        /// </summary>
        protected List<TEntity> data;
        /// <summary>
        /// Token handed to the loader; Dispose cancels and disposes it once.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// The last sort applied. It starts as the constructor's sort, so a first
        /// CreateCollectionView with the same values returns the view built by LoadFromDatabase
        /// unchanged.
        /// </summary>
        private Sort sort;

        public ListDataManagerBase(
            ListQueryOptions options,
            SortDirection sortDirection,
            SortType sortType,
            IApplication application,
            ILogger logger,
            IThreadPoolDispatcher threadPoolDispatcher,
            IQueryExpressionBuilder<TEntity> queryExpressionBuilder,
            IDataManagerDataLoader<TEntity> dataLoader,
            QueryOptionsFactory queryOptionsFactory)
        {
            this.options = options;
            this.application = application;
            this.logger = logger;
            this.threadPoolDispatcher = threadPoolDispatcher;
            this.queryExpressionBuilder = queryExpressionBuilder;
            this.dataLoader = dataLoader;
            this.queryOptionsFactory = queryOptionsFactory;
            this.sort = new Sort(sortDirection, sortType);
        }

        public event EventHandler<EventArgs> CountChanged;

        public int Count => this.data?.Count ?? 0;

        protected IEntityCollectionView<TEntity> CollectionView { get; private set; }

        private ICollectionView CreateCollectionViewInternal(AccountItem selectedMessage, SortDirection sortDirection, SortType sortType)
        {
            // With the same direction and type, the existing view is returned as it is and
            // selectedMessage is ignored. A change re-sorts data in place and builds a fresh view
            // on it.
            if (sort.SortDirection != sortDirection || sort.SortType != sortType)
            {
                sort = new Sort(sortDirection, sortType);

                CompositeComparer<TEntity> comparer = CreateComparer(sort);
                using (var perfomanceMonitor = new PerformanceMonitor(logger, "Item list re-sorting"))
                {
                    this.data.Sort(comparer);
                }

                using (var perfomanceMonitor = new PerformanceMonitor(logger, "BridgeCollectionView Create"))
                {
                    this.CollectionView = CreateBridgeCollectionView(
                        this.data,
                        selectedMessage ?? this.options.InitialSelection,
                        comparer,
                        sort.SortDirection,
                        sort.SortType);
                }
            }

            return this.CollectionView;
        }

        protected List<TEntity> LoadFromDatabase()
        {
            // The loader gives an initial result now and a stream of deferred batches; only the
            // initial result is materialized and sorted here.
            var loadResult = this.dataLoader.LoadFromDatabase(this.options, this.cts.Token);

            List<TEntity> result = loadResult.InitialResult.ToList();

            CompositeComparer<TEntity> comparer = CreateComparer(sort);
            using (var perfomanceMonitor = new PerformanceMonitor(logger, "Sort - first batch load"))
            {
                result.Sort(comparer);
            }

            using (var perfomanceMonitor = new PerformanceMonitor(logger, "BridgeCollectionView Create on load"))
            {
                // The view is built on result, which is also returned; this method does not store
                // it in data.
                this.CollectionView = CreateBridgeCollectionView(
                    result,
                    this.options.InitialSelection,
                    comparer,
                    sort.SortDirection,
                    sort.SortType);
            }

            // Not awaited: later batches are processed in the background while the first batch is
            // already in the view.
            WaitForDelayedItemsAsync(loadResult.DeferredResults).Forget(logger);

            return result;
        }

        private async Task WaitForDelayedItemsAsync(AsyncEnumerable<List<TEntity>> asyncEnumerable)
        {
            // Each batch reads CollectionView when it arrives, so batches after a re-sort go into
            // the new view. CountChanged fires once per batch, not once per item.
            await asyncEnumerable.ForEachAsyncEx(delayedItems =>
            {
                logger.Log(LogType.Info, "Loaded delayed items processing");
                foreach (var item in delayedItems)
                {
                    this.CollectionView.Add(item);
                }

                this.RaiseCountChanged();
            }).ConfigureAwait(false);
        }

        protected void RaiseCountChanged()
        {
            this.CountChanged?.Invoke(this, EventArgs.Empty);
        }

        protected async Task<IEnumerable<TEntity>> FilterItemsAsync(Account account, IEnumerable<TEntity> messages, bool includeFilterColumns)
        {
            // messages is enumerated several times in this method, so it should be a collection
            // that can be enumerated again.
            var queryOptions = this.queryOptionsFactory.CreateQueryOptions(account, this.options, messages.Select(x => x.Id));
            // Search text applies only when the account resolves to a TAccount; otherwise the
            // options built above are used alone.
            if (!string.IsNullOrEmpty(this.options.SearchText))
            {
                var acc = this.application.GetAccount<TAccount>(account);
                if (acc != null)
                {
                    // Search matching runs on the thread pool dispatcher and replaces the query
                    // options with ones limited to the matching ids; the posted work stops at once
                    // if its token is already cancelled.
                    queryOptions = await threadPoolDispatcher.PostAsync(cancellationToken =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var validMessageIds = messages.Select(m => m.Id).Where(id => acc.Search.SatisfiesSearch(
                            id,
                            new SearchServiceQuery(this.options.SearchText, this.options.SearchQuery, this.options.Parameters),
                            this.options.SearchLogicalOperator)).ToArray();

                        return this.queryOptionsFactory.CreateQueryOptions(account, this.options, messages.Select(x => x.Id), validMessageIds);
                    });
                }
            }

            var filter = this.queryExpressionBuilder.BuildFilterFunc(queryOptions, includeFilterColumns);

            // Returned lazily: the filter runs only when the caller enumerates the result.
            return messages.Where(m => filter(m));
        }

        protected virtual void Dispose(bool disposing)
        {
            // Guarded by disposedValue, so later calls do nothing. The dispatcher is cancelled
            // before the token source is cancelled and disposed.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.threadPoolDispatcher.Cancel();
                    this.cts.Cancel();
                    this.cts.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        public ICollectionView CreateCollectionView(SortDirection sortDirection, AccountItem selectedAccountMessage, SortType sortType)
        {
            // A null selection falls back to the initial selection from the options before the
            // sort check.
            selectedAccountMessage = selectedAccountMessage ?? this.options.InitialSelection;
            return this.CreateCollectionViewInternal(selectedAccountMessage, sortDirection, sortType);
        }

        protected abstract IEntityCollectionView<TEntity> CreateBridgeCollectionView(List<TEntity> messages, AccountItem selectedMessage, IComparer<TEntity> comparer, SortDirection sortDirection, SortType sortType);

        public void Remove(Account account, int messageId)
        {
            // Acts on the view created last, so LoadFromDatabase or a sort change must have
            // created one first.
            this.CollectionView.Remove(account, messageId);
        }

        protected abstract CompositeComparer<TEntity> CreateComparer(Sort sort);

        protected class Sort
        {
            public Sort(SortDirection sortDirection, SortType sortType)
            {
                this.SortDirection = sortDirection;
                this.SortType = sortType;
            }

            public SortDirection SortDirection { get; }

            public SortType SortType { get; }

            /// <summary>
            /// Value equality on both fields. GetHashCode combines the same two fields, so equal
            /// sorts hash alike.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is Sort sort &&
                       this.SortDirection == sort.SortDirection &&
                       this.SortType == sort.SortType;
            }

            public override int GetHashCode()
            {
                int hashCode = 1845906607;
                hashCode = hashCode * -1521134295 + this.SortDirection.GetHashCode();
                hashCode = hashCode * -1521134295 + this.SortType.GetHashCode();
                return hashCode;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Set on the first Dispose so that repeated calls skip cancellation.
        /// </summary>
        private bool disposedValue = false;
        #endregion
    }
}
