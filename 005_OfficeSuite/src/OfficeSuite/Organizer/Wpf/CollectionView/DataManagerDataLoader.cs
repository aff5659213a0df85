/*
 * Loads entities for several accounts in parallel and splits the outcome into an immediate part
 * and a deferred part. LoadFromDatabase starts one LoadAsync per account and blocks until a task
 * yields a non-empty list or none remain, and that list becomes the initial result. The tasks
 * still running are handed to an async stream that yields each account's list as it finishes.
 * LoadAsync resolves the account and, when search text is set, runs a search to narrow the query.
 * It then builds filter expressions and delegates the fetch to the subclass's GetEntities.
 */
using Dasync.Collections;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public abstract class DataManagerDataLoader<TAccount, TEntity> : IDataManagerDataLoader<TEntity>
        where TAccount : class, IAccount
        where TEntity : class, IHasId, IHasAccount
    {
        private readonly ILogger logger;
        private readonly IApplication application;
        private readonly QueryOptionsFactory queryOptionsFactory;
        private readonly IQueryExpressionBuilder<TEntity> queryExpressionBuilder;

        public DataManagerDataLoader(
            ILogger logger,
            IApplication application,
            QueryOptionsFactory queryOptionsFactory,
            IQueryExpressionBuilder<TEntity> queryExpressionBuilder)
        {
            this.logger = logger;
            this.application = application;
            this.queryOptionsFactory = queryOptionsFactory;
            this.queryExpressionBuilder = queryExpressionBuilder;
        }

        /// <summary>
        /// Call this method for first database loading (initial data lazy loading)
        /// </summary>
        /// <returns>Initial queried emails based on mailFilter and the collection of result async order of database emails</returns>
        public DataManagerLoaderResult<TEntity> LoadFromDatabase(ListQueryOptions options, CancellationToken cancellationToken)
        {
            // Holds one task per account and is shared with the deferred stream below, which
            // drains whatever the first-batch loop leaves.
            var loadInitialDataTasks = new List<Task<List<TEntity>>>();
            Task<List<TEntity>> firstMailsTask = null;

            using (new PerformanceMonitor(this.logger, "DataManager Create - first batch load"))
            {
                foreach (var account in options.Accounts)
                {
                    // The empty id list and null folder result give the plain query; LoadAsync
                    // replaces it when search text is set.
                    var queryOptions = this.queryOptionsFactory.CreateQueryOptions(account, options, Enumerable.Empty<int>(), null);
                    loadInitialDataTasks.Add(this.LoadAsync(account, queryOptions, options));
                }

                // Waits synchronously for tasks in completion order. Example with three accounts:
                // A finishes first with 0 items, so it is removed and the loop goes on. B then
                // finishes with 5 items and the loop stops, leaving C for the deferred stream. If
                // every task returns empty, the last one to finish becomes the initial result.
                while (loadInitialDataTasks.Any())
                {
                    firstMailsTask = Task.WhenAny(loadInitialDataTasks).GetAwaiter().GetResult();
                    loadInitialDataTasks.Remove(firstMailsTask);

                    // GetResult rethrows an exception from the chosen task, and it leaves
                    // LoadFromDatabase.
                    if (loadInitialDataTasks.Count <= 0 || firstMailsTask.GetAwaiter().GetResult().Count() > 0)
                    {
                        break;
                    }
                }
            }

            // Force one result (no matter if it is empty).
            var initialResults = firstMailsTask?.GetAwaiter().GetResult();
            // With no accounts the loop never ran, and firstMailsTask stayed null.
            if (initialResults == null)
            {
                initialResults = new List<TEntity>();
            }

            ////// Async load the others as the arrive because they will modify the UI (an observable add)
            var deferredResults = new AsyncEnumerable<List<TEntity>>(async yield =>
            {
                // A single account's failed task is logged and skipped, so the remaining results
                // still arrive. Other exceptions are logged and end the stream quietly.
                try
                {
                    this.logger.Log(LogType.Info, "Account list data event received");

                    // The producer runs when the stream is enumerated and removes tasks from the
                    // shared list, so a second enumeration after a full one yields nothing. Empty
                    // lists are yielded too.
                    while (loadInitialDataTasks.Count > 0)
                    {
                        var loadDataTask = await Task.WhenAny(loadInitialDataTasks).ConfigureAwait(false);
                        loadInitialDataTasks.Remove(loadDataTask);

                        List<TEntity> data;
                        try
                        {
                            data = await loadDataTask.ConfigureAwait(false);
                        }
                        catch (System.Exception ex)
                        {
                            this.logger.LogException(ex);
                            continue;
                        }

                        // After cancellation the remaining tasks are still awaited and removed,
                        // but their lists are dropped instead of yielded.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            await yield.ReturnAsync(data).ConfigureAwait(false);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.logger.LogException(ex);
                }
            });

            return new DataManagerLoaderResult<TEntity>(initialResults, deferredResults);
        }

        private async Task<List<TEntity>> LoadAsync(
            Account account,
            QueryOptions queryOptions,
            ListQueryOptions listQueryOptions)
        {
            // If GetAccount does not resolve the account, the method returns an empty list without
            // running any query.
            var acc = this.application.GetAccount<TAccount>(account);
            List<TEntity> entitites = null;

            if (acc != null)
            {
                // The search and the query building run on a thread-pool thread rather than the
                // caller's context.
                entitites = await Task.Run(async () =>
                    {
                        if (!string.IsNullOrEmpty(listQueryOptions.SearchText))
                        {
                            var foldersAsync = await acc.Search.SearchAsync(
                                new SearchServiceQuery(
                                listQueryOptions.SearchText,
                                listQueryOptions.SearchQuery,
                                listQueryOptions.Parameters),
                                listQueryOptions.SearchLogicalOperator);

                            // The search result goes to the factory, and the rebuilt options
                            // replace the ones LoadFromDatabase built for this account.
                            queryOptions = this.queryOptionsFactory.CreateQueryOptions(account, listQueryOptions, Enumerable.Empty<int>(), foldersAsync);
                        }

                        var filterQuery = this.queryExpressionBuilder.BuildFilterExpressions(queryOptions);

                        return this.GetEntities(acc, filterQuery);
                    })
                   .ConfigureAwait(false);
            }

            // Also turns a null from GetEntities into an empty list, so callers always receive a
            // list.
            return entitites ?? new List<TEntity>();
        }

        /// <summary>
        /// Subclasses fetch the account's entities that match the filter expressions built from the
        /// query options.
        /// </summary>
        protected abstract List<TEntity> GetEntities(TAccount account, IEnumerable<System.Linq.Expressions.Expression<System.Func<TEntity, bool>>> ids);
    }
}
