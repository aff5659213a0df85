using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using OfficeSuite.Framework;
using QuareFen.Storage.SQLite;
using Synchronizer.Common;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// The recent files of the sync database, kept to the newest MaxCount entries; every change is
    /// reported to the subscribers.
    /// </summary>
    public class LimitedRecentRepository : ILimitedRecentRepository
    {
        public const int MaxCount = 100;

        private readonly IDbContextFactory<SyncDbContext> dbContextFactory;
        private readonly List<IObserver<RepositoryNotification<DbRecentFile>>> observers = new();

        public LimitedRecentRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Adds a new key, or saves an existing one and reports it as changed; the oldest entries
        /// beyond MaxCount are removed.
        /// </summary>
        public void Add(DbRecentFile recentFile)
        {
            DbRecentFile[] removed;
            bool existed;
            using (SyncDbContext context = dbContextFactory.Create())
            {
                existed = context.RecentFile.Any(r => r.CloudFileKey == recentFile.CloudFileKey);
                _ = context.InsertOrReplace(recentFile);
                removed = context.RecentFile.OrderByDescending(r => r.Occurred).Skip(MaxCount).ToArray();
                foreach (DbRecentFile old in removed)
                {
                    _ = context.RecentFile.Delete(r => r.CloudFileKey == old.CloudFileKey);
                }
            }

            Notify(existed ? ActionType.Update : ActionType.Add, new[] { recentFile });
            Notify(ActionType.Remove, removed);
        }

        public void RemoveByKey(string cloudFileKey) => RemoveByKeys(new[] { cloudFileKey });

        public void RemoveByKeys(IEnumerable<string> cloudFileKeys)
        {
            string[] keys = cloudFileKeys.ToArray();
            DbRecentFile[] removed;
            using (SyncDbContext context = dbContextFactory.Create())
            {
                removed = context.RecentFile.Where(r => keys.Contains(r.CloudFileKey)).ToArray();
                _ = context.RecentFile.Delete(r => keys.Contains(r.CloudFileKey));
            }

            Notify(ActionType.Remove, removed);
        }

        public IReadOnlyCollection<DbRecentFile> GetAll()
        {
            using SyncDbContext context = dbContextFactory.Create();
            return context.RecentFile.OrderByDescending(r => r.Occurred).ToList();
        }

        public DbRecentFile GetByKey(string cloudFileKey)
        {
            using SyncDbContext context = dbContextFactory.Create();
            return context.RecentFile.FirstOrDefault(r => r.CloudFileKey == cloudFileKey);
        }

        public void DeleteAll()
        {
            DbRecentFile[] removed;
            using (SyncDbContext context = dbContextFactory.Create())
            {
                removed = context.RecentFile.ToArray();
                _ = context.RecentFile.Delete();
            }

            Notify(ActionType.Remove, removed);
        }

        public IDisposable Subscribe(IObserver<RepositoryNotification<DbRecentFile>> observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }

            return new DisposableAction(() => { lock (observers) { _ = observers.Remove(observer); } });
        }

        /// <summary>
        /// The items go in NewItems for every action: a removal's subscriber looks them up there.
        /// </summary>
        private void Notify(ActionType action, IReadOnlyCollection<DbRecentFile> items)
        {
            if (items.Count == 0)
            {
                return;
            }

            IObserver<RepositoryNotification<DbRecentFile>>[] current;
            lock (observers)
            {
                current = observers.ToArray();
            }

            var notification = new RepositoryNotification<DbRecentFile>(action, null, items);
            foreach (var observer in current)
            {
                observer.OnNext(notification);
            }
        }
    }
}
