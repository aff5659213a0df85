/*
 * Per-entity repository contract. It covers create, update and delete by entity or id,
 * query-driven reads mirroring LINQ's First, Single and their OrDefault forms, and Count and
 * Delete by query. Where, OrderBy and Select start query objects. Select relies on
 * EntityMapProvider and QueryExecutor to build a projection repository.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Data
{
    public interface IDbRepository<TEntity>
    {
        void Insert(TEntity entity);

        void Update(TEntity entity);

        void Delete(TEntity entity);

        TEntity Get(int id);

        void Insert(IEnumerable<TEntity> entities);

        IEnumerable<TEntity> Get(IQuery<TEntity> query);

        TEntity First(IQuery<TEntity> query);

        TEntity FirstOrDefault(IQuery<TEntity> query);

        TEntity Single(IQuery<TEntity> query);

        TEntity SingleOrDefault(IQuery<TEntity> query);

        int Count(IQuery<TEntity> query);

        void Delete(IQuery<TEntity> query);

        Query<TEntity> Where(Expression<Func<TEntity, bool>> predicate);

        OrderedQuery<TEntity> OrderBy<TKey>(Expression<Func<TEntity, TKey>> predicate);

        SelectQuery<TKey> Select<TKey>(Expression<Func<TEntity, TKey>> selector);

        IEntityMapProvider EntityMapProvider { get; }

        IDbQueryExecutor QueryExecutor { get; }
    }
}
