/*
 * Pairs the list a loader returns at once with an async stream of per-account lists that arrive
 * later. Both are set once in the constructor and exposed read-only.
 */
using System.Collections.Generic;
using Dasync.Collections;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public class DataManagerLoaderResult<TEntity>
        where TEntity : class, IHasId, IHasAccount
    {
        public DataManagerLoaderResult(IReadOnlyList<TEntity> initialResult, AsyncEnumerable<List<TEntity>> deferredResults)
        {
            this.InitialResult = initialResult;
            this.DeferredResults = deferredResults;
        }

        public IReadOnlyList<TEntity> InitialResult { get; }

        public AsyncEnumerable<List<TEntity>> DeferredResults { get; }
    }
}
