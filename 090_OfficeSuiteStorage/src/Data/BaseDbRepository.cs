using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Storage.Mappings;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// Shared repository logic; entity tracking applies only when TEntity derives from
    /// BaseDbEntity, while scalar and string types map straight from the first column.
    /// </summary>
    public abstract class BaseDbRepository<TEntity> : IDbRepository<TEntity>
    {
        protected readonly IDbQueryExecutor queryExecutor;
        private readonly IEntityMapProvider entityMapProvider;

        protected abstract TEntity CreateInstance();

        public abstract void Delete(TEntity entity);

        public abstract TEntity Get(int id);

        public BaseDbRepository(IDbQueryExecutor queryExecutor)
        {
            this.queryExecutor = queryExecutor;
            this.entityMapProvider = queryExecutor.EntityMapProvider;
        }

        /// <summary>
        /// The relationship between the properties of a Entity object and the schema for the Entity's type.
        /// </summary>
        public IEntityMapProvider EntityMapProvider => entityMapProvider;

        /// <summary>
        /// Inserts an instance into the database.
        /// </summary>
        /// <remarks>
        /// After this operation is complete the specified entity is not marked as new and the identifier property is assigned. 
        /// </remarks>
        /// <param name="entity">Instance of the entity to insert.</param>
        public virtual void Insert(TEntity entity)
        {
            // Entities that do not derive from BaseDbEntity are silently not inserted.
            if (entity is BaseDbEntity)
            {
                using (var command = new InsertCommandBuilder<TEntity>(this.EntityMapProvider).Build(entity))
                {
                    InsertInternal(command, entity);
                }
            }
        }

        /// <summary>
        /// Inserts the specified entities into the database in a single transaction.
        /// Use <see cref="IDbContextFactory{T}"/> for creating a transaction scope manually throught <see cref="IDbContext"/>.
        /// </summary>
        public void Insert(IEnumerable<TEntity> entities)
        {
            // The summary promises one transaction, but nothing here begins one; each insert is
            // separate unless the caller opened a transaction on the context.
            if (typeof(TEntity).IsSubclassOf(typeof(BaseDbEntity)))
            {
                SQLiteCommand command = null;
                InsertCommandBuilder<TEntity> commandBuilder = new InsertCommandBuilder<TEntity>(this.EntityMapProvider);
                try
                {
                    foreach (var entity in entities)
                    {
                        // A new command is built per entity and only the last one reaches the
                        // finally block.
                        command = commandBuilder.Build(entity);
                        InsertInternal(command, entity);
                    }
                }
                finally
                {
                    command?.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts a new record in a database using the specified <paramref name="command"/>,
        /// invokes the specified <paramref name="callback"/> after the data has been inserted.
        /// </summary>
        /// <param name="command">SQL insert command object.</param>
        /// <param name="callback">Method which is invoked when the <paramref name="command"/> is executed.</param>
        protected void InsertInternal(SQLiteCommand command, Action<Int32> callback = null)
        {
            // SQLite returns integers as Int64, so it must be unboxed to Int64 before narrowing;
            // ids above Int32.MaxValue wrap without error.
            var generatedId = (Int32)(Int64)queryExecutor.ExecuteScalar(command);
            callback?.Invoke(generatedId);
        }

        /// <summary>
        /// Inserts a new record in a database using the specified <paramref name="command"/>
        /// and assigns the database generated identifier (i.e. primary key) property.
        /// </summary>
        /// <param name="command">SQL insert command object.</param>
        /// <param name="entity">Instance of an entity.</param>
        protected void InsertInternal(SQLiteCommand command, TEntity entity)
        {
            var dbEntity = entity as BaseDbEntity;

            // Inserting an entity that is already saved would create a duplicate row, so it is
            // rejected before the command runs.
            if (dbEntity != null && !dbEntity.IsNew)
            {
                throw new InvalidOperationException("Cannot insert entity that has already been saved.");
            }

            var generatedId = (Int32)(Int64)queryExecutor.ExecuteScalar(command);

            if (dbEntity != null)
            {
                dbEntity.Id = generatedId;
                dbEntity.IsNew = false;
                // Dirty flags are cleared after the id is set, so the assignment to Id does not
                // leave the entity dirty.
                dbEntity.ResetDirtyProperties();
                OnInsert(new[] { entity });
            }
        }

        /// <summary>
        /// This method is invoked when the entity is inserted.
        /// <b>Do not modify data inside the <paramref name="entities"/> or they may be left in
        /// an unexpected state due to multiple handlers for this event.</b>
        /// </summary>
        protected virtual void OnInsert(IEnumerable<TEntity> entities)
        {

        }

        /// <summary>
        /// This method is invoked when the specified entity has been delete.
        /// <b>Do not modify data inside the <paramref name="entity"/> or it may be left in
        /// an unexpected state due to multiple handlers for this event.</b>
        /// </summary>
        protected virtual void OnDelete(IEnumerable<TEntity> entity)
        {
            
        }

        /// <summary>
        /// Updates the entity's corresponding record in the database.
        /// </summary>
        /// <param name="entity">Entity which has been previously obtained using one of the Get methods. </param>
        public virtual void Update(TEntity entity)
        {
            var dbEntity = entity as BaseDbEntity;
            if (dbEntity != null)
            {

                if (dbEntity.IsNew)
                {
                    throw new InvalidOperationException("Cannot update new entity");
                }
                // A clean entity sends no SQL and raises neither OnUpdating nor OnUpdated.
                if (dbEntity.DirtyProperties.Any())
                {
                    OnUpdating(dbEntity);
                    // The names are copied before the update because the reset afterwards swaps in
                    // an empty set.
                    var updatedProperties = new HashSet<string>(dbEntity.DirtyProperties);
                    using (var command = new UpdateCommandBuilder<TEntity>(this.EntityMapProvider).Build(entity))
                    {
                        UpdateInternal(command, entity);
                    }
                    dbEntity.ResetDirtyProperties();
                    OnUpdated(entity, updatedProperties);
                }
            }
        }

        /// <summary>
        /// Updates the specified <paramref name="entity"/> using the provided command.
        /// </summary>
        protected void UpdateInternal(SQLiteCommand command, TEntity entity)
        {
            var dbEntity = entity as BaseDbEntity;

            if (dbEntity != null && dbEntity.IsNew)
            {
                throw new InvalidOperationException("Cannot update entity that has not yet been saved.");
            }
            queryExecutor.ExecuteNonQuery(command);

            dbEntity?.ResetDirtyProperties();
        }

        /// <summary>
        /// Returns a <c>Dictionary</c>, where the Keys are the dirty properties and the values are the properties
        /// of the entity in the database.
        /// </summary>
        protected Dictionary<string, object> GetDirtyPropertyValues(BaseDbEntity entity)
        {
            var dirtyPropertyValues = new Dictionary<string, object>();
            // Reads current database values of dirty required properties only, so OnUpdating can
            // compare them with the new values.
            EntityMapping<TEntity> entityMapping = QueryExecutor.EntityMapProvider.GetMapping<TEntity>();
            var dirtyRequiredProperties = entityMapping.RequiredProperties
                .Select(x => x.Name)
                .Where(x => entity.DirtyProperties.Contains(x))
                .ToList();

            // With no dirty required properties there is nothing to read, so no query is run.
            if (dirtyRequiredProperties.Count == 0)
            {
                return dirtyPropertyValues;
            }
            var sqlParameterNames = dirtyRequiredProperties.Select(x => x.AsEscapedSQLParameterName());
            string propertiesExpression = string.Join(", ", sqlParameterNames);
            using (var command = new SQLiteCommand(string.Format("SELECT {0} FROM {1} WHERE Id = {2};",
                                                                 propertiesExpression,
                                                                 entityMapping.Table,
                                                                 entity.Id)))
            {
                using (var reader = QueryExecutor.ExecuteReader(command))
                {
                    // When no row has the id, the dictionary comes back empty instead of throwing.
                    if (reader.Read())
                    {
                        for (int i = 0; i < dirtyRequiredProperties.Count; i++)
                        {
                            dirtyPropertyValues.Add(dirtyRequiredProperties[i], reader.GetValue(i));
                        }
                    }
                }
            }
            return dirtyPropertyValues;
        }

        /// <summary>
        /// Invoked just before executing the update query.
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnUpdating(BaseDbEntity entity)
        {
            
        }

        /// <summary>
        /// Invoked right after the entity has been updated. 
        /// </summary>
        /// <param name="entity">Instance of entity whose properties has been updated.</param>
        /// <param name="updatedProperties">The properties that has been updated.</param>
        protected virtual void OnUpdated(TEntity entity, HashSet<string> updatedProperties)
        {
        
        }

        /// <inheritdoc />
        public virtual void Delete(IQuery<TEntity> query)
        {
            using (var command = new DeleteQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                DeleteInternal(command);
            }
        }

        /// <summary>
        /// Deletes records in the database using the specified <see cref="SQLiteCommand"/>.
        /// </summary>
        protected void DeleteInternal(SQLiteCommand command)
        {
            queryExecutor.ExecuteNonQuery(command);
        }

        /// <inheritdoc />
        public virtual IEnumerable<TEntity> Get(IQuery<TEntity> query)
        {
            using (var command = new SelectQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                // GetInternal fills a list before returning, so disposing the command here leaves
                // the result usable.
                return GetInternal(command);
            }
        }

        /// <summary>
        /// Executes the specified <paramref name="command"/>, which represents Select Query
        /// for retrieving set of entities.
        /// </summary>
        protected IEnumerable<TEntity> GetInternal(SQLiteCommand command)
        {
            var result = new List<TEntity>();
            
            using (var reader = queryExecutor.ExecuteReader(command))
            {
                if (typeof(TEntity).IsValueType || typeof(TEntity) == typeof(String))
                {
                    // Value types do not have properties.
                    while (reader.Read())
                    {
                        Object value = reader[0];
                        result.Add((TEntity)Convert.ChangeType(value, typeof(TEntity)));
                    }
                }
                else
                {
                    var mapping = this.EntityMapProvider.GetMapping<TEntity>();
                    while (reader.Read())
                    {
                        TEntity entity = CreateInstance();
                        mapping.Map(reader, entity);
                        TryResetDirtyProperties(entity);
                        result.Add(entity);
                    }
                }
            }
            return result;
        }

        /// <inheritdoc />
        public virtual TEntity First(IQuery<TEntity> query)
        {
            TEntity result;
            using (var command = new SelectQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                result = FirstOrDefaultInternal(command);
                // A default result is checked against the rows, as DefaultDbRepository does, since
                // a value type's default is never null.
                if (EqualityComparer<TEntity>.Default.Equals(result, default) && !GetInternal(command).Any())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }
            }
            return result;
        }

        /// <inheritdoc />
        public virtual TEntity FirstOrDefault(IQuery<TEntity> query)
        {
            using (var command = new SelectQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                return FirstOrDefaultInternal(command);
            }
        }

        /// <summary>
        /// Executes the specified SQLiteCommand, which represents
        /// SELECT Query for getting one enity or default value if not found.
        /// </summary>
        protected TEntity FirstOrDefaultInternal(SQLiteCommand command)
        {
            TEntity result = default(TEntity);
            using (var reader = queryExecutor.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    if (typeof(TEntity).IsValueType || typeof(TEntity) == typeof(String))
                    {
                        result = (TEntity)Convert.ChangeType(reader[0], typeof(TEntity));
                    }
                    else
                    {
                        result = CreateInstance();
                        this.EntityMapProvider.GetMapping<TEntity>().Map(reader, result);
                        TryResetDirtyProperties(result);
                    }
                }
            }
            return result;
        }

        /// <inheritdoc />
        public virtual TEntity Single(IQuery<TEntity> query)
        {
            TEntity result;

            using (var command = new SelectQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                result = SingleOrDefaultInternal(command);
                // As with First, a default result is checked against the rows.
                if (EqualityComparer<TEntity>.Default.Equals(result, default) && !GetInternal(command).Any())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }
            }

            return result;
        }

        /// <inheritdoc />
        public virtual TEntity SingleOrDefault(IQuery<TEntity> query)
        {
            using (var command = new SelectQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                return SingleOrDefaultInternal(command);
            }
        }

        /// <summary>
        /// Executes the specified SQLiteCommand, which represents
        /// SELECT Query for getting one enity or default value if not found
        /// and throws exception when the Query returns more than one entity.
        /// </summary>
        protected TEntity SingleOrDefaultInternal(SQLiteCommand command)
        {
            TEntity result = default(TEntity);
            using (var reader = queryExecutor.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    // The check for a second row applies to both entities and scalar results.
                    if (typeof(TEntity).IsValueType || typeof(TEntity) == typeof(String))
                    {
                        result = (TEntity)Convert.ChangeType(reader[0], typeof(TEntity));
                    }
                    else
                    {
                        result = CreateInstance();
                        this.EntityMapProvider.GetMapping<TEntity>().Map(reader, result);
                        TryResetDirtyProperties(result);
                    }
                    if (reader.Read())
                    {
                        throw new InvalidOperationException("Sequence contains more than one element.");
                    }
                }
            }
            return result;
        }

        /// <inheritdoc />
        public int Count(Expression<Func<TEntity, bool>> predicate)
        {
            // The repository is attached so the query runs against this repository.
            var query = new Query<TEntity>().Where(predicate);
            query.Repository = this;
            return Count(query);
        }

        /// <inheritdoc />
        public int Count(IQuery<TEntity> query)
        {
            using (var command = new CountQueryTranslator(this.EntityMapProvider).Translate(query))
            {
                return CountInternal(command);
            }
        }

        /// <summary>
        /// Returns the Count for the records in the table that 
        /// is represented by the <typeparamref name="TEntity"/>
        /// </summary>
        protected int CountInternal(SQLiteCommand command)
        {
            var result = (Int32)(Int64)queryExecutor.ExecuteScalar(command);
            return result;
        }

        /// <inheritdoc />
        public Query<TEntity> Where(Expression<Func<TEntity, bool>> predicate)
        {
            var query = new Query<TEntity>().Where(predicate);
            query.Repository = this;
            return query;
        }

        /// <inheritdoc />
        public OrderedQuery<TEntity> OrderBy<TKey>(Expression<Func<TEntity, TKey>> predicate)
        {
            var query = new Query<TEntity>().OrderBy(predicate);
            query.Repository = this;
            return query;
        }

        /// <inheritdoc />
        public SelectQuery<TKey> Select<TKey>(Expression<Func<TEntity, TKey>> selector)
        {
            var tableName = queryExecutor.EntityMapProvider.GetMapping(typeof(TEntity)).Table;
            var result = new SelectQuery<TKey>(tableName, selector);
            result.SelectExpression = selector;
            // Projected queries run through a repository typed for the selected value, reading the
            // same table.
            result.Repository = new DefaultDbRepository<TKey>(tableName, this.QueryExecutor);
            return result;
        }

        /// <summary>
        /// Executes the provided <see cref="SQLiteCommand"/> which must be custom SQL query for retrieving entities.
        /// Use this method for custom queries which can not be otherwise written with the query builder (i.e. <see cref="IDbRepository{TEntity}.Where"/>.
        /// The query must select all columns specified by the underlying <typeparamref name="TEntity"/>.
        /// </summary>
        /// <example>
        /// <code>
        /// One::new().Where(x => x.Id == 1).AddParameter("NameParameter", "No One").ToList();
        /// </code>
        /// </example>
        /// <param name="command">Custom Sql Command for executing. </param>
        public IList<TEntity> ExecuteSqlQuery(SQLiteCommand command)
        {
            IList<TEntity> result = new List<TEntity>();

            command.Connection = queryExecutor.Connection;
            if (queryExecutor.CurrentTransaction != null)
            {
                command.Transaction = queryExecutor.CurrentTransaction;
            }

            // The reader is disposed before returning so it does not stay open on the connection.
            using (var reader = command.ExecuteReader())
            {
                if (typeof(TEntity).IsValueType || typeof(TEntity) == typeof(String))
                {
                    // Value types do not have properties.
                    while (reader.Read())
                    {
                        Object value = reader[0];
                        result.Add((TEntity)Convert.ChangeType(value, typeof(TEntity)));
                    }
                }
                else
                {
                    var mapping = this.EntityMapProvider.GetMapping<TEntity>();
                    while (reader.Read())
                    {
                        TEntity entity = CreateInstance();
                        mapping.Map(reader, entity);
                        TryResetDirtyProperties(entity);
                        result.Add(entity);
                    }
                }
            }
            return result;
        }

        /// <inheritdoc />
        public IDbQueryExecutor QueryExecutor => queryExecutor;

        private void TryResetDirtyProperties(TEntity entity)
        {
            if (entity is BaseDbEntity baseEntity)
            {
                // Materialised rows are marked saved and clean, matching what the context does for
                // its own queries.
                baseEntity.IsNew = false;
                baseEntity.ResetDirtyProperties();
            }
        }

        protected IBlob GetBlob(Int64 id, String idColumnName, String columnName, Boolean readOnly)
        {
            string TABLENAME = queryExecutor.EntityMapProvider.GetMapping(typeof(TEntity)).Table;
            // The id is formatted straight into the SQL, and the column and table names are not
            // escaped.
            string selectRowIdCommandText = $"SELECT RowId FROM {TABLENAME} WHERE {idColumnName} = {id};";
            Int64 rowId = 0;
            String databaseName = null;
            using (SQLiteCommand selectRowIdCommand = new SQLiteCommand(selectRowIdCommandText))
            {
                // KeyInfo makes the reader report the source database of the column, needed for
                // the blob's database name.
                using (SQLiteDataReader SQLiteDataReader = queryExecutor.ExecuteReader(selectRowIdCommand, CommandBehavior.KeyInfo) as SQLiteDataReader)
                {
                    // A missing row gives null, as a blob that stays busy does.
                    if (!SQLiteDataReader.Read())
                    {
                        return null;
                    }
                    rowId = SQLiteDataReader.GetInt64(0);
					databaseName = SQLiteDataReader.GetDatabaseName(0);
                }
            }

            DateTime timeStart = DateTime.Now;
            // Opening the blob is retried for up to one minute while SQLite reports the database
            // busy; any other error is rethrown.
            while (timeStart.AddMinutes(1) > DateTime.Now)
            {
				try
				{
				    return new Blob(queryExecutor.Connection, databaseName, TABLENAME, columnName, rowId, readOnly);
				}
			    catch (SQLiteException e)
			    {
					if (e.ResultCode == SQLiteErrorCode.Busy)
					{
						continue;
					}
					throw;
				}
			}
            // After a full minute of busy results the caller gets null instead of an exception.
            return null;
        }
    }
}
