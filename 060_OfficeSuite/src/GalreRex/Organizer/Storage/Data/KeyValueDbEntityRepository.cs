/*
 * Adds key-based lookup and delete to repositories whose entities carry a Key. Subclasses supply
 * the SQL for upserting by key.
 */
using System;

using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Organizer.Storage.Data
{
    public abstract class KeyValueDbEntityRepository<TEntity> : BaseDbRepository<TEntity>
        where TEntity : KeyValueDbEntity
    {
        public KeyValueDbEntityRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {

        }

        /// <summary>
        /// Key matching is an equality filter, so case and whitespace must match exactly.
        /// </summary>
        public TEntity GetByKey(string key)
        {
            var query = new Query<TEntity>()
                .Where(entity => entity.Key == key);

            return FirstOrDefault(query);
        }

        /// <summary>
        /// Deletes every row whose Key equals the argument. A key that is absent deletes nothing.
        /// </summary>
        public void DeleteByKey(string key)
        {
            var query = new Query<TEntity>()
                .Where(x => x.Key == key);

            Delete(query);
        }

        public abstract void InsertOrUpdate(IConvertible key, string value);
    }
}
