/*
 * Contract for recent file entries keyed by cloud file key, which can also be observed as a stream
 * of RepositoryNotification values for DbRecentFile.
 */
using System;
using System.Collections.Generic;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Repository;

namespace Synchronizer.Storage.Contracts
{
    public interface ILimitedRecentRepository : IObservable<RepositoryNotification<DbRecentFile>>
    {
        void Add(DbRecentFile recentFile);

        void RemoveByKey(string cloudFileKey);

        void RemoveByKeys(IEnumerable<string> cloudFileKeys);

        IReadOnlyCollection<DbRecentFile> GetAll();

        DbRecentFile GetByKey(string cloudFileKey);

        void DeleteAll();
    }
}
