/*
 * Read-only repository over a named table, used as the repository of projected Select queries.
 * Each read turns the query into an SQL command through SelectQueryTranslator, using the mapping
 * provider and table name, and runs it with the base class helpers. The command is disposed when
 * the method returns. First and Single raise LINQ's empty-sequence exception themselves, while
 * inserts, updates, deletes and id lookup throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Storage.Data
{
    internal sealed class DefaultDbRepository<TEntity> : BaseDbRepository<TEntity>
    {
        /// <summary>
        /// Source table for every generated SELECT; Select in Query and OrderedQuery pass the table
        /// of the source entity's mapping.
        /// </summary>
        private readonly string tableName;

        public DefaultDbRepository(string tableName, IDbQueryExecutor queryExecutor) : base(queryExecutor)
        {
            this.tableName = tableName;
        }

        public override IEnumerable<TEntity> Get(IQuery<TEntity> query)
        {
            using (var sqlCommand = new SelectQueryTranslator(EntityMapProvider, tableName).Translate(query))
            {
                return ExecuteSqlQuery(sqlCommand);
            }
        }

        public override TEntity First(IQuery<TEntity> query)
        {
            // A value that equals default does not prove there were no rows. In Select(x =>
            // x.Count), a first row holding 0 yields 0, so the command is run again: if it returns
            // rows, 0 is returned, and only an empty result throws.
            TEntity entity;
            using (var sqlCommand = new SelectQueryTranslator(EntityMapProvider, tableName).Translate(query))
            {
                entity = FirstOrDefaultInternal(sqlCommand);
                // A default result is checked against the rows, and a missing row is turned into
                // the same exception LINQ First throws on an empty sequence.
                if (EqualityComparer<TEntity>.Default.Equals(entity, default) && !ExecuteSqlQuery(sqlCommand).Any())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }
            }


            return entity;
        }

        public override TEntity FirstOrDefault(IQuery<TEntity> query)
        {
            using (var sqlCommand = new SelectQueryTranslator(EntityMapProvider, tableName).Translate(query))
            {
                return FirstOrDefaultInternal(sqlCommand);
            }
        }

        public override TEntity Single(IQuery<TEntity> query)
        {
            TEntity entity;
            using (var sqlCommand = new SelectQueryTranslator(EntityMapProvider, tableName).Translate(query))
            {
                entity = SingleOrDefaultInternal(sqlCommand);
                // Same check as First: the command is executed a second time only when the single
                // result equals default, to tell an empty result from a real default value.
                if (EqualityComparer<TEntity>.Default.Equals(entity, default) && !ExecuteSqlQuery(sqlCommand).Any())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }
            }


            return entity;
        }

        public override TEntity SingleOrDefault(IQuery<TEntity> query)
        {
            using (var sqlCommand = new SelectQueryTranslator(EntityMapProvider, tableName).Translate(query))
            {
                return SingleOrDefaultInternal(sqlCommand);
            }
        }

        protected override TEntity CreateInstance()
        {
            //this is not supported in Default Repository
            return default;
        }

        /// <summary>
        /// Only query-based reads are supported here; every write and the lookup by id throw.
        /// </summary>
        public override void Delete(TEntity entity)
        {
            throw new NotSupportedException();
        }

        public override TEntity Get(int id)
        {
            throw new NotSupportedException();
        }

        public override void Insert(TEntity entity)
        {
            throw new NotSupportedException();
        }

        public override void Update(TEntity entity)
        {
            throw new NotSupportedException();
        }
    }
}
